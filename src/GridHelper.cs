/*
 * Defines an attached bool property that, when set true on a Grid, wraps each child of the Grid in
 * a gray one-pixel Border once the Grid has loaded. The Border takes over the child's row, column
 * and spans, so the layout of the Grid is unchanged while each cell gets an outline.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCB_Client
{
    public class GridHelper
    {
        /// <summary>
        /// The change callback does all the work; the metadata gives no default, so the property
        /// reads false until it is set.
        /// </summary>
        public static readonly DependencyProperty ShowBorderProperty =
            DependencyProperty.RegisterAttached("ShowBorder", typeof(bool), typeof(GridHelper), new PropertyMetadata(OnShowBorderChanged));


        public static bool GetShowBorder(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowBorderProperty);
        }

        public static void SetShowBorder(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowBorderProperty, value);
        }

        private static void OnShowBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Grid grid = d as Grid;
            if ((bool)e.OldValue)
            {
                // This unsubscribes a fresh empty lambda, so it removes nothing; the handler below
                // checks the property itself. Turning the property off does not undo the wrapping.
                grid.Loaded -= (s, arg) => { };
            }
            if ((bool)e.NewValue)
            {
                // Wrapping waits until Loaded, when the children exist. The handler removes itself,
                // so a Grid that loads again keeps its Borders, and it wraps nothing once the
                // property is off.
                RoutedEventHandler wrap = null;
                wrap = (s, arg) =>
                                   {
                                       grid.Loaded -= wrap;
                                       if (!GetShowBorder(grid))
                                       {
                                           return;
                                       }
                                       UIElementCollection children = grid.Children;
                                       // count is read once and stays correct, because each pass
                                       // removes one child and inserts one Border at the same
                                       // index.
                                       int count = children.Count;

                                       for (int i = 0; i < count; i++)
                                       {
                                           FrameworkElement ele = children[i] as FrameworkElement;

                                           Border border = new Border
                                                            {
                                                                BorderBrush = new SolidColorBrush(Colors.Gray),
                                                                BorderThickness = new Thickness(1)
                                                            };

                                           // The child's placement is copied to the Border before
                                           // the child is moved, since once the child sits inside
                                           // the Border its own attached Grid values no longer
                                           // decide the cell.
                                           int row = Grid.GetRow(ele);
                                           int column = Grid.GetColumn(ele);
                                           int rowSpan = Grid.GetRowSpan(ele);
                                           int columnSpan = Grid.GetColumnSpan(ele);
                                           Grid.SetRow(border, row);
                                           Grid.SetColumn(border, column);
                                           Grid.SetRowSpan(border, rowSpan);
                                           Grid.SetColumnSpan(border, columnSpan);
                                           // The child has to leave Children before it can become
                                           // the Border's Child, because an element can have only
                                           // one logical parent; inserting at i keeps the original
                                           // order and z-order.
                                           grid.Children.RemoveAt(i);
                                           border.Child = ele;
                                           grid.Children.Insert(i, border);
                                       }
                                   };
                grid.Loaded += wrap;
            }
        }
        
    }
}
