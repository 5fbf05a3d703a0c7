/*
 * Keeps one table row per advertising device address and shows the table in a grid through a
 * BindingSource. AddAdvertisingReport turns the first report of an HCI advertising event into text
 * and looks up the address. A new address is inserted as a row at the top; a known address has its
 * row updated. Scan responses fill their own column and keep the row's advertising type. Bonded
 * flags are stored as bool.ToString text and can be recomputed for all rows with
 * MarkBondedDevices. GetSelectedDevice reads the selected row back into an address and strings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using Ulpbt;
using hci_coder;

namespace LEControlPanel
{
public class ScanGridViewController : IScanViewController
{
    /// <summary>
    /// Each column constant names a DataTable column and is also the key for grid cell lookups in
    /// GetSelectedDevice.
    /// </summary>
    public const string Bonded = "Bonded";
    public const string ColAddress = "Address";
    public const string ColAddrType = "Addr. type";
    public const string ColEventType = "Adv. type";
    public const string ColData = "Adv. data";
    public const string ColScanRsp = "Scan rsp.";
    public const string ColAddrTypePublic = "Public";
    public const string ColAddrTypeRandom = "Random";

    public const string TextDirected = "Directed";
    public const string TextDiscoverable = "Discoverable";
    public const string TextConnectable = "Connectable";
    public const string TextNonConnectable = "Non-connectable";
    public const string TextScanResponse = "Scan response";
    public const string TextUnknown = "Unknown";

    private DataGridView _dataGridView;
    /// <summary>
    /// Holds a single table, always reached as Tables[0].
    /// </summary>
    private DataSet discoveryDataSet = new DataSet();
    private BindingSource discoveryBindingSource = new BindingSource();

    public ScanGridViewController(DataGridView _dataGridViewInstance)
    {
        _dataGridView = _dataGridViewInstance;
        initDgScan();
    }

    private void initDgScan()
    {
        var dt = new DataTable();
        discoveryDataSet.Tables.Add(dt);

        // Columns added by name alone hold strings, which is why rows are later read with string
        // casts.
        discoveryDataSet.Tables[0].Columns.Add(ColAddress);
        discoveryDataSet.Tables[0].Columns.Add(Bonded);
        discoveryDataSet.Tables[0].Columns.Add(ColAddrType);
        discoveryDataSet.Tables[0].Columns.Add(ColEventType);
        discoveryDataSet.Tables[0].Columns.Add(ColData);
        discoveryDataSet.Tables[0].Columns.Add(ColScanRsp);

        discoveryBindingSource.DataSource = discoveryDataSet;
        discoveryBindingSource.DataMember = discoveryDataSet.Tables[0].TableName; 
        _dataGridView.DataSource = discoveryBindingSource;
    }

    public void AddAdvertisingReport(HciAdvPacketReportEvent advReport, List<WbDeviceAddress> listOfBondedDevices)
    {
        // Only entry 0 of the report is read.
        var address = advReport.GetDeviceAddress(0);
        var addressString = address.ToString();                    
        var data = advReport.GetDataAsUtf8String(0);
        // Picks the column that receives the data: the advertising-data column by default, the
        // scan-response column for scan responses.
        var inputString = ColData;
        var advType = "";
        var addressType = "";
        var isBonded = false;

        // Address types other than these two leave the address type empty.
        switch (advReport.GetAddressType(0))
        {
        case btle_address_type_t.PUBLIC:
            addressType = ColAddrTypePublic; break;
        case btle_address_type_t.RANDOM:
            addressType = ColAddrTypeRandom; break;
        }

        switch (advReport.GetEventType(0))
        {
        case btle_report_event_type_t.DIRECT:
            advType = TextDirected; break;
        case btle_report_event_type_t.DISCOVERABLE:
            advType = TextDiscoverable; break;
        case btle_report_event_type_t.CONNECTABLE:
            advType = TextConnectable; break;
        case btle_report_event_type_t.NON_CONNECTABLE:
            advType = TextNonConnectable; break;
        case btle_report_event_type_t.SCAN_RESPONSE:
            advType = TextScanResponse;
            inputString = ColScanRsp;
            break;
        default:
            advType = TextUnknown; break;
        }

        isBonded = searchBondedDevicesList(address, listOfBondedDevices);

        int indexInTable = searchForDeviceInTable(addressString);
        if (indexInTable < 0)
        {
            //save advertising packet to to table
            var row = discoveryDataSet.Tables[0].NewRow();
            row[ColAddress] = addressString;
            row[Bonded] = isBonded.ToString();
            row[ColAddrType] = addressType;
            row[ColEventType] = advType;
            row[inputString] = data;
            // Inserting at index 0 puts the newest device first and shifts the existing rows down.
            discoveryDataSet.Tables[0].Rows.InsertAt(row, 0);
        }
        else
        {
            // update in table
            var row = (discoveryDataSet.Tables[0].Rows)[indexInTable];
            row[ColAddress] = addressString;
            row[Bonded] = isBonded.ToString();
            row[ColAddrType] = addressType;
            // A scan response keeps the earlier advertising type, so a row shows for example
            // Connectable. A device first seen through a scan response shows Scan response.
            if (advType != TextScanResponse)
                row[ColEventType] = advType;

            // Only the column chosen by inputString changes, so the latest advertising data and
            // the latest scan response sit side by side in one row.
            row[inputString] = data;
        }
    }

    /// <summary>
    /// A linear scan that returns the last matching row index, or -1 when there is none. Because
    /// inserts shift the indexes, the scan runs again for every report.
    /// </summary>
    private int searchForDeviceInTable(string address)
    {
        int index = -1;

        int tableSize = discoveryDataSet.Tables[0].Rows.Count;
        int i = 0;

        for (; i < tableSize; ++i)
        {
            var readAddress = (string)discoveryDataSet.Tables[0].Rows[i][ColAddress];
            if (readAddress == address) index = i;
        }

        return index;
    }

    private bool searchBondedDevicesList(WbDeviceAddress address, List<WbDeviceAddress> listOfBondedDevices)
    {
        // A null list counts as having no bonded devices.
        if (listOfBondedDevices == null) return false;

        foreach(var bondedDevice in listOfBondedDevices)
            if (bondedDevice == address) return true;

        return false;
    }

    public void MarkBondedDevices(List<WbDeviceAddress> listOfBondedDevices)
    {
        foreach (DataRow row in discoveryDataSet.Tables[0].Rows)
        {
            // The address is parsed again from the text stored in the row.
            var address = WbDeviceAddress.CreateAddress((string)row[ColAddress]);
            if (searchBondedDevicesList(address, listOfBondedDevices)) 
                row[Bonded] = true.ToString();
            else 
                row[Bonded] = false.ToString();
        }  
    }

    public void Clear()
    {                 
        // DataSet.Clear removes the rows but keeps the table and its columns, so the grid stays
        // bound.
        discoveryDataSet.Clear();
    }

    public void GetSelectedDevice(out WbDeviceAddress address, out string addressType, out string advType, out string isDeviceBonded)
    {
        // With no rows, address is null and the strings are empty. Otherwise the values come from
        // the first selected row, with cells found by their column names.
        if (_dataGridView.RowCount > 0)
        {
            var textAddress = (string)_dataGridView.SelectedRows[0].Cells[ColAddress].Value;
            address = WbDeviceAddress.CreateAddress(textAddress);
            addressType = (string)_dataGridView.SelectedRows[0].Cells[ColAddrType].Value;
            advType = (string)_dataGridView.SelectedRows[0].Cells[ColEventType].Value;
            isDeviceBonded = (string)_dataGridView.SelectedRows[0].Cells[Bonded].Value;
        }
        else
        {
            address = null;
            addressType = string.Empty;
            advType = string.Empty;
            isDeviceBonded = string.Empty;
        }
    }
}
}
