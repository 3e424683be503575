/*
 * Templated control with no logic whose appearance comes from its default style, expected to
 * include a Border part named PART_area.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CanvasDraw
{
    /// <summary>
    /// 电子放大Rectangle
    /// 说明：该Rectangle不是实际在ImageHost中绘制的矩形。
    /// </summary>
    [TemplatePart(Name = "PART_area", Type = typeof(Border))]
    public class DigitalZoomRectangle : Control
    {
        static DigitalZoomRectangle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DigitalZoomRectangle), new FrameworkPropertyMetadata(typeof(DigitalZoomRectangle)));
        }
    }
}
