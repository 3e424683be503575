/*
 * A Thumb subclass whose static constructor keys its default style to its own type, so a theme
 * style written for it applies.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CanvasDraw
{
    public class CanvasDrawingThumb : Thumb
    {
        static CanvasDrawingThumb()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CanvasDrawingThumb), new FrameworkPropertyMetadata(typeof(CanvasDrawingThumb)));


        }

    }
}
