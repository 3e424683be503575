/*
 * Converts a measurement shape, stored as a shape type plus raw integer coordinates paired by
 * index in XList and YList, into the list of whole-pixel points the shape covers. CalcAreaPoints
 * divides each coordinate by a pixel scale. Depending on the type, it takes the single point,
 * scans the integer grid inside the bounding rectangle from CalcShapeOutsideBox, or filters that
 * grid with IsInEllipse, CheckPointOnLine or IsInPolygon. Polylines, and polygons whose scan finds
 * nothing, are split into two-point LINE instances and passed back through the same method, and
 * the per-segment results are concatenated. When the bounding-box helper reports that the first X
 * lay right of the second, the finished list is reversed so it starts from that first X. The
 * CheckPointContains overloads test one point at a time, using WPF geometries or a
 * point-to-segment distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PCB.UI;

namespace PCB_Client
{
    /// <summary>
    /// 温度区域测量
    /// </summary> 
    public class MeasureArea
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 名称显示位置X
        /// </summary>
        public UInt16 NameX
        {
            get;
            set;
        }

        /// <summary>
        /// 名称显示位置Y
        /// </summary>
        public UInt16 NameY
        {
            get;
            set;
        }

        /// <summary>
        ///区域类型
        /// </summary>
        public SDK_SHAPE_TYPE Type
        {
            get;
            set;
        }

        /// <summary>
        /// 验证点X坐标集
        /// </summary>
        public List<Int32> XList
        {
            get;
            set;
        }

        /// <summary>
        /// 验证点Y坐标集
        /// </summary>
        public List<Int32> YList
        {
            get;
            set;
        }

        /// <summary>
        /// Emiss, Dist and RelfTemp are stored values only; nothing in this class reads them, and
        /// the point calculation ignores them, as it does Name, NameX and NameY.
        /// </summary>
        public float Emiss
        {
            get;
            set;
        }

        public float Dist
        {
            get;
            set;
        }

        public float RelfTemp
        {
            get;
            set;
        }

        /// <summary>
        /// 测温区域
        /// </summary>
        public MeasureArea()
        {
            // Starting with empty lists means a new instance yields no points until coordinates
            // are added, because CalcAreaPoints returns an empty list when either list is empty.
            this.XList = new List<int>();
            this.YList = new List<int>();
        }

        /// <summary>
        /// 更新测温坐标
        /// </summary>
        /// <param name="pixelScale"></param>
        public List<Point> CalcAreaPoints(double pixelScale = 1)
        {
            // Coordinates are divided, not multiplied, by pixelScale: with a raw X of 200 and a
            // scale of 2, the point lands at 100.
            return CalcAreaPoints(this, pixelScale);
        }

        #region 计算验证点集
        /// <summary>
        /// 计算验证点集
        /// </summary>
        /// <param name="areaInfo"></param>
        /// <returns></returns>
        private List<Point> CalcAreaPoints(MeasureArea areaInfo, double pixelScale = 1)
        {
            // Any missing or empty list, XList and YList counts that differ, or a scale of zero or
            // less produces an empty list instead of an exception or a division by zero.
            List<Point> areaPoints = new List<Point>();
            if (areaInfo == null || areaInfo.XList == null || areaInfo.YList == null
                || areaInfo.XList.Count == 0 || areaInfo.YList.Count == 0
                || areaInfo.XList.Count != areaInfo.YList.Count || pixelScale <= 0)
            {
                return areaPoints;
            }
            // Apart from SPOT, the shapes handled here read at least the first two entries of each
            // list through CalcShapeOutsideBox or the segment loops.
            switch (areaInfo.Type)
            {
                case SDK_SHAPE_TYPE.SDK_SHAPEID_SPOT:
                    {
                        #region 点
                        // The spot is only scaled, not truncated, so raw (301, 150) at scale 2
                        // gives (150.5, 75).
                        areaPoints.Add(new Point(areaInfo.XList[0] / pixelScale, areaInfo.YList[0] / pixelScale));
                        #endregion
                    }
                    break;
                case SDK_SHAPE_TYPE.SDK_SHAPEID_BOX:
                    {
                        Rect rect = new Rect();
                        Point startPoint = default(Point); 
                        Point endPoint = default(Point);
                        // With exactly two vertices, rect spans the two scaled corners, and
                        // directX is true when XList[0] is greater than XList[1]. With more
                        // vertices the box comes from the minimum and maximum values, so directX
                        // is always false.
                        bool directX = CalcShapeOutsideBox(areaInfo,ref rect,ref startPoint,ref endPoint,pixelScale);
                        // Casting to Int32 truncates the scaled edges, and the loops below treat
                        // the range as half-open, so the right and bottom edges are never emitted.
                        Int32 startX = (Int32)rect.Left;
                        Int32 endX = (Int32)rect.Right;
                        Int32 startY = (Int32)rect.Top;
                        Int32 endY = (Int32)rect.Bottom;
                        // A box that collapses to one pixel yields just that pixel; break leaves
                        // the switch directly and skips the reversal, which would not matter for
                        // one point.
                        if (startX == endX && startY == endY)
                        {
                            areaPoints.Add(new Point((Double)startX, (Double)startY));
                            break;
                        }
                        // A zero-width or zero-height box degenerates into a single column or row,
                        // again excluding the end coordinate.
                        if (startX == endX)
                        {
                            for (Int32 i = startY; i < endY; i++)
                            {
                                areaPoints.Add(new Point((Double)startX, (Double)i));
                            }
                        }
                        else if (startY == endY)
                        {
                            for (Int32 i = startX; i < endX; i++)
                            {
                                areaPoints.Add(new Point((Double)i, (Double)startY));
                            }
                        }
                        else
                        {
                            // Points are produced column by column: a rect from (2,3) to (5,5)
                            // gives (2,3), (2,4), (3,3), (3,4), (4,3), (4,4), six points in all.
                            for (Int32 i = startX; i < endX; i++)
                            {
                                for (Int32 j = startY; j < endY; j++)
                                {
                                    areaPoints.Add(new Point((Double)i, (Double)j));
                                }
                            }
                        }
                        // Reversing the whole list makes the order start at the largest X and Y,
                        // on the side where the first X lay.
                        if (directX)
                        {
                            areaPoints.Reverse();
                        }
                    }
                    break;
                case SDK_SHAPE_TYPE.SDK_SHAPEID_ELLIPSE:
                    {
                        #region 椭圆
                        Rect rect = new Rect();
                        Point startPoint = default(Point); Point endPoint = default(Point);
                        bool directX = CalcShapeOutsideBox(areaInfo,ref rect,ref startPoint,ref endPoint, pixelScale);
                        // The centre and radii use the untruncated scaled rectangle, so the
                        // ellipse can sit half a pixel off the integer grid being tested.
                        Double offsetW = rect.Width / 2;
                        Double offsetH = rect.Height / 2;
                        Point centerPoint = new Point(rect.X + offsetW, rect.Y + offsetH);
                        Int32 startX = (Int32)rect.Left;
                        Int32 endX = (Int32)rect.Right;
                        Int32 startY = (Int32)rect.Top;
                        Int32 endY = (Int32)rect.Bottom;
                        if (startX == endX && startY == endY)
                        {
                            areaPoints.Add(new Point((Double)startX, (Double)startY));
                            break;
                        }
                        if (startX == endX)
                        {
                            for (Int32 i = startY; i < endY; i++)
                            {
                                areaPoints.Add(new Point((Double)startX, (Double)i));
                            }
                        }
                        else if (startY == endY)
                        {
                            for (Int32 i = startX; i < endX; i++)
                            {
                                areaPoints.Add(new Point((Double)i, (Double)startY));
                            }
                        }
                        else if (((endX - startX) <= 1) && ((endY - startY) <= 1))
                        {
                            // A box at most one pixel wide and high yields its top-left pixel
                            // directly. With rect (0,0)-(1,1), the ellipse test on (0,0) would
                            // give 0.25/0.25 + 0.25/0.25 = 2 and reject the only candidate.
                            areaPoints.Add(new Point((Double)startX, (Double)startY));
                        }
                        else
                        {
                            for (Int32 i = startX; i < endX; i++)
                            {
                                for (Int32 j = startY; j < endY; j++)
                                {
                                    Point checkPoint = new Point((Double)i, (Double)j);
                                    // For rect (0,0)-(4,2) the centre is (2,1) and the radii are 2
                                    // and 1; pixel (0,1) scores 4/4 + 0 = 1 and is kept, and pixel
                                    // (0,0) scores 2 and is dropped.
                                    if (IsInEllipse(checkPoint, centerPoint, offsetW, offsetH))
                                    {
                                        areaPoints.Add(checkPoint);
                                    }
                                }
                            }
                        }
                        if (directX)
                        {
                            areaPoints.Reverse();
                        }
                        #endregion
                    }
                    break;
                case SDK_SHAPE_TYPE.SDK_SHAPEID_LINE:
                case SDK_SHAPE_TYPE.SDK_SHAPEID_PENCIL:
                case SDK_SHAPE_TYPE.SDK_SHAPEID_POLYGON:
                    {
                        #region 线
                        // A line or outline needs two vertices. With fewer, the list stays empty.
                        if (areaInfo.XList.Count < 2)
                        {
                            break;
                        }
                        Rect rect = new Rect();
                        Point startPoint = new Point(); Point endPoint = new Point();
                        List<Point> strokePoints = new List<Point>();

                        // startPoint and endPoint keep the first and second vertex in their given
                        // order, unswapped, which CheckPointOnLine needs to describe the actual
                        // segment.
                        bool directX = CalcShapeOutsideBox(areaInfo,ref rect,ref startPoint,ref endPoint, pixelScale);

                        // strokePoints stays empty for exactly two vertices. IsInPolygon then
                        // finds nothing, and the fallback below traces the single segment as a
                        // line.
                        if (areaInfo.XList.Count > 2)
                        {
                            Int32 index = 0;
                            areaInfo.XList.ForEach(p =>
                            {
                                // index is captured by the lambda and incremented per element, so
                                // each X is paired with the Y at the same position.
                                strokePoints.Add(new Point(p / pixelScale, areaInfo.YList[index++] / pixelScale));
                            });
                            // Appending the first vertex again closes the ring that IsInPolygon
                            // walks.
                            strokePoints.Add(new Point(areaInfo.XList[0] / pixelScale, areaInfo.YList[0] / pixelScale));
                        }

                        // rect.X and BottomRight give the same values as Left and Right here,
                        // because the rectangle is built from two corners.
                        Int32 startX = (Int32)rect.X;
                        Int32 endX = (Int32)rect.BottomRight.X;
                        Int32 startY = (Int32)rect.Y;
                        Int32 endY = (Int32)rect.BottomRight.Y;

                        // LINE uses the same single-pixel, column and row shortcuts as BOX, and
                        // scans the half-open grid only for diagonal lines.
                        if (areaInfo.Type == SDK_SHAPE_TYPE.SDK_SHAPEID_LINE)
                        {
                            if (startX == endX && startY == endY)
                            {
                                areaPoints.Add(new Point((Double)startX, (Double)startY));
                                break;
                            }
                            if (startX == endX)
                            {
                                for (Int32 i = startY; i < endY; i++)
                                {
                                    Point checkPoint = new Point((Double)startX, (Double)i);
                                    areaPoints.Add(checkPoint);
                                }
                            }
                            else if (startY == endY)
                            {
                                for (Int32 i = startX; i < endX; i++)
                                {
                                    Point checkPoint = new Point((Double)i, (Double)startY);
                                    areaPoints.Add(checkPoint);
                                }
                            }
                            else
                            {
                                for (Int32 i = startX; i < endX; i++)
                                {
                                    for (Int32 j = startY; j < endY; j++)
                                    {
                                        Point checkPoint = new Point((Double)i, (Double)j);
                                        // A pixel is kept only if it lies within the stroke of the
                                        // line's pen, so a diagonal line yields a thin staircase
                                        // of pixels instead of its whole bounding box.
                                        if (CheckPointOnLine(checkPoint, startPoint, endPoint))
                                        {
                                            areaPoints.Add(checkPoint);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Unlike the other shapes, the polygon scan includes the right and
                            // bottom edges, so a vertex at the maximum X or Y can be emitted.
                            for (Int32 i = startX; i <= endX; i++)
                            {
                                for (Int32 j = startY; j <= endY; j++)
                                {
                                    Point checkPoint = new Point((Double)i, (Double)j);
                                    if (IsInPolygon(checkPoint, strokePoints))
                                    {
                                        areaPoints.Add(checkPoint);
                                    }
                                    // When the whole scan has found no inside pixel, each
                                    // vertex-to-vertex segment is traced as a line. A thin or
                                    // degenerate outline therefore still yields points along its
                                    // edges.
                                    if (areaPoints.Count <= 0 && i == endX && j == endY)
                                    {
                                        if (areaInfo.XList.Count < 2)
                                        {
                                            break;
                                        }
                                        // Only consecutive vertex pairs are traced; no segment
                                        // from the last vertex back to the first is added here.
                                        for (Int32 index = 0; index <= areaInfo.XList.Count - 2; index++)
                                        {
                                            MeasureArea areaData = new MeasureArea()
                                            {
                                                Type = SDK_SHAPE_TYPE.SDK_SHAPEID_LINE,
                                                XList = new List<Int32>() { this.XList[index], this.XList[index + 1] },
                                                YList = new List<Int32>() { this.YList[index], this.YList[index + 1] },
                                            };
                                            // Each segment is computed as a LINE, which never
                                            // enters this polygon branch, so the recursion is one
                                            // level deep; each segment is reversed on its own when
                                            // its first X is the larger.
                                            List<Point> tempAreaPoints = CalcAreaPoints(areaData, pixelScale);
                                            areaPoints.AddRange(tempAreaPoints);
                                        }
                                    }
                                }
                            }
                        }
                        // directX can only be true here with exactly two vertices, because with
                        // more the bounding box comes from the minimum and maximum values.
                        if (directX)
                        {
                            areaPoints.Reverse();
                        }
                        #endregion
                    }
                    break;
                case SDK_SHAPE_TYPE.SDK_SHAPEID_POLYLINE:
                    {
                        #region 折线
                        if (areaInfo.XList.Count < 2)
                        {
                            break;
                        }
                        // Each consecutive pair is run as a two-point LINE and appended as
                        // returned. Nothing is de-duplicated, so a pixel near a shared vertex can
                        // appear once per segment.
                        for (Int32 index = 0; index <= areaInfo.XList.Count - 2; index++)
                        {
                            MeasureArea areaData = new MeasureArea()
                            {
                                Type = SDK_SHAPE_TYPE.SDK_SHAPEID_LINE,
                                XList = new List<Int32>() { this.XList[index], this.XList[index + 1] },
                                YList = new List<Int32>() { this.YList[index], this.YList[index + 1] },
                            };
                            List<Point> tempAreaPoints = CalcAreaPoints(areaData, pixelScale);
                            areaPoints.AddRange(tempAreaPoints);
                        }
                        #endregion
                    }
                    break;
                // Unknown and OTHERS shapes produce an empty list.
                case SDK_SHAPE_TYPE.SDK_SHAPEID_OTHERS:
                default:
                    break;
            }
            return areaPoints;
        }

        /// <summary>
        /// Builds the same two-point bounding rectangle as the overload below but ignores any
        /// vertices after the second; with directX fixed to true, the result is true exactly when
        /// the first X exceeds the second.
        /// </summary>
        private Boolean CalcShapeOutsideBox(MeasureArea areaInfo,out Boolean directX,ref Rect sourceRect,ref Point startPoint,ref Point endPoint, Double  pixelScale)
        {
            directX = true;
            Int32 startX = areaInfo.XList[0];
            Int32 startY = areaInfo.YList[0];
            Int32 endX = areaInfo.XList[1];
            Int32 endY = areaInfo.YList[1];
            startPoint = new Point(startX / pixelScale, startY / pixelScale);
            endPoint = new Point(endX / pixelScale, endY / pixelScale);
            Boolean onLeft = true;
            Boolean onTop = true;
            if (startX > endX)
            {
                Swap(ref startX, ref endX);
                // directX was just set to true, so this branch always marks the start as not on
                // the left.
                if (directX)
                {
                    onLeft = false;
                }
            }
            if (startY > endY)
            {
                Swap(ref startY, ref endY);
                // With directX true this condition never holds, so onTop stays true and the Y
                // order never affects the result.
                if (!directX)
                {
                    onTop = false;
                }
            }
            Double startPointX = startX / pixelScale;
            Double endPointX = endX / pixelScale;
            Double startPointY = startY / pixelScale;
            Double endPointY = endY / pixelScale;
            // The Rect is built from two already-ordered corner points, so its width and height
            // are never negative.
            sourceRect = new Rect(new Point() { X = startPointX, Y =  startPointY }, new Point() { X = endPointX,Y = endPointY });

            return ((directX && !onLeft) || (!directX && !onTop));
        }

        /// <summary>
        /// 点在图形上线是否存在
        /// </summary>
        /// <param name="targetPoint"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        private Boolean CheckPointOnLine(Point targetPoint, Point startPoint, Point endPoint)
        {
            // No point is ever strictly inside a line's fill, so in practice the stroke test
            // decides: a pen 0.5 wide accepts points within a quarter unit of the segment.
            LineGeometry lineGeometry = new LineGeometry(startPoint, endPoint);
            return lineGeometry.FillContains(targetPoint) || lineGeometry.StrokeContains(new Pen(Brushes.Black, 0.5), targetPoint);
        }
        /// <summary>
        /// 点在图形上线是否存在
        /// </summary>
        /// <param name="sourceShape"></param>
        /// <param name="sourceRect"></param>
        /// <param name="targetPoint"></param>
        /// <returns></returns>
        private Boolean CheckPointContains(SDK_SHAPE_TYPE sourceShape, Rect sourceRect, Point targetPoint, List<Point> strokePoints = null, PathGeometry geometry = null)
        {
            // Tests one point against a shape's outline or area using WPF geometry for boxes,
            // ellipses and outlines, and plain equality or distance for spots and lines.
            Boolean isContains = false;
            switch (sourceShape)
            {
                case SDK_SHAPE_TYPE.SDK_SHAPEID_SPOT:
                    {
                        // A spot matches only on exact equality with the rectangle's top-left
                        // corner, so fractional scaled coordinates rarely match unless they are
                        // identical.
                        if (targetPoint.X == sourceRect.X && targetPoint.Y == sourceRect.Y)
                        {
                            isContains = true;
                        }
                    }
                    break;
                case SDK_SHAPE_TYPE.SDK_SHAPEID_BOX:
                    {
                        RectangleGeometry rectangleGeometry = new RectangleGeometry(sourceRect);
                        isContains = rectangleGeometry.FillContains(targetPoint) || rectangleGeometry.StrokeContains(new Pen(Brushes.Black, 0.5), targetPoint);
                    }
                    break;
                case SDK_SHAPE_TYPE.SDK_SHAPEID_ELLIPSE:
                    {
                        EllipseGeometry ellipseGeometry = new EllipseGeometry(sourceRect);
                        isContains = ellipseGeometry.FillContains(targetPoint) || ellipseGeometry.StrokeContains(new Pen(Brushes.Black, 0.5), targetPoint);
                    }
                    break;
                case SDK_SHAPE_TYPE.SDK_SHAPEID_LINE:
                    {
                        // The line is taken as the diagonal from the rectangle's top-left to its
                        // bottom-right, so a line that rises from left to right is not
                        // represented.
                        isContains = CheckPointContains(targetPoint, sourceRect.TopLeft, sourceRect.BottomRight);
                    }
                    break;
                case SDK_SHAPE_TYPE.SDK_SHAPEID_PENCIL:
                case SDK_SHAPE_TYPE.SDK_SHAPEID_POLYGON:
                    {
                        // Pencil and polygon shapes require a prebuilt PathGeometry and a
                        // non-empty stroke list; otherwise the point counts as outside.
                        if (strokePoints != null
                            && strokePoints.Count > 0
                            && geometry != null)
                        {
                            isContains = geometry.FillContains(targetPoint);

                        }
                    }
                    break;
                case SDK_SHAPE_TYPE.SDK_SHAPEID_POLYLINE:
                    {
                        if (strokePoints != null
                            && strokePoints.Count > 0
                            && geometry != null)
                        {
                            // Polylines test only the stroke, not the fill, so points inside the
                            // area enclosed by the polyline are not counted.
                            isContains = geometry.StrokeContains(new Pen(Brushes.Black, 0.5), targetPoint);
                        }
                    }
                    break;
            }
            return isContains;
        }

        /// <summary>
        /// 检查点是否在区域上
        /// </summary>
        /// <param name="targetPoint"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        private Boolean CheckPointContains(Point targetPoint, Point startPoint, Point endPoint, Double range = 0.5)
        {
            // r is the dot product of the segment vector and the vector from the start to the
            // target, which is proportional to how far the target projects along the segment.
            Double r =
                ((endPoint.X - startPoint.X) * (targetPoint.X - startPoint.X)
                + (endPoint.Y - startPoint.Y) * (targetPoint.Y - startPoint.Y));
            // Projections at or before the start are rejected. This also covers a zero-length
            // segment, where r is 0, so the division below never sees d equal to zero.
            if (r <= 0)
            {
                return false;
            }
            // d is the squared segment length; r reaches d exactly when the projection lands on
            // the end point, which is rejected too, so both endpoints are excluded.
            Double d =
                ((endPoint.X - startPoint.X) * (endPoint.X - startPoint.X)
                + (endPoint.Y - startPoint.Y) * (endPoint.Y - startPoint.Y));
            if (r >= d)
            {
                return false;
            }
            // dr is the fraction along the segment. For start (0,0), end (4,0) and target (2,0.3),
            // r is 8, d is 16 and dr is 0.5, so the foot is (2,0), s is 0.3 and the result is true
            // at the default range of 0.5.
            Double dr = r / d;
            Double px = startPoint.X + (endPoint.X - startPoint.X) * dr;
            Double py = startPoint.Y + (endPoint.Y - startPoint.Y) * dr;
            var s = Math.Sqrt((targetPoint.X - px) * (targetPoint.X - px) + (py - targetPoint.Y) * (py - targetPoint.Y));
            return s <= range;
        }

        /// <summary>
        /// 计算图形外围矩形
        /// </summary>
        /// <param name="areaInfo"></param>
        /// <param name="sourceRect"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="pixelScale"></param>
        /// <returns></returns>
        private Boolean CalcShapeOutsideBox(MeasureArea areaInfo, ref Rect sourceRect, ref Point startPoint, ref Point endPoint, Double pixelScale = 1)
        {
            Int32 startX = areaInfo.XList[0];
            Int32 startY = areaInfo.YList[0];
            Int32 endX = areaInfo.XList[1];
            Int32 endY = areaInfo.YList[1];
            if (areaInfo.XList.Count > 2)
            {
                startX = areaInfo.XList.Min();
                endX = areaInfo.XList.Max();
                startY = areaInfo.YList.Min();
                endY = areaInfo.YList.Max();
            }
            startPoint = new Point(startX / pixelScale, startY / pixelScale);
            endPoint = new Point(endX / pixelScale, endY / pixelScale);
            Boolean onLeft = true;
            if (startX > endX)
            {
                Swap(ref startX, ref endX);
                onLeft = false;
            }
            if (startY > endY)
            {
                Swap(ref startY, ref endY);
            }
            Double startPointX = startX / pixelScale;
            Double endPointX = endX / pixelScale;
            Double startPointY = startY / pixelScale;
            Double endPointY = endY / pixelScale;
            sourceRect = new Rect(new Point() { X = startPointX, Y = startPointY }, new Point() { X = endPointX, Y = endPointY });
            return !onLeft;
        }

        private void Swap(ref Int32 first, ref Int32 second)
        {
            Int32 temp = first;
            first = second;
            second = temp;
        }

        /// <summary>
        /// 判断点是否在椭圆范围内 
        /// </summary>
        /// <param name="checkPoint">检查点</param>
        /// <param name="centerPoint">圆心</param>
        /// <param name="radiusX">x轴半长</param>
        /// <param name="radiusY">y轴半长</param>
        /// <returns></returns>
        public Boolean IsInEllipse(Point checkPoint, Point centerPoint, Double radiusX, Double radiusY)
        {
            // Standard ellipse inequality: the point is inside or on the boundary when the sum of
            // the squared normalized offsets is at most 1.
            if ((Math.Pow(checkPoint.X - centerPoint.X, 2) / Math.Pow(radiusX, 2) + Math.Pow(checkPoint.Y - centerPoint.Y, 2) / Math.Pow(radiusY, 2)) <= 1)
            {
                return true;
            }
            return false;
        }

        public Boolean IsInPolygon(Point checkPoint, List<Point> polygonPoints)
        {
            // Crossing-number test: each polygon edge that crosses the horizontal through the
            // point, to the right of the point, toggles inside. An odd count means the point is
            // inside, and an empty list returns false.
            Boolean inside = false;
            Int32 pointCount = polygonPoints.Count;
            Point p1, p2;
            for (Int32 i = 0, j = pointCount - 1; i < pointCount; i++)
            {
                p1 = polygonPoints[i];
                p2 = polygonPoints[j];
                // Each edge is counted only when the point's Y lies in a half-open span, p1.Y up
                // to but excluding p2.Y or the reverse, so a vertex shared by two edges is not
                // counted twice.
                if (checkPoint.Y < p2.Y)
                {
                    if (p1.Y <= checkPoint.Y)
                    {
                        // Because p2.Y is greater than p1.Y here, this cross-product comparison
                        // holds exactly when the point lies left of where the edge crosses its Y.
                        // For a square (0,0)-(4,4) and point (2,2), only the edge at X 4
                        // qualifies, giving one toggle and true.
                        if ((checkPoint.Y - p1.Y) * (p2.X - p1.X) > (checkPoint.X - p1.X) * (p2.Y - p1.Y))
                        {
                            inside = !inside;
                        }
                    }
                }
                else if (checkPoint.Y < p1.Y)
                {
                    // Here p2.Y is less than or equal to p1.Y, so the sign of the Y difference
                    // flips and the comparison is reversed to test the same left-of-crossing
                    // condition.
                    if ((checkPoint.Y - p1.Y) * (p2.X - p1.X) < (checkPoint.X - p1.X) * (p2.Y - p1.Y))
                    {
                        inside = !inside;
                    }
                }
                // j trails i, so the first iteration pairs the last point with the first. With the
                // repeated closing vertex from CalcAreaPoints, that edge has zero length and equal
                // Y values, so it can never toggle.
                j = i;
            }
            return inside;
        }
        #endregion
    }
}
