using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;

using Ulpbt;

namespace LEControlPanel
{
public partial class frmUuidBases : Form
{
    public static event EventHandler<EventArgs> UuidBasesUpdated;

    private const int dgNameColumnIndex = 0;
    private const int dgUuidBaseColumnIndex = 1;

    private const int bluetoothBaseRowIndex = 0;

    private const char uuidBaseSeparator = ':';

    private BindingList<UuidBase> _uuidBases;
    
    public frmUuidBases()
    {
        InitializeComponent();
        _uuidBases = ParseUuidBaseStringCollection();
        initScriptOutputGrid();
    }

    private void initScriptOutputGrid()
    {
        // Mono's DataGridView cannot add a row to a bound list (its new row adds two items, then
        // throws), so the grid holds its own rows: filled here, read back on OK. Mono also sizes
        // AllCells columns over the new row before that row has its cells, so the mode is set last.
        dgUuidBases.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
        dgUuidBases.Columns.Add("Name", "Name");
        dgUuidBases.Columns.Add("Value", "Value");
        foreach (var entry in _uuidBases)
        {
            dgUuidBases.Rows.Add(entry.Name, entry.Value);
        }
        dgUuidBases.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
    }

    public static BindingList<UuidBase> ParseUuidBaseStringCollection()
    {
        var _data = new BindingList<UuidBase>();

        foreach (String _uuidBaseString in Properties.Settings.Default.UuidBases)
        {
            // Each stored entry is "name:value"; a UUID base holds no ':', so the last one ends
            // the name.
            var _separatorIndex = _uuidBaseString.LastIndexOf(uuidBaseSeparator);
            var _name = string.Empty;
            var _uuidBase = string.Empty;

            try
            {
                _name = _uuidBaseString.Substring(0, _separatorIndex);
                _uuidBase = _uuidBaseString.Substring(_separatorIndex + 1);
            }
            catch (Exception)
            {
                // An entry with no ':' makes Substring throw, and the whole load fails rather than
                // skipping that entry.
                throw new ArgumentException("Invalid format of stored vendor specific UUID bases");
            }

            var _uuidBaseEntry = new UuidBase();
            _uuidBaseEntry.Name = _name;
            _uuidBaseEntry.Value = _uuidBase;

            _data.Add(_uuidBaseEntry);
        }

        return _data;
    }

    private StringCollection recombineUuidBaseStringCollection()
    {
        var uuidBases = new StringCollection();

        foreach (DataGridViewRow row in dgUuidBases.Rows)
        {
            if (row.IsNewRow) continue;
            // Must use the same ':' separator that ParseUuidBaseStringCollection splits on, or
            // saved entries cannot be read back.
            uuidBases.Add(string.Format("{0}:{1}", row.Cells[dgNameColumnIndex].Value, row.Cells[dgUuidBaseColumnIndex].Value));
        }
        return uuidBases;
    }

    private void dgUuidBases_UserAddedRow(object sender, DataGridViewRowEventArgs e)
    {
        System.Console.WriteLine("User added row");
    }


    private void dgUuidBases_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
        // Only edited cells are checked, so leaving an untouched invalid cell does not block the
        // user. Mono never sets IsCurrentCellDirty, so the edit mode tells an edited cell.
        if (dgUuidBases.IsCurrentCellInEditMode)
        {
            var name = validateName(e);
            var uuidBase = validateUuidBase(e);

            // Each validator returns empty for columns it does not own, so at most one message is
            // non-empty.
            var combinedErrorText = name + uuidBase;

            dgUuidBases.Rows[e.RowIndex].ErrorText = combinedErrorText;

            if (combinedErrorText != string.Empty)
            {
                // Cancelling keeps focus in the cell until the value is valid or the edit is
                // abandoned.
                e.Cancel = true;
                return;
            }
            e.Cancel = false;
        }
    }

    private string validateName(DataGridViewCellValidatingEventArgs e)
    {
        var errorMsg = string.Empty;

        if (e.ColumnIndex == dgNameColumnIndex)
        {
            if (String.IsNullOrEmpty(e.FormattedValue.ToString()))
            {
                errorMsg = "Name must not be empty";
            }
        }
        return errorMsg;
    }

    private string validateUuidBase(DataGridViewCellValidatingEventArgs e)
    {
        if (e.ColumnIndex == dgUuidBaseColumnIndex)
        {
            if (String.IsNullOrEmpty(e.FormattedValue.ToString()))
            {
                var emptyUuidErrorMsg = "Uuid must not be empty";
                return emptyUuidErrorMsg;
            }

            try {
                // The parse only checks the value; a BtUuid constructor that throws marks the text
                // as invalid.
                var _uuidBase = new BtUuid(e.FormattedValue.ToString());
            } catch {
                var malformedUuidErrorMsg = "Invalid UUID base";
                return malformedUuidErrorMsg;
            }
        }
        return string.Empty;
    }

    private void dgUuidBases_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
        // Clear the row error in case the user presses ESC.
        dgUuidBases.Rows[e.RowIndex].ErrorText = String.Empty;
    }

    private void frmUuidBases_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Closing only hides the form so the same instance and its grid can be shown again.
        e.Cancel = true;
        this.Visible = false;
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        // Settings are replaced and saved before listeners are notified, so handlers that re-read
        // the settings see the new list.
        LEControlPanel.Properties.Settings.Default.UuidBases = recombineUuidBaseStringCollection();
        LEControlPanel.Properties.Settings.Default.Save();

        if (UuidBasesUpdated != null)
        {
            UuidBasesUpdated(this, new EventArgs());
        }
        this.Close();
    }

    private void dgUuidBases_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
    {
        //Prevent deleting of first row (bluetooth base).
        var rowIndex = e.Row.Index;
        // Row 0 is kept because it holds the base that must always stay in the list.
        if (rowIndex == bluetoothBaseRowIndex)
        {
            e.Cancel = true;
        }
    }
}
}
