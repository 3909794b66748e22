/*
 * Keeps the plan polyline of a section through a model and turns it into a closed polygon over the
 * visualization area; the file also holds several small record types used around it. Points enter
 * through AddPoint, which skips any point within 0.25 of the last one. The settings-based
 * constructor feeds stored points through AddPoint and collects their linked test places into
 * TPList. GetSectionPolygon converts each point with the visualization's ConvertCoordinates.
 * Depending on the model's build type, it then either closes the line along a margin-widened
 * rectangle (GetRectSectionPolygon) or splices it into the model's boundary ring, and finally
 * orients the result counterclockwise.
 */
using System.Collections.Generic;
using System.Linq;
using dorvatra.common;
using dorvatra.graphmodels;
using System.Windows;
using System.Collections.ObjectModel;

namespace dorvatra.models
{
    /// <summary>
    /// Класс, описывающий вертикальный разрез
    /// </summary>
    public class ModelSection
    {
        /// <summary>
        /// Визуализация для которой строится разрез
        /// </summary>
        public GeoVisData VisData
        {
            get
            {
                return _VisData;
            }
        }

        /// <summary>
        /// Начальная точка
        /// </summary>
        public Point StartPoint { get;  private set; }
        /// <summary>
        /// Конечная точка
        /// </summary>
        public Point EndPoint { get; private set; }
        
        /// <summary>
        /// Точки испытаний на разрезе
        /// </summary>
        public ObservableCollection<SecTpInfo> TPList
        {
            get
            {
                return _TPList;
            }
        }

        /// <summary>
        /// Точки разреза в метровой системе
        /// </summary>
        public ObservableCollection<Point> SectionPoints
        {
            get
            {
                return _SectionPoints;
            }
        }


        /// <summary>
        /// Назначение секции под размер (используется с верхним уровнем рисования)
        /// </summary>
        public GeoSectionPurpose Purpose {get; private set; }

        /// <summary>
        /// Минимальное расстояние между соседними точками разреза
        /// </summary>
        double tolerance = 0.25;

        /// <summary>
        /// Both lists are created once and afterwards only cleared or refilled, never replaced, so
        /// anything bound to their change notifications stays attached.
        /// </summary>
        private ObservableCollection<Point> _SectionPoints = new ObservableCollection<Point>();
        private ObservableCollection<SecTpInfo> _TPList = new ObservableCollection<SecTpInfo>();
        
        private GeoVisData _VisData;
        /// <summary>
        /// Stays null when built from a visualization without settings; GetSectionPolygon then
        /// falls back to the Standard build type.
        /// </summary>
        private GeoModel _Model;

        private SectionType _SecType;
        private double _SecHeight;

        /// <summary>
        /// Создание объекта и запись объекта как текущего разреза для объекта визуализации
        /// </summary>
        /// <param name="pVisData">Объект визуализации, для которого строится разрез</param>
        public ModelSection(GeoVisData pVisData, SectionType psecType = SectionType.Vertical, double psecHeight = 0)
        {
            // A section built this way starts with no points or test places; they are added
            // through AddPoint and TPList.
            _VisData = pVisData;
            _SecType = psecType;
            _SecHeight = psecHeight;
            if (pVisData.Visualization.Settings != null)
            {
                _Model = pVisData.Visualization.Settings.Model;
            }
        }

        /// <summary>
        /// Добавить точку разреза с фильтрацией - отсечкой точек, находящихся очень близко к последней точке
        /// </summary>
        /// <param name="ptp"></param>
        public void AddPoint(Point ptp)
        {
            //если список точек пуст или последняя точка находится достаточно далеко
            if (_SectionPoints.Count == 0 || GeoUtils.PointToPointDist(_SectionPoints.Last(), ptp) > tolerance)
                _SectionPoints.Add(ptp);
        }

        public SectionType SecType { get { return _SecType; } set { _SecType = value; } }
        public double SecHeight { get { return _SecHeight; } set { _SecHeight = value; } }
        /// <summary>
        /// Удалить точку разреза
        /// </summary>
        /// <param name="ptp"></param>
        public void DelPoint(Point ptp)
        {
            // Removes only the first point equal to ptp; TPList is not touched, and neighbours
            // left closer than the tolerance are not merged.
            _SectionPoints.Remove(ptp);
        }
        
        /// <summary>
        /// Очистить массив точек
        /// </summary>
        public void ClearPoints()
        {
            // Clears test places as well as points, so a cleared section holds nothing at all.
            _SectionPoints.Clear();
            _TPList.Clear();
        }

        /// <summary>
        /// Получение полигона разреза с описанным RECT для размещения на фигуре со стандартной сеткой
        /// </summary>
        /// <param name="pXMargin">Отступ по Х</param>
        /// <param name="pYMargin">Отступ по Y</param>
        /// <returns>Полигон с описанным RECT</returns>
        public GeoPolygon GetRectSectionPolygon(double pXMargin, double pYMargin,List<Point> pPoints)
        {
            // Works on a copy, so the stored points are not changed. Indexing below uses
            // _SectionPoints.Count, so pPoints must have the same count; with fewer than two points
            // the widened rectangle is returned.
            List<Point> SectionPoints=new List<Point>();
            SectionPoints.AddRange(pPoints);
            GeoPolygon res = null;

            // fig is the visualization rectangle widened by the margins, with corners in the order
            // (−mx,−my), (−mx,L+my), (W+mx,L+my), (W+mx,−my). The corner walk below visits them
            // cyclically in this order.
            List<Point> fig = new List<Point>();
            fig.Add(new Point(0 - pXMargin, 0 - pYMargin));
            fig.Add(new Point(0 - pXMargin, _VisData.Length + pYMargin));
            fig.Add(new Point(_VisData.Width + pXMargin, _VisData.Length + pYMargin));
            fig.Add(new Point(_VisData.Width + pXMargin, 0 - pYMargin));

            //проверка начала и конца разреза
            if (SectionPoints.Count > 1)
            {
                // The first and last points are replaced by GetCrossPoint results for the first
                // and last segments against the widened rectangle's bounds. The walk below
                // compares the moved ends' X and Y with corner coordinates, and StartPoint and
                // EndPoint record the moved ends.
                SectionPoints[0] = GeoUtils.GetCrossPoint(SectionPoints[0], SectionPoints[1], 0 - pXMargin, _VisData.Width + pXMargin, 0 - pYMargin, _VisData.Length + pYMargin);
                StartPoint = new Point(SectionPoints[0].X, SectionPoints[0].Y);
                SectionPoints[_SectionPoints.Count - 1] = GeoUtils.GetCrossPoint(SectionPoints[_SectionPoints.Count - 1], SectionPoints[_SectionPoints.Count - 2], 0 - pXMargin, _VisData.Width + pXMargin, 0 - pYMargin, _VisData.Length + pYMargin);
                EndPoint = new Point(SectionPoints[_SectionPoints.Count - 1].X, SectionPoints[_SectionPoints.Count - 1].Y);

                //Список обратных углов
                List<Point> reverses = new List<Point>();

                //проход по углам фигуры с отступами
                int figcount = 0;
                // Once a corner shares an X or Y with the end point, firstcrossing is set, and the
                // following corners are collected into reverses. The walk stops after collecting
                // the first corner that shares an X or Y with the start point. Appended after the
                // section, these corners close the polygon along the rectangle.
                bool firstcrossing = false;
                bool done = false;
                // Example: a horizontal section runs from start (−m,5) on the left side to end
                // (W+m,5) on the right side. Corners 0 and 1 match nothing. Corner 2 (W+m,L+m)
                // shares X with the end and sets firstcrossing. Corner 3 (W+m,−m) also shares X,
                // but not with the start, so it is collected. Corner 0 (−m,−m) shares X with the
                // start and is collected, ending the walk with reverses = [corner 3, corner 0].
                while (!done)
                {
                    //если конец разреза лежит на стороне фигуры, проходящей через угол, и первое пересечение еще не найдено, отмечаем его
                    if ((SectionPoints[_SectionPoints.Count - 1].X == fig[figcount].X || SectionPoints[_SectionPoints.Count - 1].Y == fig[figcount].Y) && !firstcrossing)
                    {
                        firstcrossing = true;
                    }
                    else
                    {
                        //если первое пересечение найдено
                        if (firstcrossing)
                        {
                            //если конец секции не лежит на сторонах угла фигуры и добавленные обратные углы пустые, 
                            //то возвращаемся к поиску первого пересечения
                            if (SectionPoints[_SectionPoints.Count - 1].X != fig[figcount].X && SectionPoints[_SectionPoints.Count - 1].Y != fig[figcount].Y && reverses.Count == 0)
                            {
                                // The previous corner matched the end, but this one does not, and
                                // nothing is collected yet, so the search restarts. Collection
                                // therefore begins only at a corner that, together with the one
                                // before it, bounds the end's side.
                                firstcrossing = false;
                            }
                            else
                            {
                                // если начало секции не лежит на сторонах угла фигуры, добавляем обратный угол
                                if (SectionPoints[0].X != fig[figcount].X && SectionPoints[0].Y != fig[figcount].Y)
                                {
                                    reverses.Add(fig[figcount]);
                                }
                                //иначе добавляем угол и процесс завершен
                                else
                                {
                                    // A corner on the start's side is still added before stopping,
                                    // since the closing edge back to the start runs from it.
                                    reverses.Add(fig[figcount]);
                                    done = true;
                                }
                            }
                        }
                    }
                    //переходим к следующему углу фигуры
                    figcount++;
                    // Wraps to corner 0, because the walk may pass the first corner more than once
                    // before it finishes.
                    if (figcount == 4)
                        figcount = 0;
                }

                //добавляем обратные вычисленные углы с отступами
                foreach (Point p in reverses)
                    SectionPoints.Add(p);
                //строим разрез в виде полигона
                res = new GeoPolygon(SectionPoints.ToArray());
            }
            else
                res = new GeoPolygon(fig.ToArray());
                             
            return res;            
        }

        /// <summary>
        /// Получение полигона разреза для размещения на фигуре с изометрическим видом
        /// </summary>
        /// <param name="pXMargin">Отступ по Х</param>
        /// <param name="pYMargin">Отступ по Y</param>
        /// <returns>Полигон разреза</returns>
        public GeoPolygon GetSectionPolygon(double pXMargin, double pYMargin)
        {
            // The Additional branch reads _Model.Bounds, so that build type needs a model; without
            // one the Standard path is used.
            BuildType bt = BuildType.Standard;
            if (_Model != null)
                bt = _Model.ModelType;

            List<Point> SectionPoints = new List<Point>();
            GeoPolygon res = null;
            // Each stored point is converted with z = 0 and only the resulting X and Y are kept,
            // so both polygon paths work in the visualization's plane. _SectionPoints itself is
            // left unchanged.
            for (int i = 0; i < _SectionPoints.Count; i++)
            {
                double x, y, z;
                _VisData.ConvertCoordinates(_SectionPoints[i].X, _SectionPoints[i].Y, 0, out x, out y, out z);
                SectionPoints.Add(new Point(x, y));
            }

            // Only the Standard and Additional build types produce a polygon here.
            switch (bt)
            {
                case BuildType.Standard:
                    res = GetRectSectionPolygon(pXMargin, pYMargin, SectionPoints);
                    break;

                case BuildType.Additional:
                    //Сложный полигон границ модели
                    List<Point> AltPoints = new List<Point>();
                    // Model boundary points are converted the same way as the section points, so
                    // both are in the same plane coordinates.
                    foreach (Point p in _Model.Bounds)
                    {
                        double x, y, z;
                        _VisData.ConvertCoordinates(p.X, p.Y, 0, out x, out y, out z);
                        AltPoints.Add(new Point(x, y));
                    }

                    // The last boundary point is removed before use, so AltPoints.Last() below is
                    // the point that preceded it.
                    AltPoints.RemoveAt(AltPoints.Count - 1);

                    //проверка начала и конца разреза            
                    if (SectionPoints.Count > 1)
                    {
                        // The ends are moved onto the widened rectangle just as in
                        // GetRectSectionPolygon. p2 and p3 keep the inner neighbours of the ends,
                        // so (StartPoint, p2) is the first segment and (p3, EndPoint) the last.
                        SectionPoints[0] = GeoUtils.GetCrossPoint(SectionPoints[0], SectionPoints[1], 0 - pXMargin, _VisData.Width + pXMargin, 0 - pYMargin, _VisData.Length + pYMargin);
                        StartPoint = new Point(SectionPoints[0].X, SectionPoints[0].Y);

                        Point p2 = new Point(SectionPoints[1].X, SectionPoints[1].Y);

                        SectionPoints[_SectionPoints.Count - 1] = GeoUtils.GetCrossPoint(SectionPoints[_SectionPoints.Count - 1], SectionPoints[_SectionPoints.Count - 2], 0 - pXMargin, _VisData.Width + pXMargin, 0 - pYMargin, _VisData.Length + pYMargin);
                        EndPoint = new Point(SectionPoints[_SectionPoints.Count - 1].X, SectionPoints[_SectionPoints.Count - 1].Y);

                        Point p3 = new Point(SectionPoints[_SectionPoints.Count - 2].X, SectionPoints[_SectionPoints.Count - 2].Y);
                        
                        // pol is the section closed along the rectangle, exactly as in the
                        // Standard case. It decides below which boundary points are kept. Calling
                        // GetRectSectionPolygon moves the ends again and reassigns StartPoint and
                        // EndPoint, but it leaves SectionPoints here unchanged because it works on
                        // a copy.
                        GeoPolygon pol = GetRectSectionPolygon(pXMargin, pYMargin, SectionPoints);

                        // p1 starts at the last boundary point, so the first edge tested runs from
                        // it to AltPoints[0], which closes the ring.
                        Point p1 = AltPoints.Last();
                        List<Point> alt = new List<Point>();


                        // td1 and td2 are the lengths of the first and last section segments; the
                        // on-segment tests below use them as limits.
                        double td1 = GeoUtils.PointToPointDist(StartPoint, p2);
                        double td2 = GeoUtils.PointToPointDist(p3, EndPoint);

                        // When no boundary edge crosses a segment, crp1 or crp2 stays (0,0) and
                        // its index stays −1. Because −1 never equals ct below, no section points
                        // are inserted for it.
                        Point crp1 = new Point(0, 0);
                        Point crp2 = new Point(0, 0);

                        int daltcount1 = -1;
                        int daltcount2 = -1;

                        // Each boundary edge (p1, AltPoints[ct]) is intersected with the lines of
                        // the first and last section segments. The crossing is accepted only when
                        // it lies on both pieces. When several edges match, the last one wins, and
                        // the stored index is that of the edge's end vertex.
                        for (int ct = 0; ct < AltPoints.Count; ct++)
                        {
                            Point altp11 = new Point(p1.X, p1.Y);
                            Point altp21 = new Point(AltPoints[ct].X, AltPoints[ct].Y);


                            double td = GeoUtils.PointToPointDist(altp11, altp21);

                            Point p = GeoUtils.GetLinesCrossPoint(StartPoint, p2, altp11, altp21);

                            double td11=GeoUtils.PointToPointDist(p, StartPoint)+GeoUtils.PointToPointDist(p, p2); 
                            double td12= GeoUtils.PointToPointDist(p, altp11)+GeoUtils.PointToPointDist(p, altp21);

                            // A point on a segment has distances to the two ends that sum to the
                            // segment's length, and 0.01 allows for rounding. For the segment
                            // (0,0)–(4,0), length 4, the point (1,0) gives 1 + 3 = 4 and is
                            // accepted, while (5,0) gives 5 + 1 = 6 and is rejected.
                            if (td11 <= td1+0.01 && td12 <= td+0.01 )
                            {                               
                                    crp1 = p;
                                    daltcount1 = ct;                               
                            }
                            
                            p = GeoUtils.GetLinesCrossPoint(EndPoint, p3, altp11, altp21);

                            double td21 = GeoUtils.PointToPointDist(p, EndPoint) + GeoUtils.PointToPointDist(p, p3);           
                            double td22 = GeoUtils.PointToPointDist(p, altp11) + GeoUtils.PointToPointDist(p, altp21);

                            if (td21 <= td2 + 0.01 && td22 <= td + 0.01)
                            {                              
                                    crp2 = p;
                                    daltcount2 = ct;                                
                            }

                            // p1 advances so that the next edge starts where this one ended.
                            p1 = AltPoints[ct];

                        }

                        // The second pass rebuilds the boundary ring. It keeps the boundary
                        // vertices that lie in pol, and at the end vertex of whichever crossing
                        // edge comes first it inserts the section's inner points between the two
                        // crossing points.
                        bool cross1 = false;
                        bool cross2 = false;

                        for (int ct = 0; ct < AltPoints.Count; ct++)
                        {
                            //попали в сложный полигон
                            if (pol.PointInPolygon(AltPoints[ct]))
                            {
                                alt.Add(AltPoints[ct]);
                            }

                            // The start's crossing edge is reached first, so the section goes in
                            // forwards: crp1, the inner points in order, then crp2.
                            if (ct == daltcount1 && !cross1)
                            {
                                cross1 = true;
                                alt.Add(crp1);

                                for (int ct1 = 1; ct1 < SectionPoints.Count - 1; ct1++)
                                {
                                    alt.Add(SectionPoints[ct1]);
                                }

                                alt.Add(crp2);
                            }

                            // Both branches test cross1, so the section is inserted only once.
                            // Here the end's crossing edge came first, so the section goes in
                            // backwards from crp2 to crp1, and cross2 records that order.
                            if (ct == daltcount2 && !cross1)
                            {
                                cross1 = true;
                                alt.Add(crp2);
                                for (int ct1 = SectionPoints.Count - 2; ct1 >= 1; ct1--)
                                {
                                    alt.Add(SectionPoints[ct1]);
                                }
                                alt.Add(crp1);
                                cross2 = true;
                            }
                        }
                        // When the section was inserted backwards, the whole list is reversed,
                        // which puts the section back in start-to-end order.
                        if (!cross2)
                            res = new GeoPolygon(alt.ToArray());
                        else
                        { 
                          List<Point> res1 =new List<Point>();
                          for (int ct=alt.Count-1; ct>=0; ct--)
                              res1.Add(alt[ct]);
                          res = new GeoPolygon(res1.ToArray());
                        }
                    }
                    else
                        res = new GeoPolygon(AltPoints.ToArray());
                    break;
            }

           // Both build types end here, so callers always receive the same winding direction
           // however the points were collected.
           res.OrientPolygonCounterClockwise();
            
           return res;
        }

        /// <summary>
        /// Получить длину разреза
        /// </summary>
        /// <returns></returns>
        public double SectionWidth()
        {
            // Sums segment lengths over the stored, unconverted points, giving 0 for fewer than
            // two points. For example, the points (0,0), (3,4), (3,10) give 5 + 6 = 11.
            double width = 0;
            if (_SectionPoints.Count > 1)
            {
                bool first = true;
                Point prev = _SectionPoints[0];

                // The first iteration only clears the flag, because prev already holds point 0.
                foreach (Point p in _SectionPoints)
                {
                    if (!first)
                    {
                        width += GeoUtils.PointToPointDist(prev, p);
                        prev = p;
                    }

                    first = false;
                }
            }

            return width;
        }

        /// <summary>
        /// Points are re-added through AddPoint, so consecutive points within the tolerance of each
        /// other, such as those left together by DelPoint, are dropped in the copy. TPList items
        /// are shared with the original rather than duplicated, and Purpose is not carried over.
        /// </summary>
        public ModelSection GetCopy()
        {
            ModelSection resultSection = new ModelSection(_VisData, _SecType, _SecHeight);

            foreach (Point p in _SectionPoints)            
                resultSection.AddPoint(p);

            foreach (SecTpInfo tpInfo in _TPList)
                resultSection.TPList.Add(tpInfo);

            return resultSection;
        }

        public void Reverse()
        {
            // The temporary copy is needed because both lists are cleared before being refilled
            // from it in reverse. Points pass through AddPoint on the way, and TPList is reversed
            // along with the line.
            ModelSection tmp = new ModelSection(_VisData, _SecType, _SecHeight);

            foreach (Point p in _SectionPoints)
                tmp.AddPoint(p);

            foreach (SecTpInfo tpInfo in _TPList)
                tmp.TPList.Add(tpInfo);

            _SectionPoints.Clear();
            _TPList.Clear();

            for (int i = tmp._SectionPoints.Count - 1; i >= 0; i--)
                _SectionPoints.Add(tmp._SectionPoints[i]);

            for (int i = tmp._TPList.Count - 1; i >= 0; i--)
                _TPList.Add(tmp._TPList[i]);
        }

        ///<summary>
        ///Создание объекта и запись объекта как текущего разреза для объекта визуализации
        /// </summary>
        public ModelSection(GeoModelSettings pSettings, int pSectIdx = 0)
        {
            // Settings are read only when Sections is non-empty; otherwise the section has no
            // points and Purpose keeps its default. Each stored point passes through AddPoint, so
            // near-duplicates are dropped. A test place is added even if its point was dropped,
            // with BottomZ set to its elevation minus its test depth (z 120, depth 15 gives 105).
            _Model = pSettings.Model;
            _VisData = pSettings.Visualization.VisData;
            _SecType = pSettings.SectionType;
            _SecHeight = pSettings.Settings2D.HorSectDepth;
            if (pSettings.Sections.Count > 0)
            {
                Purpose = pSettings.Sections[pSectIdx].purpose;

                foreach (GeoSectionTPInfo tp in pSettings.Sections[pSectIdx].section)
                {
                    this.AddPoint(tp.planPoint);

                    // Only positive ids are looked up, and a place the project cannot resolve is
                    // skipped.
                    if (tp.tpid > 0)
                    {
                        TestPlace t = App.prj.GetTestPlace(tp.tpid);
                        if (t != null)
                        {
                            TPList.Add(new SecTpInfo()
                            {
                                TPName = t.nm,
                                Point = new Point(t.x, t.y),
                                TopZ = t.z,
                                BottomZ = t.z - t.testdepth,
                                Color = t.color,
                                Id = t.id,
                                basePoint = true
                            });
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pairs a source data type with its approxy; CharMnemo and CharName read through to the source
    /// and return null when none is set.
    /// </summary>
    public class ApproxyInfo
    {
        public IGeoModelSrcData SrcDataType;

        public Approxy approxy;

        public string CharMnemo
        {
            get
            {
                if (SrcDataType != null)
                    return SrcDataType.mnemo;
                return null;
            }
        }

        public string CharName
        {
            get
            {
                if (SrcDataType != null)
                    return SrcDataType.nm;
                return null;
            }
        }
    }

    /// <summary>
    /// Класс - информация о последовательности нумерации осей объемной сетки
    /// </summary>
   public class NumerateInfo
   {
       /// <summary>
       /// Первая ось нумерации
       /// </summary>
       public AxisType FirstAxis { get; private set; }

       /// <summary>
       /// Вторая ось нумерации
       /// </summary>
       public AxisType SecondAxis { get; private set; }

       /// <summary>
       /// Третья ось нумерации
       /// </summary>
       public AxisType ThirdAxis { get; private set; }

       /// <summary>
       /// Each Rev flag belongs to the axis in the same position (first, second, third). Snake
       /// flags exist only for the second and third positions.
       /// </summary>
       public bool FirstAxisRev { get; private set; }
       public bool SecondAxisRev { get; private set; }
       public bool ThirdAxisRev { get; private set; }

       public bool SecondAxisSnake { get; private set; }
       public bool ThirdAxisSnake { get; private set; }

       /// <summary>
       /// Each Is…Rev getter finds the position that holds the given axis and returns that
       /// position's flag, or false if the axis is in no position. With axes (Z, X, Y) and
       /// SecondAxisRev true, IsXRev is true.
       /// </summary>
       public bool IsXRev
       {
           get
           {
               if (FirstAxis == AxisType.X) return FirstAxisRev;
               if (SecondAxis == AxisType.X) return SecondAxisRev;
               if (ThirdAxis == AxisType.X) return ThirdAxisRev;
               return false;
           }
       }

       /// <summary>
       /// The first position has no snake flag, so an axis numbered first always reports false
       /// here.
       /// </summary>
       public bool IsXSnake
       {
           get
           {
               if (SecondAxis == AxisType.X) return SecondAxisSnake;
               if (ThirdAxis == AxisType.X) return ThirdAxisSnake;
               return false;
           }
       }

       public bool IsYRev
       {
           get
           {
               if (FirstAxis == AxisType.Y) return FirstAxisRev;
               if (SecondAxis == AxisType.Y) return SecondAxisRev;
               if (ThirdAxis == AxisType.Y) return ThirdAxisRev;
               return false;
           }
       }

       public bool IsYSnake
       {
           get
           {
               if (SecondAxis == AxisType.Y) return SecondAxisSnake;
               if (ThirdAxis == AxisType.Y) return ThirdAxisSnake;
               return false;
           }
       }

       public bool IsZRev
       {
           get
           {
               if (FirstAxis == AxisType.Z) return FirstAxisRev;
               if (SecondAxis == AxisType.Z) return SecondAxisRev;
               if (ThirdAxis == AxisType.Z) return ThirdAxisRev;
               return false;
           }
       }

       public bool IsZSnake
       {
           get
           {
               if (SecondAxis == AxisType.Z) return SecondAxisSnake;
               if (ThirdAxis == AxisType.Z) return ThirdAxisSnake;
               return false;
           }
       }


       /// <summary>
       /// Nothing checks that the three axes differ; if one axis is given twice, the getters use
       /// the earlier position.
       /// </summary>
       public NumerateInfo( AxisType pA1, AxisType pA2, AxisType pA3, bool pAR1, bool pAR2, bool pAR3, bool pAS2, bool pAS3)
       {
           FirstAxis = pA1; SecondAxis = pA2; ThirdAxis = pA3;
           FirstAxisRev = pAR1; SecondAxisRev = pAR2; ThirdAxisRev = pAR3;
           SecondAxisSnake = pAS2; ThirdAxisSnake = pAS3;
       }
   }

    /// <summary>
    /// Информация о точке сетки разреза
    /// </summary>
    public class PointInfo
    {
        /// <summary>
        /// Color, Active, InMesh, MeshIndex and VertexNum are not set by the constructor and keep
        /// their type defaults until assigned through their setters.
        /// </summary>
        private double _X;
        private double _Y;
        private double _Z;
        private double _Value;
        private System.Windows.Media.Color _Color;
        private bool _Active;
        private bool _InMesh;
        private int _MeshIndex;
        private int _VertexNum;
        private int _I;
        private int _J;
        private int _K;

        public double DataTop { get; set; }
        public double DataBottom { get; set; }

        /// <summary>
        /// Конструктор инициализации точки
        /// </summary>
        /// <param name="px">Х - координата точки в копии физической системы координат</param>
        /// <param name="py">Y - координата точки в копии физической системы координат</param>
        /// <param name="pz">Z - координата точки в метрах</param>
        /// <param name="pval">Значение</param>
        public PointInfo(double px, double py, double pz, double pval, int pI, int pJ, int pK)
        {
            _X = px;
            _Y = py;
            _Z = pz;
            _Value = pval;
            _I = pI;
            _J = pJ;
            _K = pK;
        }

        #region Публичные свойства
        /// <summary>
        /// Координаты точки для графической библиотеки
        /// </summary>
        public System.Windows.Media.Media3D.Point3D point { get { return new System.Windows.Media.Media3D.Point3D(_X, _Y, _Z); } }
        
        /// <summary>
        /// Координата Х точки
        /// </summary>
        public double X
        {
            get
            {
                return _X;
            }
        }

        /// <summary>
        /// Координата Y точки
        /// </summary>
        public double Y
        {
            get
            { 
                return _Y; 
            }
        }

        /// <summary>
        /// Координата Z точки
        /// </summary>
        public double Z
        {
            get
            { 
                return _Z;            
            }
        }

        /// <summary>
        /// Значение c точки
        /// </summary>
        public double Val
        {
            get 
            { 
                return _Value; 
            }
        }

        /// <summary>
        /// Цвет, в котором отображается точка
        /// </summary>
        public System.Windows.Media.Color color
        {
            get
            {
                return _Color;
            }
            set
            {
                _Color = value;
            }
        }

        /// <summary>
        /// Признак, активна ли - нужно ли отображать или нет
        /// </summary>
        public bool Active
        {
            get
            { 
                return _Active; 
            }
            set
            { 
                _Active = value; 
            }
        }

        /// <summary>
        /// Принадлежит ли узел сетке разреза
        /// </summary>
        public bool InMesh
        {
            get 
            { return _InMesh; }
            set
            { 
                _InMesh = value; 
            }
        }

        /// <summary>
        /// Индекс сетке разреза, которой принадлежит узел
        /// </summary>
        public int MeshIndex
        {
            get
            {
                return _MeshIndex;
            }
            set
            {
                _MeshIndex = value;
            }
        }

        /// <summary>
        /// Номер вершины для учета и сортировки - всегда начитается с нуля в дочерней сетке
        /// </summary>
        public int VertexNum
        {
            get
            { 
                return _VertexNum; 
            }
            set
            { 
                _VertexNum = value; 
            }
        }

        /// <summary>
        /// The node's grid indices exactly as passed to the constructor; they cannot be changed
        /// afterwards.
        /// </summary>
        public int I
        {
            get { return _I; }
        }

        public int J
        {
            get { return _J; }
        }

        public int K
        {
            get { return _K; }
        }
        #endregion

    }

    /// <summary>
    /// X, the position along the section, is not set by the settings-based ModelSection constructor
    /// and stays 0 there.
    /// </summary>
    public class SecTpInfo
    {
        /// <summary>
        /// Имя точки испытаний
        /// </summary>
        public string TPName { get; set; }

        /// <summary>
        /// Координаты в плане
        /// </summary>
        public Point Point { get; set; }

        /// <summary>
        /// Идентификатор точки испытаний
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Положение в разрезе
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Отметка кровли
        /// </summary>
        public double TopZ { get; set; }

        /// <summary>
        /// Отметка подошвы
        /// </summary>
        public double BottomZ { get; set; }

        /// <summary>
        /// Kept as a string, copied unchanged from the test place's color.
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// Set to true for every test place attached by ModelSection's settings-based constructor.
        /// </summary>
        public bool basePoint { get; set; }

      
    }


    /// <summary>
    /// Id is a double, but TableGostSoiltypes fills it through Helper.getInt, and StampLithologic
    /// converts it back to an int through its string form.
    /// </summary>
    public class RecGostSoilTypes
    {
        public double Id { get; set; }
        public string Mnemo { get; set; }
        public string Path { get; set; }
        public int Link_Soiltypeclasses { get; set; }
        public string color { get; set; }

        public RecGostSoilTypes(double pId, string pMnemo, string pPath, int pLink_Soiltypeclasses, string pcolor)
        {
            Id = pId;
            Mnemo = pMnemo;
            Path = pPath;
            Link_Soiltypeclasses = pLink_Soiltypeclasses;
            color = pcolor;
        }

    }

    /// <summary>
    /// A row of the Kp table: hD is the key that TableKp interpolates over, and Kp is the value it
    /// returns.
    /// </summary>
    public class RecKp
    {
        public double hD { get; set; }
        public double Kp { get; set; }

        public RecKp(double phD, double pKp)
        {
            hD = phD;
            Kp = pKp;
        }

    }

}
