/*
 * The nine handle positions of a 3 by 3 grid, listed row by row.
 */
namespace CanvasDraw
{
    /// <summary>
    /// 拖动手柄的位置，存放在手柄的 Tag 中
    /// </summary>
    public enum ThumbLocation
    {
        /// <summary>
        /// Values run from 0 to 8 in row order, so the row is value / 3 and the column value % 3;
        /// BottomCenter is 7, which is row 2, column 1.
        /// </summary>
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        CenterCenter,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
