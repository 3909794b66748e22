/*
 * Builds the two-dimensional eight-node quadrilateral mesh that Smith-type models solve, laid out
 * along the model section. BuildValues first sets the embedment level. It then finds the columns
 * where the section crosses the first object's plan polygon. If the object's centre lies in the
 * far half, it reverses the section, so meshing always starts at the object's centre column. One
 * pass fills columns from that centre to the section end, between zero and the embedment, loading
 * the top cell wherever it lies under an object. A second pass fills the band from the embedment
 * up to the depth past the object's end, trimmed to the terrain heights. Both passes share
 * NodeList through coordinate matching, so neighbouring cells reuse nodes.
 */
using dorvatra.common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace dorvatra.models
{
    /// <summary>
    /// Базовый класс моделей МКЭ Смита
    /// </summary>
    public abstract class FemCalcSmith2D : FemCalcBase
    {
        /// <summary>
        /// Walks the section in StepX columns and tests each column against the first object's
        /// polygon. objStart is the index of the first column whose plan point lies inside. objEnd
        /// is the index of the first later column that falls outside. Both stay -1 when no column
        /// hits the object, and objEnd stays -1 when the object runs to the section end. For
        /// example, hits in columns 3 to 7 give objStart 3 and objEnd 8.
        /// </summary>
        private void GetSmith2DObjBounds(out int objStart, out int objEnd)
        {
            var calculatedLength = Visualization.VisData.GetSectionLength(Visualization.VisData.ModelSection, false);
            var calculatedX = Visualization.VisData.StepX / 2d;
            objStart = -1;
            objEnd = -1;
            int count = 0;
            // Column centres are StepX/2 + count*StepX, the same grid BuildValues uses, so the
            // returned indices map directly onto its X positions.
            while (calculatedX < calculatedLength)
            {
                double globalX, globalY, globalZ;
                var section_point = Visualization.VisData.GetPointOnSection(calculatedX, Visualization.VisData.ModelSection, false);
                // The point is converted at half a vertical step below the embedment value. When
                // Embedment is a whole multiple of StepZ, that is the centre height of the top
                // mesh cell.
                Visualization.VisData.DecodeCoordinates(section_point.X,
                                                section_point.Y,
                                                Visualization.VisData.Embedment - Visualization.VisData.StepZ / 2,
                                                out globalX, out globalY, out globalZ);
                // Only the first entry of VisData.ObjectList is tested, so further objects do not
                // affect the bounds.
                var curObj = Visualization.VisData.ObjectList.FirstOrDefault();
                if (curObj != null)
                {
                    if (curObj.PlanPolygon.PointInPolygon(globalX, globalY))
                    {
                        // Only the first entry into the polygon is recorded; a later re-entry does
                        // not move objStart.
                        if (objStart < 0)
                        {
                            objStart = count;
                        }
                    }
                    else if (objStart >= 0 && objEnd < 0)
                    {
                        // objEnd is set once, at the first outside column after an entry, so a
                        // later separate stretch inside the polygon is ignored.
                        objEnd = count;
                    }
                }
                count++;
                calculatedX += Visualization.VisData.StepX;
            }
            
        }

        /// <summary>
        /// Clears ElementList, NodeList and LoadList first, so each call replaces the previous
        /// mesh. Node and element numbers start at 1 and rise in creation order.
        /// </summary>
        public override void BuildValues()
        {
            // Embedment defaults to the full depth. When an object is present it becomes the
            // object's embedment measured from NullPointZ.
            Visualization.VisData.Embedment = Visualization.VisData.Depth;
            var mainObject = Visualization.ObjectList.FirstOrDefault();
            if (mainObject != null)
            {
                Visualization.VisData.Embedment = mainObject.embedment - Visualization.VisData.NullPointZ;
            }
            var calculatedX = Visualization.VisData.StepX / 2d;
            // Tolerance for node matching and for the boundary tests. Nodes closer than 0.01 in
            // both X and Z are treated as one node.
            var eps = 0.01;
            int nodeCount = 1, elementCount = 1;
            Visualization.ElementList.Clear();
            Visualization.NodeList.Clear();
            Visualization.LoadList.Clear();
            // curLoad keeps its last value across cells and columns. It reaches nodes and elements
            // only through curInsertedLoad, which is set only for a top cell that lies under an
            // object.
            var curLoad = -1d;
            Visualization.VisData.ModelSection.GetSectionPolygon(0.1, 0.1); //Рассчитываем все высотные точки
            
            var calculatedLength = Visualization.VisData.GetSectionLength(Visualization.VisData.ModelSection, false);

            int objStart = -1, objEnd = -1;
            // The bounds are column indices along the section's current direction.
            GetSmith2DObjBounds(out objStart, out objEnd);
            //Присваиваем центр объекта
            calculatedX = Visualization.VisData.StepX / 2d + (objStart + (objEnd - objStart) / 2) * Visualization.VisData.StepX;

            // The centre column is objStart + (objEnd - objStart)/2 using integer division. For
            // example, objStart 3 and objEnd 8 give column 5, so X = 5.5*StepX. If that X lies
            // beyond half the section, the section is reversed and the heights and bounds are
            // recomputed, putting the centre in the near half.
            if (calculatedX > calculatedLength / 2)
            {
                Visualization.VisData.ModelSection.Reverse();
                Visualization.VisData.ModelSection.GetSectionPolygon(0.1, 0.1); //Рассчитываем все высотные точки
                GetSmith2DObjBounds(out objStart, out objEnd);
                //Присваиваем центр объекта
                calculatedX = Visualization.VisData.StepX / 2d + (objStart + (objEnd - objStart) / 2) * Visualization.VisData.StepX;
            }

            // The top cell centre is the embedment rounded to whole vertical steps, less half a
            // step. For example, Embedment 5.2 and StepZ 1 give 4.5.
            var calculatedZ = Math.Round(Visualization.VisData.Embedment / Visualization.StepZ, 0) * Visualization.StepZ - Visualization.VisData.StepZ / 2d;

            // LeftBound is the left edge of the centre column. It is the left X boundary for
            // fixing nodes, and PerformFeaCalc adds it back to solver X values.
            Visualization.VisData.LeftBound = calculatedX - Visualization.VisData.StepX / 2;

            //Заполняем сетку на основе шага, интерполируя точки
            //Заполняем внутри объекта
            while (calculatedX < calculatedLength)
            {
                // Each column runs top-down from the top cell centre to the last centre not below
                // zero. For example, 4.5, 3.5, …, 0.5 gives five cells.
                calculatedZ = Math.Round(Visualization.VisData.Embedment / Visualization.StepZ, 0) * Visualization.StepZ - Visualization.VisData.StepZ / 2d;
                // This flag is true only for the topmost cell of each column. It gates load
                // assignment, is passed to the node and element constructors, and is cleared after
                // the first element.
                var hasPassedElementCreation = true;
                while (calculatedZ >= 0)
                {
                    var section_point = Visualization.VisData.GetPointOnSection(calculatedX, Visualization.VisData.ModelSection, false);
                    double globalX = section_point.X;
                    double globalY = section_point.Y;
                    var isBuildingLoad = false;
                    if (hasPassedElementCreation)
                    {
                        double plan_x, plan_y, plan_z;
                        // The section point and cell height are converted to plan coordinates for
                        // the polygon test.
                        Visualization.VisData.DecodeCoordinates(globalX,
                                                globalY,
                                                calculatedZ,
                                                out plan_x, out plan_y, out plan_z);
                        // Every object containing the point adds its own LoadInfo, so overlapping
                        // objects produce several loads. curLoad ends with the last matching
                        // object's avgload plus Currq.
                        foreach (var curObj in Visualization.VisData.ObjectList)
                        {
                            if (curObj.PlanPolygon.PointInPolygon(plan_x, plan_y))
                            {
                                //Рассчитываем загрузку
                                curLoad = curObj.avgload + Visualization.Currq;
                                Visualization.LoadList.Add(new LoadInfo(calculatedX, calculatedX, curLoad));
                                isBuildingLoad = true;
                            }
                        }
                    }

                    // Cell parameters hold one interpolated value per approximation, named "inp"
                    // plus its mnemonic, then inpLoad, numbered from 1 in that order.
                    List<ValueInfo> inpparam2Fea = new List<ValueInfo>();
                    var num2Fea = 1;

                    // Рассчитываем параметры точки и инсертим их в значения элемента и загрузки в неё
                    double curInsertedLoad = 0;
                    if (hasPassedElementCreation)
                    {
                        if (isBuildingLoad)
                        {
                            curInsertedLoad = curLoad;
                        }
                    }

                    foreach (var appr in Visualization.VisData.ApproxyList)
                    {
                        // Values are interpolated at the section point and the cell centre height,
                        // with ShepardN and 0.001 passed through to GetVal.
                        inpparam2Fea.Add(new ValueInfo("inp" + appr.CharMnemo, appr.approxy.GetVal(globalX,
                                                                                                    globalY,
                                                                                                    calculatedZ,
                                                                                                    Visualization.ShepardN,
                                                                                                    0.001), num2Fea++));
                    }
                    
                    inpparam2Fea.Add(new ValueInfo("inpLoad", curInsertedLoad, num2Fea++));

                    List<int> nodenums = new List<int>();
                    // Nodes are built only for eight-node quadrilaterals. For any other element
                    // type the element is still added, with an empty node list.
                    if (Visualization.ElementType == ElementType.Quadrilateral8Nodes)
                    {
                        // Nodes run up the left edge (0 to 2), across the top (3 to 4), down the
                        // right edge (5 to 6), then to the bottom midpoint (7). Point.Y carries
                        // the Z coordinate.
                        var curs = new Point[8];
                        curs[0] = new Point(calculatedX - Visualization.StepX / 2, calculatedZ - Visualization.StepZ / 2);
                        curs[1] = new Point(calculatedX - Visualization.StepX / 2, calculatedZ);
                        curs[2] = new Point(calculatedX - Visualization.StepX / 2, calculatedZ + Visualization.StepZ / 2);
                        curs[3] = new Point(calculatedX, calculatedZ + Visualization.StepZ / 2);
                        curs[4] = new Point(calculatedX + Visualization.StepX / 2, calculatedZ + Visualization.StepZ / 2);
                        curs[5] = new Point(calculatedX + Visualization.StepX / 2, calculatedZ);
                        curs[6] = new Point(calculatedX + Visualization.StepX / 2, calculatedZ - Visualization.StepZ / 2);
                        curs[7] = new Point(calculatedX, calculatedZ - Visualization.StepZ / 2);
                        var point_count = 1;
                        foreach (var point in curs)
                        {
                            // A linear search finds an existing node within eps in X and Z, so
                            // adjacent cells share edge and corner nodes. A shared node keeps the
                            // values, load and flags of the cell that created it.
                            var node = Visualization.NodeList.FirstOrDefault(xx => Math.Abs(xx.X - point.X) < eps && Math.Abs(xx.Z - point.Y) < eps);
                            if (node == null)
                            {
                                // point_count is 1-based. Left-edge nodes 1 to 3 are fixed in X
                                // when the cell's left edge sits at LeftBound. Right-edge nodes 5
                                // to 7 are fixed when the next column centre, calculatedX + StepX,
                                // would pass the section end.
                                var fixedX = ((point_count == 1 || point_count == 2 || point_count == 3) && ((calculatedX - Visualization.StepX / 2 - eps) < Visualization.VisData.LeftBound)) ||
                                (((point_count == 5 || point_count == 6 || point_count == 7) && ((calculatedX + Visualization.StepX + eps) > calculatedLength)));
                                var fixedY = false;
                                // Bottom nodes 1, 7 and 8 are fixed in Z only when the cell's
                                // bottom edge is at zero, which is the lowest row.
                                var fixedZ = (point_count == 1 || point_count == 7 || point_count == 8) && (calculatedZ - Visualization.StepZ / 2 - eps < 0);
                                node = new NodeInfo(nodeCount++, point.X, 0, point.Y, fixedX, fixedY, fixedZ, curInsertedLoad, null, null, hasPassedElementCreation, 1, null, true);
                                foreach (var valueinfo in inpparam2Fea)
                                {
                                    node.AddValue(valueinfo.Mnemo, valueinfo.Value);
                                }
                                Visualization.NodeList.Add(node);
                            }
                            point_count++;
                            nodenums.Add(node.num);
                        }
                    }
                    // The element receives the same parameter list as the nodes it created, and is
                    // flagged as a top cell while hasPassedElementCreation is still true.
                    var element = new ElementInfo(elementCount++, calculatedX, 0, calculatedZ, nodenums, inpparam2Fea, null, hasPassedElementCreation, 0, true);
                    Visualization.ElementList.Add(element);
                    hasPassedElementCreation = false;
                    calculatedZ -= Visualization.VisData.StepZ;
                }
                calculatedX += Visualization.VisData.StepX;
            }

            // The second pass starts at column objEnd, the first column after the object. Its X
            // grid matches the first pass, so nodes on the embedment line are reused wherever
            // coordinates coincide.
            calculatedX = Visualization.VisData.StepX / 2d + objEnd * Visualization.VisData.StepX;

            //Заполняем снизу
            while (calculatedX < calculatedLength)
            {
                // Cells start at the depth rounded to whole steps, less half a step, and continue
                // down while the centre is not below Embedment.
                calculatedZ = Math.Round(Visualization.VisData.Depth / Visualization.StepZ, 0) * Visualization.StepZ - Visualization.VisData.StepZ / 2d;
                while (calculatedZ >= Visualization.VisData.Embedment)
                {
                    var section_point_previous = Visualization.VisData.GetPointOnSection(calculatedX - Visualization.StepX / 2, Visualization.VisData.ModelSection, false);
                    double global_x_previous = section_point_previous.X;
                    double global_y_previous = section_point_previous.Y;
                    // Terrain heights are read at the column's left edge, centre and right edge,
                    // and are used to trim the cell to the surface.
                    var refcz_previous = Visualization.VisData.GetHeight(global_x_previous, global_y_previous);
                    var section_point = Visualization.VisData.GetPointOnSection(calculatedX, Visualization.VisData.ModelSection, false);
                    double global_x = section_point.X;
                    double global_y = section_point.Y;
                    var refcz = Visualization.VisData.GetHeight(global_x, global_y);
                    var section_point_next = Visualization.VisData.GetPointOnSection(calculatedX + Visualization.StepX / 2, Visualization.VisData.ModelSection, false);
                    double global_x_next = section_point_next.X;
                    double global_y_next = section_point_next.Y;
                    var refcz_next = Visualization.VisData.GetHeight(global_x_next, global_y_next);


                    // A cell is kept only when its bottom edge, plus 0.001, is at or below the
                    // terrain at the column centre. Cells lying wholly above the surface are
                    // skipped.
                    if (calculatedZ - Visualization.StepZ / 2 + 0.001 <= refcz)
                    {
                        List<ValueInfo> inpparam2Fea = new List<ValueInfo>();
                        // Top nodes start at the cell's top edge and drop to the local terrain
                        // height where that is lower. For example, centre 6.5, StepZ 1 and
                        // refcz_previous 6.4 give maxz1 = 6.4.
                        var maxz1 = calculatedZ + Visualization.StepZ / 2;
                        var maxz2 = calculatedZ + Visualization.StepZ / 2;
                        var maxz3 = calculatedZ + Visualization.StepZ / 2;
                        var bazaz1 = calculatedZ;
                        var bazaz2 = calculatedZ;

                        //Рассчитываем значения высот соседей
                        if (refcz_previous < maxz1)
                        {
                            maxz1 = refcz_previous;
                        }
                        if (refcz < maxz2)
                        {
                            maxz2 = refcz;
                        }
                        if (refcz_next < maxz3)
                        {
                            maxz3 = refcz_next;
                        }

                        //Рассчитываем значения базовой линии для соседей (линий стыка слоёв)
                        if (refcz_previous < bazaz1)
                        {
                            // The midside node moves to halfway between the cell bottom and the
                            // neighbour's terrain height. For example, bottom 6 and refcz_previous
                            // 6.4 give 6.2 instead of 6.5.
                            bazaz1 = refcz_previous - (refcz_previous - calculatedZ + Visualization.StepZ / 2) / 2;
                        }
                        if (refcz_next < bazaz2)
                        {
                            bazaz2 = refcz_next - (refcz_next - calculatedZ + Visualization.StepZ / 2) / 2;
                        }

                        // Рассчитываем параметры точки и инсертим их в значения элемента и загрузки в неё
                        var num2Fea = 1;
                        foreach (var appr in Visualization.VisData.ApproxyList)
                        {
                            // Parameters here are sampled at the column's right-edge point, not
                            // its centre, and this list has no inpLoad entry.
                            inpparam2Fea.Add(new ValueInfo("inp" + appr.CharMnemo, appr.approxy.GetVal(global_x_next,
                                                                                                    global_y_next,
                                                                                                    calculatedZ,
                                                                                                    Visualization.ShepardN,
                                                                                                    0.001), num2Fea++));
                        }

                        List<int> nodenums = new List<int>();
                        if (Visualization.ElementType == ElementType.Quadrilateral8Nodes)
                        {
                            var curs = new Point[8];
                            curs[0] = new Point(calculatedX - Visualization.StepX / 2, calculatedZ - Visualization.StepZ / 2);
                            curs[1] = new Point(calculatedX - Visualization.StepX / 2, bazaz1);
                            curs[2] = new Point(calculatedX - Visualization.StepX / 2, maxz1);
                            curs[3] = new Point(calculatedX, maxz2);
                            curs[4] = new Point(calculatedX + Visualization.StepX / 2, maxz3);
                            curs[5] = new Point(calculatedX + Visualization.StepX / 2, bazaz2);
                            curs[6] = new Point(calculatedX + Visualization.StepX / 2, calculatedZ - Visualization.StepZ / 2);
                            curs[7] = new Point(calculatedX, calculatedZ - Visualization.StepZ / 2);
                            var point_count = 1;
                            foreach (var point in curs)
                            {
                                var node = Visualization.NodeList.FirstOrDefault(xx => Math.Abs(xx.X - point.X) < eps && Math.Abs(xx.Z - point.Y) < eps);
                                if (node == null)
                                {
                                    // In this pass X fixing tests the column centre against zero
                                    // and the section end rather than LeftBound. Z fixing tests
                                    // the cell centre against zero.
                                    var fixedX = ((point_count == 1 || point_count == 2 || point_count == 3) && ((calculatedX - eps) < 0)) ||
                                    (((point_count == 5 || point_count == 6 || point_count == 7) && ((calculatedX + eps) > calculatedLength)));
                                    var fixedY = false;
                                    var fixedZ = (point_count == 1 || point_count == 7 || point_count == 8) && (calculatedZ - eps < 0);
                                    // These nodes get zero load and receive the parameter list
                                    // through the constructor. The top-cell flag and the final
                                    // flag are both false, unlike the first pass.
                                    node = new NodeInfo(nodeCount++, point.X, 0, point.Y, fixedX, fixedY, fixedZ, 0, inpparam2Fea, null, false, 1, null, false);
                                    Visualization.NodeList.Add(node);
                                }
                                point_count++;
                                nodenums.Add(node.num);
                            }
                        }
                        var element = new ElementInfo(elementCount++, calculatedX, 0, calculatedZ, nodenums, inpparam2Fea, null, false, 0, false);
                        Visualization.ElementList.Add(element);
                    }
                    calculatedZ -= Visualization.StepZ;
                }
                calculatedX += Visualization.StepX;
            }
        }

        public FemCalcSmith2D(GeoVisualization pVisualization)
            : base(pVisualization)
        {
        }
    }
}
