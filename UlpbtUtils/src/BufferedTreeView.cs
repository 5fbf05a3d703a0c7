/*
 * Makes a TreeView use the native control's double-buffered drawing by setting an extended style
 * once its window handle exists.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace UlpbtUtils
{
    public class BufferedTreeView : TreeView
    {
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        private const int TVM_SETEXTENDEDSTYLE = 0x1100 + 44;
        private const int TVM_GETEXTENDEDSTYLE = 0x1100 + 45;
        private const int TVS_EX_DOUBLEBUFFER = 0x0004;

        protected override void OnHandleCreated(EventArgs e)
        {
            // The third argument is the mask of styles to change and the fourth their new value;
            // sending this on each handle creation keeps the style if the handle is recreated.
            SendMessage(this.Handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER, (IntPtr)TVS_EX_DOUBLEBUFFER);
            base.OnHandleCreated(e);
        }

    }
}
