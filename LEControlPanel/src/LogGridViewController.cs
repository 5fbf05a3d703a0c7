/*
 * Buffers log messages in a list and shows them in a virtual-mode grid that a Windows Forms timer
 * refreshes. AddToGridView only appends to the list. On each tick (every 50 ms by default) the
 * list length is compared with the length seen on the previous tick. If it changed, the list is
 * trimmed to its newest entries when it exceeds the row limit, the grid's row count is set and the
 * current cell moves to the last row. The grid pulls each visible cell's text from the list
 * through CellValueNeeded, so the list is the only copy of the data.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using UlpbtUtils;

namespace LEControlPanel
{
public class LogGridViewController
{
    // Some default values -- these are changeable:
    private const int DefaultMaxNumberOfRows = 1000;
    private const int DefaultTruncatedLength = 100;
    private const bool DefaultIsTruncationActivated = true;
    private const int DefaultTimerInterval = 50;

    // Private instance vars:
    private DataGridView _dataGridView;
    /// <summary>
    /// Messages in arrival order; a grid row index is the same as its list index, which
    /// CellValueNeeded relies on.
    /// </summary>
    private ArrayList dataCollection;
    private Timer formsTimer;

    public int MaxNumberOfRows { get; set; }

    public int TruncatedLength { get; set; }

    public bool IsTruncationActivated { get; set; }

    public int TimerInitialWait { get; set; }

    public int TimerInterval { get; set; }

    /// <summary>
    /// Count seen at the last tick; an equal count on the next tick means no grid update.
    /// </summary>
    private int previousLengthOfList = 0;

    /// <summary>
    /// The timer starts last and reads TimerInterval once, so setting TimerInterval after
    /// construction does not change the running timer.
    /// </summary>
    public LogGridViewController( DataGridView _dataGridViewInstance)
    {
        _dataGridView = _dataGridViewInstance;  
        dataCollection = new ArrayList();
        InitGridView();
        MaxNumberOfRows = DefaultMaxNumberOfRows;
        TruncatedLength = DefaultTruncatedLength;
        IsTruncationActivated = DefaultIsTruncationActivated;
        TimerInterval = DefaultTimerInterval;
        TimerStart();        
    }

    private void InitGridView()
    {
        _dataGridView.RowHeadersVisible = false;
        _dataGridView.ColumnHeadersVisible = false;
        _dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        _dataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;

        _dataGridView.ReadOnly = true;
        _dataGridView.AllowUserToAddRows = false;
        _dataGridView.AllowUserToOrderColumns = false;
        // In virtual mode the grid stores no cell values and raises CellValueNeeded for each cell
        // it displays.
        _dataGridView.VirtualMode = true;        
        _dataGridView.CellValueNeeded += new DataGridViewCellValueEventHandler(dataGridView_CellValueNeeded);
    }

    private void dataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
    {        
        // A row index past the list's end leaves the cell empty.
        if (e.RowIndex >= dataCollection.Count)
        {
            return;
        }
        e.Value = dataCollection[e.RowIndex];
    }

    /// <summary>
    /// The grid only shows the new message after the next timer tick.
    /// </summary>
    public void AddToGridView(string message)
    {
        dataCollection.Add(message);
    }

    public void TruncateGridView()
    {
        // Keeps the newest TruncatedLength entries: with 1001 messages and TruncatedLength 100,
        // initialIndex is 901 and entries 901 to 1000 remain. Count must be at least
        // TruncatedLength, or GetRange throws.
        var initialIndex = dataCollection.Count - TruncatedLength;
        var count = TruncatedLength;

        var ret = dataCollection.GetRange(initialIndex, count);
        dataCollection = ret;

        // Clearing and resetting RowCount makes the grid ask again for every shifted row.
        _dataGridView.Rows.Clear();
        _dataGridView.RowCount = dataCollection.Count;
    }

    public void ScrollGridViewToBottom(DataGridView dgv, int rowCount)
    {
        // With a single row, last is 0 and the current cell is left where it is.
        var last = rowCount - 1;
        if (last > 0)
        {
            dgv.CurrentCell = dgv[0, last];
        }
    }

    public void ClearGridView()
    {
        // The grid drops to zero rows before the list is emptied, so no repaint asks for rows that
        // are gone.
        _dataGridView.RowCount = 0;
        dataCollection.Clear();
        _dataGridView.RowCount = dataCollection.Count;
    }

    private void TimerStart()
    {
        // Disposing the earlier timer keeps a single Tick handler running.
        if (formsTimer != null)
        {
            formsTimer.Dispose();
        }
        formsTimer = new Timer();
        formsTimer.Interval = TimerInterval;
        formsTimer.Tick += new EventHandler(OnFormsTimerTick);
        formsTimer.Start();
    }
    
    private void TimerStop()
    {
        formsTimer.Stop();
    }   

    private void OnFormsTimerTick(object sender, EventArgs e)
    {
        UpdateGridView();
    }

    private void UpdateGridView()
    {
        int lengthOfList = dataCollection.Count;

        if (lengthOfList == 0)
        {
            // List empty - nothing to do here...
            return;
        }

        if (lengthOfList == previousLengthOfList)
        {
            // List unchanged since last timer call - nothing to do...
            return;
        }

        previousLengthOfList = lengthOfList;

        try
        {
            if (lengthOfList > MaxNumberOfRows)
            {
                // List has grown too long - trim it...
                TruncateGridView();
                // Re-read after trimming so RowCount matches the shortened list, for example 100.
                lengthOfList = dataCollection.Count;
            }

            // Update DataGridView to show our (possibly changed) data:
            _dataGridView.RowCount = lengthOfList;

            // Scroll to bottom - always show latest rows:
            ScrollGridViewToBottom(_dataGridView, lengthOfList);
        }
        catch (Exception ex)
        {
            // The exception is logged and the tick ends; a later tick retries only after the count
            // changes.
            Debugging.Entry(ex.ToString());
        }
    }
}
}
