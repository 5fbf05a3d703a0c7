/*
 * Shows each advertising device heard during a scan as one root node of a WinForms TreeView, keyed
 * by its address text, with child nodes for RSSI, address, address type, advertising type, bonded
 * status and the advertising or scan response data. AddAdvertisingReport finds or creates the
 * device's root node, then PopulateChildNodes rewrites the children from the report's first entry.
 * A per-address AdvertiserDeviceInfo cache keeps the name and RSSI shown on the root node between
 * reports. GetSelectedDevice and MarkBondedDevices later read back the Tag values written here, so
 * the child node Names and Tags are the shared contract between these methods.
 */
using Ulpbt;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;

namespace LEControlPanel
{
    public class ScanTreeViewController : IScanViewController
    {
        #region Constants

        // Children's keys
        private enum TreeViewIndex { Rssi, Address, AddressType, EventType, Bonded, AdvData, ScanRespData } 

        // Children's texts
        private const string Bonded = "Bonded";
        private const string ColAddress = "Address";
        private const string ColAddrType = "Address Type";
        private const string ColEventType = "Advertising Type";
        private const string ColRssi = "RSSI";
        private const string ColData = "Advertising Data";
        private const string ColScanRsp = "Scan Response Data";
        private const string ColAddrTypePublic = "Public";
        private const string ColAddrTypeRandom = "Random";

        private const string TextDirected = "Directed";
        private const string TextDiscoverable = "Discoverable";
        private const string TextConnectable = "Connectable";
        private const string TextNonConnectable = "Non-connectable";
        private const string TextScanResponse = "Scan response";
        private const string TextUnknown = "Unknown";

        /// <summary>
        /// An RSSI reading equal to this value counts as no reading: PopulateChildNodes shows "n/a"
        /// for it and UpdateRssi skips it, so the root node keeps the last stored RSSI.
        /// </summary>
        private const int defaultRssiValue = 85;

        #endregion

        private TreeView treeView;

        // WARNING: MAKE SURE THAT THE INDEX FOR THE REQUIRED ADV REPORT REMAINS THE SAME.
        // Uses a predefined index for the report to be parsed (for now).
        private readonly Byte advReportIndex = 0; 

        /// <summary>
        /// Replaced with the caller's list on every AddAdvertisingReport and may be null, which
        /// SearchBondedDevicesList treats as "not bonded". MarkBondedDevices does not update it.
        /// </summary>
        private List<WbDeviceAddress> listOfBondedDevices = new List<WbDeviceAddress>();
        /// <summary>
        /// Keyed by the same address text as the root node Name. Entries outlive single reports, so
        /// a name seen once stays on the root node until Clear empties the cache.
        /// </summary>
        private Dictionary<string, AdvertiserDeviceInfo> addressDeviceInfoCollection = new Dictionary<string, AdvertiserDeviceInfo>();

        public ScanTreeViewController(TreeView treeViewInstance)
        {
            treeView = treeViewInstance;
        }

        /// <summary>
        /// Looks only at top-level nodes, whose Names are address strings. Returns the root index,
        /// or -1 when no root has that address, which AddAdvertisingReport reads as a new device.
        /// </summary>
        private Int32 SearchForDevice(string address)
        {
            if (treeView.Nodes.ContainsKey(address))
            {
                var root_idx = treeView.Nodes.IndexOfKey(address);
                return root_idx;
            }

            return -1;
        }

        #region IScanViewController implementation

        public void AddAdvertisingReport(HciAdvPacketReportEvent advReport, List<WbDeviceAddress> listOfBondedDevices)
        {
            var address = advReport.GetDeviceAddress(advReportIndex);
            var strAddress = address.ToString();

            // Stored before PopulateChildNodes runs, so the Bonded child always reflects the list
            // passed with this report.
            this.listOfBondedDevices = listOfBondedDevices; // Keep update all the time.

            var deviceNodeIndex = SearchForDevice(strAddress);
            
            // Suspends repainting while nodes are added and rewritten. EndUpdate at the end of the
            // method resumes it.
            treeView.BeginUpdate();
            TreeNode deviceNode;
            if (deviceNodeIndex < 0) // Device not found (new device)
            {
                deviceNode = new TreeNode();
                deviceNode.Name = strAddress;
                
                // The fixed children must exist before PopulateChildNodes, which indexes them by
                // Name and does not create them.
                CreateChildNodes(deviceNode);
                
                treeView.Nodes.Add(deviceNode);

            }
            else // Device found (and already in the list)
            {
                deviceNode = treeView.Nodes[deviceNodeIndex];
            }

            PopulateChildNodes(advReport, deviceNode);

            treeView.EndUpdate();
        }

        /// <summary>
        /// Always reads entry 0 and formats the signed value as decimal text, e.g. -67 becomes
        /// "-67". PopulateChildNodes compares this text with the default value's text.
        /// </summary>
        private string GetRssi(HciAdvPacketReportEvent advReport)
        {
            byte advReportIndex = 0;
            sbyte rssiValue = advReport.GetRssi(advReportIndex);
            return String.Format("{0}", rssiValue);
        }

        private void UpdateAdvData(List<AdvPacketData> dataCollection, TreeNode dataNode)
        {
            var dataChildren = dataNode.Nodes;

            // A null collection leaves the previous data children in place. An empty list clears
            // them and adds none, and Expand is never called.
            if (dataCollection == null) return;

            // Children are rebuilt on each report, not merged, so only the latest packet's fields
            // are shown. Each child is named after its packet type and shows "Type: content".
            dataChildren.Clear();
            dataCollection.ForEach(data =>
            {
                dataNode.Expand();
                var childNode = new TreeNode();
                var dataName = data.GetPacketType().ToString();
                childNode.Name = dataName;
                childNode.Text = string.Format("{0}: {1}", dataName, data.GetContentAsString());
                dataChildren.Add(childNode);
            });
        }

        

        /// <summary>
        /// Creates the fixed child nodes of a device node.
        /// </summary>
        /// <param name="deviceNode"></param>
        private void CreateChildNodes(TreeNode deviceNode)
        {
            // cache the NodeCollection so we don't have to do GetNodeCount
            var children = deviceNode.Nodes;
            // This is the Address child. The add order below (RSSI, Address, Address Type, Event
            // Type, Bonded) is the display order. Data nodes are appended later by
            // PopulateChildNodes, so they appear after these.
            var childNode = new TreeNode();

            childNode.Name = TreeViewIndex.Address.ToString();

            var addrTypeNode = new TreeNode();
            addrTypeNode.Name = TreeViewIndex.AddressType.ToString();

            var eventTypeNode = new TreeNode();
            eventTypeNode.Name = TreeViewIndex.EventType.ToString();

            var rssiNode = new TreeNode();
            rssiNode.Name = TreeViewIndex.Rssi.ToString();

            var bondedNode = new TreeNode();
            bondedNode.Name = TreeViewIndex.Bonded.ToString();

            children.Add(rssiNode);
            children.Add(childNode);
            children.Add(addrTypeNode);   // appending always at the end is a lot faster than inserting in middle of collection
            children.Add(eventTypeNode);
            children.Add(bondedNode);
        }

        /// <summary>
        /// Populates the child nodes of a device node with data from the advertising report.
        /// </summary>
        /// <param name="advReport"></param>
        /// <param name="deviceNode">DeviceEntry node which in which child nodes resides.</param>
        private void PopulateChildNodes(HciAdvPacketReportEvent advReport, TreeNode deviceNode)
        {
            var children = deviceNode.Nodes;

            var address = advReport.GetDeviceAddress(advReportIndex);
            var strAddress = address.ToString();
            // Kept only as the Tag of whichever data node this report updates. The visible data
            // lines come from the parsed packet list in UpdateAdvData.
            var strAdvData = advReport.GetDataAsUtf8String(advReportIndex);
            bool isBondedDevice = false;

            var addressTypeAsEnum = advReport.GetAddressType(advReportIndex);
            var addressType = ParseAddressType(addressTypeAsEnum);
            var evenTypeAsEnum = advReport.GetEventType(advReportIndex);
            var eventType = ParseEventType(evenTypeAsEnum);

            // Search for this device in the list of bonded devices.
            isBondedDevice = SearchBondedDevicesList(address, listOfBondedDevices);

            // Device Address
            var childNode = children[TreeViewIndex.Address.ToString()];
            childNode.Text = String.Format("{0}: {1}", ColAddress, strAddress);
            // MarkBondedDevices reads this Tag back and rebuilds a WbDeviceAddress from it, so it
            // must stay the address's string form.
            childNode.Tag = strAddress;

            var rssiNode = children[TreeViewIndex.Rssi.ToString()];
            var rssi = GetRssi(advReport);
            // Compared as text: a reading of 85 gives "85" and shows "RSSI: n/a", while -60 shows
            // "RSSI: -60dBm".
            if (rssi == defaultRssiValue.ToString())
            {
                rssiNode.Text = String.Format("{0}: n/a", ColRssi);
            }
            else
            {
                rssiNode.Text = String.Format("{0}: {1}dBm", ColRssi, rssi);
            }

            // Bonded Status
            var bondedNode = children[TreeViewIndex.Bonded.ToString()];

            bondedNode.Text = String.Format("{0}: {1}", Bonded, isBondedDevice.ToString());
            // Stored as "True" or "False" (bool.ToString()) and returned as text by
            // GetSelectedDevice.
            bondedNode.Tag = isBondedDevice.ToString();

            // Address Type
            var addrTypeNode = children[TreeViewIndex.AddressType.ToString()];
            addrTypeNode.Text = String.Format("{0}: {1}", ColAddrType, addressType);
            // An address type other than public or random gives an empty string here, so the text
            // reads "Address Type: " and the Tag is "".
            addrTypeNode.Tag = addressType;

            TreeNode dataNode;
            // Advertising Data
            if (evenTypeAsEnum == hci_coder_net.scHciLeAdvRptEvntTypeScanRspAdv)
            {
                // Data nodes are created lazily on the first report of each kind, so a device can
                // have one, both or, before any report, neither.
                if (!children.ContainsKey(TreeViewIndex.ScanRespData.ToString()))
                {
                    var scanRespNode = new TreeNode();
                    scanRespNode.Name = TreeViewIndex.ScanRespData.ToString();

                    children.Add(scanRespNode);
                }
                dataNode = children[TreeViewIndex.ScanRespData.ToString()];
                dataNode.Text = ColScanRsp;
                dataNode.Tag = strAdvData;
            }
            else
            {
                if (!children.ContainsKey(TreeViewIndex.AdvData.ToString()))
                {
                    var advDataNode = new TreeNode();
                    advDataNode.Name = TreeViewIndex.AdvData.ToString();


                    children.Add(advDataNode);
                }
                dataNode = children[TreeViewIndex.AdvData.ToString()];
                dataNode.Text = ColData;
                dataNode.Tag = strAdvData;

                var eventTypeNode1 = children[TreeViewIndex.EventType.ToString()];
                eventTypeNode1.Text = String.Format("{0}: {1}", ColEventType, eventType);
                eventTypeNode1.Tag = eventType;
            }

            // Update the tree root node
            var devInfo = GetDeviceInfo(strAddress);
            devInfo.Address = strAddress;
            var advPacket = advReport.GetAdvPacketData(advReportIndex);
            UpdateDeviceName(devInfo, advPacket);
            UpdateRssi(devInfo, advReport);

            // Passes the same packet list used for the name. A null list leaves this data node's
            // old children unchanged.
            UpdateAdvData(advPacket, dataNode);

            
            // Set last, after name and RSSI are updated, so the root label reflects this report.
            deviceNode.Text = devInfo.ToString();
        }

        /// <summary>
        /// Get-or-create: the first lookup for an address adds a new empty entry to the cache, and
        /// later lookups return that same instance.
        /// </summary>
        private AdvertiserDeviceInfo GetDeviceInfo(String address)
        {
            AdvertiserDeviceInfo deviceInfo;

            if (addressDeviceInfoCollection.ContainsKey(address))
            {
                deviceInfo = addressDeviceInfoCollection[address];
            }
            else
            {
                deviceInfo = new AdvertiserDeviceInfo();
                addressDeviceInfoCollection[address] = deviceInfo;
            }

            return deviceInfo;
        }

        private void UpdateRssi(AdvertiserDeviceInfo deviceInfo, HciAdvPacketReportEvent advReport)
        {
            byte Rindex = 0;
            sbyte Rssi = advReport.GetRssi(Rindex);

            // Leaves the stored RSSI unchanged instead of overwriting it with the no-reading
            // value.
            if (Rssi == defaultRssiValue) return;

            var rssiString = Rssi.ToString();

            deviceInfo.Rssi = rssiString;
        }

        private void UpdateDeviceName(AdvertiserDeviceInfo deviceInfo, List<AdvPacketData> packetData)
        {
            // With no packet list, any name stored from earlier reports stays.
            if (packetData == null) return;

            foreach(var data in packetData)
            {
                var packetType = data.GetPacketType();
                if (packetType == AdvPacketDataType.CompleteLocalName) 
                {
                    var completeName = data.GetContentAsString();
                    deviceInfo.Name = completeName;
                    // A complete name wins and ends the scan. A shortened name is only kept until
                    // a later complete name in the same packet overwrites it. With several
                    // shortened names, the last one is kept.
                    return;
                }
                else if (packetType == AdvPacketDataType.ShortenedLocalName)
                {
                    var shortName = data.GetContentAsString();
                    deviceInfo.Name = shortName;
                }
            } 
        }

        /// <summary>
        /// Maps the report's event type to display text. Any value not listed falls to "Unknown".
        /// </summary>
        private string ParseEventType(hci_coder.btle_report_event_type_t eventType)
        {
            var evType = string.Empty;
            switch (eventType)
            {
                case hci_coder_net.scHciLeAdvRptEvntTypeDirectedAdv:
                    evType = TextDirected;
                    break;
                case hci_coder_net.scHciLeAdvRptEvntTypeScannableUndirAdv:
                    evType = TextDiscoverable;
                    break;
                case hci_coder_net.scHciLeAdvRptEvntTypeConnUndirAdv:
                    evType = TextConnectable;
                    break;
                case hci_coder_net.scHciLeAdvRptEvntTypeNonConnUndirAdv:
                    evType = TextNonConnectable;
                    break;
                case hci_coder_net.scHciLeAdvRptEvntTypeScanRspAdv:
                    evType = TextScanResponse;
                    break;
                default:
                    evType = TextUnknown;
                    break;
            }
            return evType;
        }

        /// <summary>
        /// Public and random map to text. Any other type returns string.Empty because there is no
        /// default case.
        /// </summary>
        private string ParseAddressType(hci_coder.btle_address_type_t addressType)
        {
            var addrType = string.Empty;
            switch (addressType)
            {
                case hci_coder_net.scHciLeAdvRptAddrTypePublic:
                    addrType = ColAddrTypePublic;
                    break;
                case hci_coder_net.scHciLeAdvRptAddrTypeRandom:
                    addrType = ColAddrTypeRandom;
                    break;
            }
            return addrType;
        }

    

        /// <summary>
        /// Search bonded devices list for a given device.
        /// </summary>
        /// <param name="address">The device address to be searched.</param>
        /// <returns> True: Device is bonded; False: Device is not bonded.</returns>
        private bool SearchBondedDevicesList(WbDeviceAddress address, List<WbDeviceAddress> listOfBondedDevices)
        {
            // The list of bonded devices is null.
            if (listOfBondedDevices == null)
            {
                // A null list means no device counts as bonded.
                return false;
            }

            // Search for address in the list of bonded devices.
            foreach (var bondedDevice in listOfBondedDevices)
            {
                if (bondedDevice == address)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes every device node and its cached info. The stored bonded list is kept and is
        /// replaced on the next report.
        /// </summary>
        public void Clear()
        {
            treeView.BeginUpdate();
            treeView.Nodes.Clear();
            addressDeviceInfoCollection.Clear();
            treeView.EndUpdate();
        }

        /// <summary>
        /// Reports on the device that owns the selected node at any depth. With no nodes or no
        /// selection, address is null and the three strings are empty. The strings are the Tags
        /// written by PopulateChildNodes or MarkBondedDevices.
        /// </summary>
        public void GetSelectedDevice(out WbDeviceAddress address, out string addressType, out string advType, out string isDeviceBonded)
        {
            bool atLeastOneDevice = (treeView.Nodes.Count > 0);
            bool isNodeSelected = treeView.SelectedNode != null;

            if (!atLeastOneDevice || !isNodeSelected)
            {
                address = null;
                addressType = string.Empty;
                advType = string.Empty;
                isDeviceBonded = string.Empty;
                return;
            }
            // WARNING: 
            // If there are two devices with the same address, 
            // the following code will fetch information only from the first device which matches the condition below: 
            // root.Name == selectedNode.Name

            var selectedNode = treeView.SelectedNode;
            var rootNode = GetRootNode(selectedNode);
            
            var rootAddress = rootNode.Name;
            // The root Name came from the address's ToString, which CreateAddress reads back.
            address = WbDeviceAddress.CreateAddress(rootAddress);
            addressType = (string)rootNode.Nodes[TreeViewIndex.AddressType.ToString()].Tag;
            // Null when the device has so far sent only scan responses, because the EventType Tag
            // is set only for other report types.
            advType = (string)rootNode.Nodes[TreeViewIndex.EventType.ToString()].Tag;
            isDeviceBonded = (string)rootNode.Nodes[TreeViewIndex.Bonded.ToString()].Tag;
        }

        /// <summary>
        /// Walks Parent links up to the top-level node. A root node returns itself.
        /// </summary>
        private TreeNode GetRootNode(TreeNode node)
        {
            while (node.Parent != null) 
            {
                node = node.Parent;
            }

            return node;
        }

        /// <summary>
        /// Rewrites the Bonded child of every device against the given list without waiting for new
        /// reports. It rebuilds each address from the Address child's Tag. The list is not stored,
        /// so the next AddAdvertisingReport uses its own argument.
        /// </summary>
        public void MarkBondedDevices(List<WbDeviceAddress> listOfBondedDevices)
        {
            foreach (TreeNode root in treeView.Nodes)
            {
                // Find the Address in the root node childrens.
                TreeNodeCollection childs = root.Nodes;
                string address = childs[TreeViewIndex.Address.ToString()].Tag as string;
                
                if (address == null)
                {
                    // In debug builds this halts on a device whose Address Tag is missing.
                    // Otherwise that device is skipped and its bonded status is left as it was.
                    Debug.Assert(false);
                    continue;
                }

                WbDeviceAddress newAddress = WbDeviceAddress.CreateAddress(address);

                // Compare the addresses found.
                bool isBondedDevice = SearchBondedDevicesList(newAddress, listOfBondedDevices);

                // Update the Add/Device tree
                if (isBondedDevice)
                {
                    // Writes the same "Bonded: True" text and "True" Tag format as
                    // PopulateChildNodes, so GetSelectedDevice reads the same values whichever
                    // method wrote them.
                    childs[TreeViewIndex.Bonded.ToString()].Text = String.Format("{0}: {1}", Bonded, true.ToString());
                    childs[TreeViewIndex.Bonded.ToString()].Tag = true.ToString();

                }
                else
                {
                    childs[TreeViewIndex.Bonded.ToString()].Text = String.Format("{0}: {1}", Bonded, false.ToString());
                    childs[TreeViewIndex.Bonded.ToString()].Tag = false.ToString();
                }
            }
        }

        #endregion
    }
}
