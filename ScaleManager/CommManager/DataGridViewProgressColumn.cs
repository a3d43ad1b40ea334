/*
 * Draws whole-number cell values as progress bars in a DataGridView. The column installs a
 * progress cell as its template and forwards its bar colour to it, and the grid builds each row's
 * cell by cloning that template. When painting, the image cell draws the background and border but
 * not its image; then a bar sized to the clamped value is filled and the percent text is centred
 * over the cell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DataGridViewProgressbar
{
    /// <summary>
    /// A grid column whose cells draw their value (0-100) as a progress bar with the percent.
    /// </summary>
    public class DataGridViewProgressColumn : DataGridViewImageColumn
    {
        public DataGridViewProgressColumn()
        {
            CellTemplate = new DataGridViewProgressCell();
        }

        /// <summary>
        /// Bar colour of the column's cells; Color.Empty draws the system highlight colour.
        /// </summary>
        public Color ProgressBarColor
        {
            get { return ((DataGridViewProgressCell)CellTemplate).ProgressBarColor; }
            // Only the template changes here, so cells already in rows keep the colour they were
            // cloned with.
            set { ((DataGridViewProgressCell)CellTemplate).ProgressBarColor = value; }
        }
    }

    /// <summary>
    /// A cell showing its integer value as a bar and a percent text.
    /// </summary>
    public class DataGridViewProgressCell : DataGridViewImageCell
    {
        public Color ProgressBarColor { get; set; }

        public DataGridViewProgressCell()
        {
            ValueType = typeof(int);
        }

        public override object Clone()
        {
            DataGridViewProgressCell cell = (DataGridViewProgressCell)base.Clone();
            // base.Clone does not copy this property, so without this line cloned cells would
            // paint in the highlight colour.
            cell.ProgressBarColor = ProgressBarColor;
            return cell;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // A blank 1x1 bitmap matches the image cell's formatted type, and Paint never draws it
            // because ContentForeground is masked out.
            return new Bitmap(1, 1);
        }

        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // A null value counts as 0 and the range is clamped: 150 paints 100% and -5 paints 0%.
            int nPercent = Math.Max(0, Math.Min(100, Convert.ToInt32(value ?? 0)));
            base.Paint(g, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
            // Multiplying before dividing keeps integer precision: a 104-pixel-wide cell at 40%
            // gets a bar (104 - 4) * 40 / 100 = 40 pixels wide, inset 2 pixels from the left and
            // top.
            Rectangle bar = new Rectangle(cellBounds.X + 2, cellBounds.Y + 2, (cellBounds.Width - 4) * nPercent / 100, cellBounds.Height - 5);
            using (Brush brush = new SolidBrush(ProgressBarColor.IsEmpty ? SystemColors.Highlight : ProgressBarColor))
            {
                g.FillRectangle(brush, bar);
            }
            TextRenderer.DrawText(g, nPercent + "%", cellStyle.Font, cellBounds, cellStyle.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
