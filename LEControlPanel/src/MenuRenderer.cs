/*
 * Draws each menu item's image at a fixed top of 5 pixels, with its right edge 14 pixels into the
 * image rectangle; other items render normally.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LEControlPanel
{
public class MenuRenderer : ToolStripProfessionalRenderer
{
    protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
    {

        if (e.Item is ToolStripMenuItem)
        {
            var x = e.ImageRectangle.Left + 14 - e.Image.Width;
            var y = 5;
            e.Graphics.DrawImage(e.Image, new Point(x, y));
        } else {
            base.OnRenderItemImage(e);
        }
    }
}
}
