/*
 * Shows a read-only list of named UUIDs from a dictionary the caller supplies. The list is sorted
 * by name at first and sorted again when a column header is clicked. Each sort builds a new list
 * of anonymous objects and binds it as the grid's DataSource, so the grid columns come from the
 * nameField and uuidField properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Ulpbt;

namespace LEControlPanel
{
public partial class frmUuidDefinitions : Form
{
    private IDictionary<string, BtUuid> uuidNameDictionary;

    public frmUuidDefinitions()
    {
        InitializeComponent();
        initDataGridView();
    }

    private void initDataGridView()
    {
        dgUuidDefinitions.RowHeadersVisible = false;
        dgUuidDefinitions.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dgUuidDefinitions.AllowUserToResizeRows = false;
    }

    /// <summary>
    /// Must be called before any header click, since both sorts read this dictionary.
    /// </summary>
    public void SetUuidDefinitionsSource(IDictionary<string, BtUuid> bindingList)
    {
        uuidNameDictionary = bindingList;
        sortRowsByName();
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void dgUuidDefinitions_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        // Column 0 sorts by name and column 1 by the UUID's 128-bit hex string; clicks on other
        // headers do nothing.
        if (e.ColumnIndex == 0)
        {
            sortRowsByName();
        }
        else if (e.ColumnIndex == 1) 
        {
            sortRowsByUuid();
        }
    }

    private void sortRowsByUuid()
    {
        var list = from uuidName in uuidNameDictionary
                   orderby uuidName.Value.Uuid128bitHexString
                   select new { nameField = uuidName.Key, uuidField = string.Format("0x{0:X04}", uuidName.Value) };
        dgUuidDefinitions.DataSource = list.ToList();
    }

    private void sortRowsByName()
    {
        var list = from uuidName in uuidNameDictionary
                   orderby uuidName.Key
                   select new { nameField = uuidName.Key, uuidField = string.Format("0x{0:X04}", uuidName.Value) };
        dgUuidDefinitions.DataSource = list.ToList();
    }
}
}
