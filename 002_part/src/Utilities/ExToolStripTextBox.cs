/*
 * A ToolStrip text box that stretches to fill the horizontal space left by the other visible
 * items. Several such boxes on one strip share that space equally. In overflow or on a vertical
 * strip, it keeps its default size.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Utilities
{
	/// <summary>
	/// 集約対応のToolStripTextBox
	/// </summary>
	public class ExToolStripTextBox : ToolStripTextBox
	{
        #region コントロールイベント処理
        /// <summary>
        /// サイズ調整
        /// </summary>
        /// <param name="constrainingSize"></param>
        /// <returns></returns>
		public override Size GetPreferredSize(Size constrainingSize)
		{
			if (this.IsOnOverflow || this.Owner.Orientation == Orientation.Vertical)
			{
                return this.DefaultSize;
            }
			// Example: width 500, overflow button hidden, one button 100 wide with margin 2, and
			// two of these boxes with margin 2 each gives 500-102-2-2 = 394, and 394/2 = 197 per
			// box.
			int iAdjWidth = this.Owner.DisplayRectangle.Width;
			
			if (this.Owner.OverflowButton.Visible)
			{
                iAdjWidth = iAdjWidth - this.Owner.OverflowButton.Width - this.Owner.OverflowButton.Margin.Horizontal;
            }
			int iAdjCount = 0;
			
			foreach (ToolStripItem item in this.Owner.Items)
			{
				if (!item.IsOnOverflow)
				{
					if (item is ExToolStripTextBox)
					{
                        iAdjCount++;
                        // For these boxes, this one included, only the margin is subtracted, so
                        // their own width does not affect the result.
                        iAdjWidth -= item.Margin.Horizontal;
                    }
					else
					{
						iAdjWidth = iAdjWidth - item.Width - item.Margin.Horizontal;
					}
				}
			}

			if (iAdjCount > 1)
			{
                iAdjWidth /= iAdjCount;
            }
			// With too little room, the box keeps its default width instead of shrinking below it.
			if (iAdjWidth < this.DefaultSize.Width)
			{
                iAdjWidth = this.DefaultSize.Width;
            }
			// The height still comes from the base calculation; only the width is replaced.
			Size preferredSize = base.GetPreferredSize(constrainingSize);
			preferredSize.Width = iAdjWidth;
			return preferredSize;
        }
		#endregion
    }
}
