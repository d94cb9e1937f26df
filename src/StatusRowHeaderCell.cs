/*
 * Draws a status picture centred in a grid row header, on top of the standard header painting. On
 * every paint, a set Cursor or Icon is rendered to a fresh bitmap that becomes Image and replaces
 * the previously made bitmap, which is disposed. Icon wins when both are set because it is
 * converted second. An Image set directly, with neither Cursor nor Icon, is drawn as given.
 */
using System.Windows.Forms;
using System.Drawing;


namespace TELTATRO.CatapultBatchTargetEditorKit
{
    public class StatusRowHeaderCell : DataGridViewRowHeaderCell
    {
        public Cursor Cursor { get; set; }

        public Image Image { get; set; }

        public Icon Icon { get; set; }

        private Image mStatusImage;

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // base paint draws row header; if row header isn't anchored it can mess 
            // with the cell over the row header
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            var h = cellBounds.Height;
            // Width keeps the wait cursor's aspect ratio at the cell's full height. For example, a
            // 20-pixel-high cell and a 32×32 cursor give w = 20, and a 40-pixel-wide cell then
            // starts the picture at X + 10.
            var w = (h * Cursors.WaitCursor.Size.Width) / Cursors.WaitCursor.Size.Height;

            var rect = new Rectangle(cellBounds.X + (cellBounds.Width - w) / 2, cellBounds.Y, w, h);

            if (Cursor != null)
            {
                var bitmap = new Bitmap(rect.Width, rect.Height);
                using (var g = Graphics.FromImage(bitmap))
                    Cursor.DrawStretched(g, new Rectangle(0, 0, rect.Width, rect.Height));
                mStatusImage?.Dispose();
                Image = mStatusImage = bitmap;
            }

            if (Icon !=  null)
            {
                mStatusImage?.Dispose();
                Image = mStatusImage = Icon.ToBitmap();
            }

            if (Image != null)
            {
                graphics.DrawImage(Image, rect);
            }
        }
    }
}
