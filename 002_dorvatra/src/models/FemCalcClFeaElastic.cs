/*
 * Runs a linear elastic plane analysis of the model section through three calls that must come in
 * this order. FillData puts six soil-property approximations into the visualisation and loads them
 * unless in light mode. BuildValues samples the terrain, meshes the section and keeps the column
 * and row counts, line heights, element node indices and per-column building loads in private
 * fields. PerformFeaCalc reads those fields to assemble and factor one skyline stiffness matrix,
 * then reuses it for every load level: each step solves only a new right-hand side, turns the
 * displacements into averaged nodal stresses, settlement and display vectors, and stores a result
 * set. In the slope case the nodal stresses also feed the local stability factors and the circular
 * slip-surface search, which reads them back through StressAt and the kept terrain heights.
 */
using dorvatra.common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace dorvatra.models
{
    /// <summary>
    /// Linear elastic finite-element analysis on the model section (the elastic foundation task
    /// and the slope stability task). The section is meshed over its whole length with 8-node quadrilaterals: columns
    /// of about StepX, each with round(Depth / StepZ) rows whose heights are scaled so that the
    /// top follows the terrain (a conforming, terrain-following mesh). Buildings press on the top
    /// of the columns under them with their average load plus the current extra load (both MPa).
    /// The extra load runs from qMin in Incs steps of qStep, one result set per load. With
    /// GammaNeeded the soil
    /// weight is included in the stresses; the displacements are those of the loads only, except
    /// in the slope task, where the weight is the load. The slope task also gives the local
    /// stability factor Ku at every point and searches circular slip surfaces for the smallest
    /// stress-based stability factor.
    /// </summary>
    public class FemCalcClFeaElastic : FemCalcBase
    {
        /// <summary>
        /// Upper limit on the number of extra-load levels in one run; a larger Incs is cut to 200.
        /// </summary>
        private const int MaxLoadSteps = 200;
        /// <summary>
        /// Upper limit on the number of candidate slip-surface end points; 60 points give 60 × 59 /
        /// 2 = 1770 pairs of ends.
        /// </summary>
        private const int MaxSurfacePoints = 60;
        /// <summary>
        /// Sets a lower bound on the depth step as a share of the search depth, so each pair of
        /// ends gets at most about 20 arcs when no fixed point is used.
        /// </summary>
        private const int MaxSurfaceDepths = 20;
        /// <summary>
        /// Ceiling of the local and surface stability factors that get computed; LocalKu also
        /// returns it where the stress circle has no radius.
        /// </summary>
        private const double MaxKu = 100;

        /// <summary>
        /// Number of mesh columns and rows, both at least 1 once BuildValues has passed its checks.
        /// </summary>
        private int _nx;
        private int _nz;
        /// <summary>
        /// Column width: the section length divided evenly by _nx, so the last column ends exactly
        /// at the section's right end.
        /// </summary>
        private double _dx;
        /// <summary>
        /// Section length; StressAt and the slip search treat 0 to _length as the horizontal extent
        /// of the soil.
        /// </summary>
        private double _length;
        /// <summary>
        /// Terrain height on each vertical mesh line (every half column)
        /// </summary>
        private double[] _heights;
        /// <summary>
        /// Node indices (into NodeList) of every element, in local order
        /// </summary>
        private int[][] _gnum;
        /// <summary>
        /// Average building load (MPa) over each top element, NaN where there is none
        /// </summary>
        private double[] _buildingLoad;

        /// <summary>
        /// The mesh fields stay null until BuildValues runs, so PerformFeaCalc on a fresh instance
        /// returns ResNone.
        /// </summary>
        public FemCalcClFeaElastic(GeoVisualization pVisualization)
            : base(pVisualization)
        {
        }

        /// <summary>
        /// Approximates the soil behaviour type index, unit weight, modulus, Poisson's ratio,
        /// cohesion and friction angle, in this order.
        /// </summary>
        public override void FillData(bool LightMode = false)
        {
            // The list is rebuilt from scratch; the order of the additions below fixes the order
            // of the input values on every node and element.
            Visualization.VisData.ApproxyList.Clear();
            // BuildValues creates elements of exactly this type, eight nodes each.
            Visualization.ElementType = ElementType.Quadrilateral8Nodes;
            Visualization.NumerateInfo = new NumerateInfo(AxisType.X, AxisType.Z, AxisType.Z, true, false, false, false, false);
            // PerformFeaCalc reads the results back under the keys inpCHR_E, inpCHR_P,
            // inpPRM_GAMMA, inpCHR_C and inpCHR_PHI, so the mnemonics of these types decide which
            // values it finds; the Ic value is carried on nodes and elements but the solver here
            // does not read it.
            var srcTypes = new IGeoModelSrcData[]
            {
                App.ParamtypeList.GetParamtype("Ic"),
                App.ParamtypeList.GetParamtype("Gamma"),
                App.ChartypeList.GetChartype("E"),
                App.ChartypeList.GetChartype("v"),
                App.ChartypeList.GetChartype("c"),
                App.ChartypeList.GetChartype("phi")
            };
            foreach (IGeoModelSrcData srcType in srcTypes)
            {
                // Each approximation starts with an empty entry list and takes the visualisation's
                // approximation type and settings; the base method fills the entries.
                Visualization.VisData.ApproxyList.Add(new ApproxyInfo()
                {
                    SrcDataType = srcType,
                    approxy = new Approxy(new List<ApproxyEntry>(), Visualization.VisData.ApprType, Visualization.Settings)
                });
            }
            // Must run after the list is built, because the base method walks ApproxyList; in
            // light mode it only clears the entries, and PerformFeaCalc then replaces the
            // resulting zero values by its defaults.
            base.FillData(LightMode);
        }

        /// <summary>
        /// Builds the terrain-following mesh. Nodes are numbered line by line from the left end of
        /// the section and from the top down, elements column by column from the top down; the
        /// side lines are fixed horizontally, the base in both directions.
        /// </summary>
        public override void BuildValues()
        {
            // Everything this method produces is reset first, so a failed check below leaves an
            // empty mesh rather than the previous one.
            GeoVisData vd = Visualization.VisData;
            Visualization.ElementList.Clear();
            Visualization.NodeList.Clear();
            Visualization.LoadList.Clear();
            // Empty arrays make PerformFeaCalc return ResNone if this method returns early.
            _gnum = new int[0][];
            _buildingLoad = new double[0];
            vd.ModelSection.GetSectionPolygon(0.1, 0.1); // computes all height points
            _length = vd.GetSectionLength(vd.ModelSection, false);
            // The negated comparisons also reject NaN values, which plain "<= 0" tests would let
            // through.
            if (!(_length > 0) || !(vd.StepX > 0) || !(vd.StepZ > 0) || !(vd.Depth > 0))
            {
                return;
            }
            // Example: a 47 m section with StepX 5 gives round(9.4) = 9 columns of 5.22 m;
            // Math.Round rounds halves to even, so 8.5 gives 8, and a section shorter than half a
            // step still gets one column.
            _nx = Math.Max(1, (int)Math.Round(_length / vd.StepX));
            // Example: Depth 20 and StepZ 2 give 10 rows in every column whatever the terrain
            // height there, so tall columns get tall rows.
            _nz = Math.Max(1, (int)Math.Round(vd.Depth / vd.StepZ));
            _dx = _length / _nx;

            // A line with no terrain (or terrain below one row) keeps a single row's height, so no
            // element collapses.
            _heights = new double[2 * _nx + 1];
            // Lines are sampled every half column: even indices are column edges and odd indices
            // column middles, 2 × _nx + 1 lines in all (19 for 9 columns).
            var sectionPoints = new Point[2 * _nx + 1];
            for (int l = 0; l <= 2 * _nx; l++)
            {
                // The point found here serves for the terrain height, and for the middle lines
                // also for the approximations and the building lookup.
                sectionPoints[l] = vd.GetPointOnSection(l * _dx / 2, vd.ModelSection, false);
                double h = vd.GetHeight(sectionPoints[l].X, sectionPoints[l].Y);
                // Example with StepZ 2: a height of NaN or 1.3 becomes 2, while 7.5 stays 7.5.
                _heights[l] = double.IsNaN(h) || h < vd.StepZ ? vd.StepZ : h;
            }
            // A middle line stays between its corner lines, which keeps the elements undistorted.
            for (int l = 1; l < 2 * _nx; l += 2)
            {
                // Example: corner heights 10 and 12 clamp a middle height of 14 to 12 and one of 9
                // to 10, while 11 stays.
                _heights[l] = Math.Max(Math.Min(_heights[l - 1], _heights[l + 1]), Math.Min(Math.Max(_heights[l - 1], _heights[l + 1]), _heights[l]));
            }

            // Nodes, line by line: corner lines hold 2*nz + 1 nodes, middle lines nz + 1.
            var lineStart = new int[2 * _nx + 1];
            // count ends as the total node count; with 10 rows and one column it is 21 + 11 + 21 =
            // 53.
            int count = 0;
            for (int l = 0; l <= 2 * _nx; l++)
            {
                lineStart[l] = count;
                // Corner lines carry corner and mid-side nodes, one per half row; middle lines
                // carry only the mid-side nodes on row boundaries, which is the layout the 8-node
                // element needs.
                count += l % 2 == 0 ? 2 * _nz + 1 : _nz + 1;
            }
            var nodeX = new double[count];
            var nodeZ = new double[count];
            var nodeTop = new bool[count];
            var nodeFixX = new bool[count];
            var nodeFixZ = new bool[count];
            for (int l = 0; l <= 2 * _nx; l++)
            {
                // levels is the number of node intervals down the line; r = 0 is the terrain and r
                // = levels the base.
                int levels = l % 2 == 0 ? 2 * _nz : _nz;
                for (int r = 0; r <= levels; r++)
                {
                    int k = lineStart[l] + r;
                    nodeX[k] = l * _dx / 2;
                    // Nodes divide the line evenly from the terrain at r = 0 down to z = 0 at the
                    // base. Example: height 12, levels 20, r = 5 gives 12 × 15 / 20 = 9.
                    nodeZ[k] = _heights[l] * (levels - r) / levels;
                    nodeTop[k] = r == 0;
                    // Base nodes are fixed in both directions but side-line nodes only
                    // horizontally, so the side lines can still settle.
                    nodeFixX[k] = l == 0 || l == 2 * _nx || r == levels;
                    nodeFixZ[k] = r == levels;
                }
            }

            // Elements are numbered e = i × _nz + j with j = 0 the top row; _gnum and
            // _buildingLoad use the same index.
            int nels = _nx * _nz;
            _gnum = new int[nels][];
            _buildingLoad = new double[nels];
            var nodes = new NodeInfo[count];
            for (int i = 0; i < _nx; i++)
            {
                // Start indices in the node arrays of the left corner line, the middle line and
                // the right corner line of column i.
                int cl = lineStart[2 * i], m = lineStart[2 * i + 1], cr = lineStart[2 * i + 2];
                double xc = (i + 0.5) * _dx;
                // The column's middle point stands for the whole column in the building lookup and
                // in the approximations.
                Point sp = sectionPoints[2 * i + 1];
                double planX, planY, planZ;
                // The plan coordinates returned here are the ones tested against the buildings'
                // plan outlines.
                vd.DecodeCoordinates(sp.X, sp.Y, _heights[2 * i + 1], out planX, out planY, out planZ);
                // One building load per column: every element of the column sees it, but only the
                // top element uses it.
                double objLoad = ObjectLoad(planX, planY);
                for (int j = 0; j < _nz; j++)
                {
                    // Example: with 10 rows, column 2, row 3 is element 23.
                    int e = i * _nz + j;
                    // Local order runs clockwise from the bottom-left corner (x to the right, z
                    // up): left side bottom to top (0, 1, 2), top middle (3), right side top to
                    // bottom (4, 5, 6), bottom middle (7). Row index r counts downward, so
                    // corner-line row 2j is the element's top. Corners are the even positions and
                    // the top edge is positions 2, 3 and 4; the loading, settlement and vector
                    // code rely on both.
                    _gnum[e] = new int[]
                    {
                        cl + 2 * j + 2, cl + 2 * j + 1, cl + 2 * j, m + j,
                        cr + 2 * j, cr + 2 * j + 1, cr + 2 * j + 2, m + j + 1
                    };
                    // Only top elements keep a building load; NaN marks every other element and
                    // every column without a building, and PerformFeaCalc skips NaN when it loads
                    // the mesh.
                    _buildingLoad[e] = j == 0 ? objLoad : double.NaN;
                    // Centre height measured on the column's middle line. Example: height 12, 10
                    // rows and j = 0 give 12 × 9.5 / 10 = 11.4.
                    double zc = _heights[2 * i + 1] * (_nz - j - 0.5) / _nz;
                    // This load uses the Currq set before meshing and is only stored as an input
                    // value; PerformFeaCalc applies _buildingLoad plus each load level instead.
                    double load = j == 0 && !double.IsNaN(objLoad) ? objLoad + Visualization.Currq : 0;

                    var inpValues = new List<ValueInfo>();
                    int valnum = 1;
                    foreach (ApproxyInfo appr in vd.ApproxyList)
                    {
                        // A missing approximation gives 0 here, which PerformFeaCalc later treats
                        // as missing data.
                        double val = appr.approxy != null ? appr.approxy.GetVal(sp.X, sp.Y, zc, Visualization.ShepardN, 0.001) : 0;
                        // Values are keyed "inp" plus the type's mnemonic and numbered from 1 in
                        // ApproxyList order.
                        inpValues.Add(new ValueInfo("inp" + appr.CharMnemo, val, valnum++));
                    }
                    // The load value always comes last, after all approximated properties.
                    inpValues.Add(new ValueInfo("inpLoad", load, valnum++));

                    var nodeNums = new List<int>();
                    for (int k = 0; k < 8; k++)
                    {
                        int n = _gnum[e][k];
                        // A node shared between elements is created by the first element that
                        // reaches it (columns left to right, rows top down), so it keeps that
                        // element's input values.
                        if (nodes[n] == null)
                        {
                            // Only top-edge nodes of a loaded element carry its load.
                            bool loadedNode = j == 0 && (k == 2 || k == 3 || k == 4);
                            nodes[n] = new NodeInfo(n + 1, nodeX[n], 0, nodeZ[n], nodeFixX[n], false, nodeFixZ[n], loadedNode ? load : 0,
                                inpValues, null, nodeTop[n], 1, null, true);
                            nodes[n].AddValue("inpLoad", loadedNode ? load : 0);
                        }
                        else if (j == 0 && (k == 2 || k == 3 || k == 4) && load != 0)
                        {
                            // A top corner first created by the unloaded column to its left gets
                            // the load here from the loaded column that shares it; a zero load
                            // never overwrites.
                            nodes[n].Load = load;
                            nodes[n].AddValue("inpLoad", load);
                        }
                        // Element numbers on nodes are 1-based; PerformFeaCalc subtracts 1 to
                        // index _gnum.
                        nodes[n].ElementNums.Add(e + 1);
                        nodeNums.Add(n + 1);
                    }
                    // Top-row elements are marked as lying on the surface, which the settlement
                    // calculation filters on.
                    Visualization.ElementList.Add(new ElementInfo(e + 1, xc, 0, zc, nodeNums, inpValues, null, j == 0, 0, true));
                }
                if (!double.IsNaN(objLoad))
                {
                    // Load entries are given in distances along the section, one per loaded
                    // column.
                    Visualization.LoadList.Add(new LoadInfo(i * _dx, (i + 1) * _dx, objLoad + Visualization.Currq));
                }
            }
            // Every node index belongs to at least one element, so no entry is null; NodeList
            // position n holds the node numbered n + 1, which PerformFeaCalc relies on when it
            // indexes NodeList through _gnum.
            Visualization.NodeList.AddRange(nodes);
        }

        /// <summary>
        /// Average load (MPa) of the first object whose plan outline holds the plan point, NaN
        /// where no object stands.
        /// </summary>
        protected virtual double ObjectLoad(double pPlanX, double pPlanY)
        {
            // Where outlines overlap, the first building in ObjectList order wins.
            foreach (Building obj in Visualization.VisData.ObjectList)
            {
                if (obj.PlanPolygon != null && obj.PlanPolygon.PointInPolygon(pPlanX, pPlanY))
                {
                    return obj.avgload;
                }
            }
            return double.NaN;
        }

        /// <summary>
        /// Solves the mesh for every extra load (qMin, qMin + qStep, ..., Incs loads) and fills
        /// FeaDataList, one result set per load. Afterwards Currq is one step past the last load.
        /// </summary>
        public override ResultType PerformFeaCalc()
        {
            // Earlier results are dropped before the guard, so a run that stops there leaves the
            // lists empty.
            Visualization.FeaDataList.Clear();
            Visualization.ResultList.Clear();
            Visualization.VectorList.Clear();
            List<NodeInfo> nodes = Visualization.NodeList;
            List<ElementInfo> elements = Visualization.ElementList;
            // The mesh must come from BuildValues on this instance and the element list must be
            // unchanged since, because _gnum indexes it directly.
            if (_gnum == null || _gnum.Length == 0 || _gnum.Length != elements.Count)
            {
                return ResultType.ResNone;
            }
            // Either the FEA type or the calculation type can select the slope task.
            bool slope = Visualization.FeaType == FeaType.ClFeaSlope || Visualization.FeaType == FeaType.StabilitySlope
                || Visualization.CalcType == CalcType.Slope;
            bool withWeight = Convert.ToBoolean(Visualization.GammaNeeded);
            int nels = elements.Count;
            int nn = nodes.Count;

            // Materials (E in kPa); missing data falls back to the defaults of the P63 input.
            var emod = new double[nels];
            var nu = new double[nels];
            var gamma = new double[nels];
            var coh = new double[nels];
            var phi = new double[nels];
            for (int e = 0; e < nels; e++)
            {
                ElementInfo ei = elements[e];
                // Example: an approximated modulus of 25 becomes 25000, while 0 or a negative
                // value becomes 10000; the same fallback replaces a real zero of cohesion or
                // friction angle.
                emod[e] = (ei.GetValue("inpCHR_E") > 0 ? ei.GetValue("inpCHR_E") : 10) * 1000;
                // Poisson's ratio is capped at 0.49, so it stays below 0.5.
                nu[e] = ei.GetValue("inpCHR_P") > 0 ? Math.Min(ei.GetValue("inpCHR_P"), 0.49) : 0.3;
                gamma[e] = ei.GetValue("inpPRM_GAMMA") > 0 ? ei.GetValue("inpPRM_GAMMA") : 18;
                coh[e] = ei.GetValue("inpCHR_C") > 0 ? ei.GetValue("inpCHR_C") : 10;
                phi[e] = ei.GetValue("inpCHR_PHI") > 0 ? ei.GetValue("inpCHR_PHI") : 20;
            }

            // Equation numbers from the nodes' fixities.
            var nf = new int[nn, 2];
            int neq = 0;
            for (int n = 0; n < nn; n++)
            {
                // Free directions get consecutive equation numbers, x before z, and fixed ones -1.
                // Example: the first node of the left line is fixed in x only, so it gets (-1, 0).
                nf[n, 0] = nodes[n].fixX ? -1 : neq++;
                nf[n, 1] = nodes[n].fixZ ? -1 : neq++;
            }
            var g = new int[nels][];
            var ex = new double[nels][];
            var ez = new double[nels][];
            for (int e = 0; e < nels; e++)
            {
                // The 16 entries alternate x and z equation numbers in the element's local node
                // order; ex and ez hold the node coordinates in the same order.
                g[e] = new int[16];
                ex[e] = new double[8];
                ez[e] = new double[8];
                for (int k = 0; k < 8; k++)
                {
                    int n = _gnum[e][k];
                    g[e][2 * k] = nf[n, 0];
                    g[e][2 * k + 1] = nf[n, 1];
                    ex[e][k] = nodes[n].X;
                    ez[e][k] = nodes[n].Z;
                }
            }

            // The profile of the global matrix comes from all steering vectors before any element
            // is assembled; fixed directions (-1) take no part.
            var first = FEM.SkylineFirst(g, neq);
            var kv = FEM.SkylineAlloc(first);
            var dees = new double[nels][,];
            var weight = new double[neq];
            var fun = new double[8];
            var bee = new double[4, 16];
            for (int e = 0; e < nels; e++)
            {
                // Each element's elastic matrix is kept for the stress recovery of every load
                // step.
                dees[e] = FEM.Dee(emod[e], nu[e]);
                var km = new double[16, 16];
                for (int i = 0; i < 4; i++)
                {
                    // ShapeBee fills bee and fun for the Gauss point and returns the Jacobian
                    // determinant, which weights both the stiffness and the weight load.
                    double det = FEM.ShapeBee(ex[e], ez[e], FEM.GaussXi[i], FEM.GaussEta[i], bee, fun);
                    FEM.AddBtDB(km, bee, dees[e], det);
                    for (int k = 0; k < 8; k++)
                    {
                        // Weight goes only to the free vertical equations, as a downward
                        // (negative) force of unit weight times shape function times area.
                        if (g[e][2 * k + 1] >= 0)
                        {
                            weight[g[e][2 * k + 1]] -= fun[k] * gamma[e] * det;
                        }
                    }
                }
                FEM.SkylineAssemble(kv, first, km, g[e]);
            }
            // Factored once: mesh and materials are the same for all load steps, so each step only
            // solves a new right-hand side.
            FEM.SkylineFactor(kv, first);
            var dispWeight = new double[neq];
            if (withWeight || slope)
            {
                // SkylineSolve leaves the displacements in the vector it is given (f is used the
                // same way below), so the weight load is copied into a separate vector first.
                Array.Copy(weight, dispWeight, neq);
                FEM.SkylineSolve(kv, first, dispWeight);
            }

            var levels = new List<double>();
            double q0 = Visualization.qMin, dq = Visualization.qStep;
            // Example: qMin 0, qStep 0.05 and Incs 4 give levels 0, 0.05, 0.10 and 0.15; Incs 0
            // still gives one level, and a qStep of 0 or below gives only qMin.
            int steps = dq > 0 ? Math.Max(1, Math.Min(MaxLoadSteps, Visualization.Incs)) : 1;
            for (int k = 0; k < steps; k++)
            {
                levels.Add(q0 + k * dq);
            }

            var results = new List<ResultInfo>();
            for (int step = 0; step < levels.Count; step++)
            {
                double level = levels[step];
                // Currq follows the level being solved and is set once more after the loop.
                Visualization.Currq = level;

                // Building pressure (kPa) on the top edges, shared 1/6, 2/3, 1/6 by the edge nodes
                // over the edge's horizontal width.
                var f = new double[neq];
                var loadList = new List<LoadInfo>();
                var elementLoad = new double[nels];
                double force = 0, loadedWidth = 0;
                for (int e = 0; e < nels; e++)
                {
                    if (double.IsNaN(_buildingLoad[e]))
                    {
                        continue;
                    }
                    // The step's pressure in MPa is the building's average load plus the level;
                    // multiplying by 1000 gives kPa.
                    elementLoad[e] = _buildingLoad[e] + level;
                    double p = elementLoad[e] * 1000;
                    // Horizontal distance between the top corners, positions 2 and 4, which is the
                    // column width.
                    double width = Math.Abs(ex[e][4] - ex[e][2]);
                    double[] share = { 1.0 / 6, 2.0 / 3, 1.0 / 6 };
                    for (int s = 0; s < 3; s++)
                    {
                        int eq = g[e][2 * (2 + s) + 1];
                        if (eq >= 0)
                        {
                            // Example: 0.15 MPa over a 5 m edge is 750 per metre of section, split
                            // 125, 500 and 125 among the three top nodes, negative because it
                            // points down; fixed equations get nothing.
                            f[eq] -= p * width * share[s];
                        }
                    }
                    // force is the total applied per metre of section and loadedWidth the loaded
                    // length, used for the settlement filter and the mean pressure.
                    force += p * width;
                    loadedWidth += width;
                    loadList.Add(new LoadInfo(ex[e][2], ex[e][4], elementLoad[e]));
                }
                // f now holds the displacements from the building loads alone.
                FEM.SkylineSolve(kv, first, f);
                var dispShown = new double[neq];
                var dispStress = new double[neq];
                for (int i = 0; i < neq; i++)
                {
                    // Shown displacements include the weight only in the slope task, while the
                    // stresses include it whenever GammaNeeded is set, so the two can differ.
                    dispShown[i] = f[i] + (slope ? dispWeight[i] : 0);
                    dispStress[i] = f[i] + (withWeight || slope ? dispWeight[i] : 0);
                }

                // Nodal displacements and stresses (stresses evaluated at the nodes of each
                // element and averaged over the elements sharing a node).
                var u = new double[nn];
                var v = new double[nn];
                for (int n = 0; n < nn; n++)
                {
                    // Fixed directions have zero displacement.
                    u[n] = nf[n, 0] >= 0 ? dispShown[nf[n, 0]] : 0;
                    v[n] = nf[n, 1] >= 0 ? dispShown[nf[n, 1]] : 0;
                }
                var nodeStress = new double[nn, 3];
                var nodeCount = new int[nn];
                var nodeForce = new double[nn, 2];
                var centreStress = new double[nels][];
                var eld = new double[16];
                var eps = new double[4];
                var sig = new double[4];
                for (int e = 0; e < nels; e++)
                {
                    for (int k = 0; k < 16; k++)
                    {
                        eld[k] = g[e][k] >= 0 ? dispStress[g[e][k]] : 0;
                    }
                    // Positions 0 to 7 are the element nodes; k = 8 is the centre (xi = eta = 0),
                    // whose stress becomes the element's result.
                    for (int k = 0; k < 9; k++)
                    {
                        double xi = k < 8 ? FEM.NodeXi[k] : 0, eta = k < 8 ? FEM.NodeEta[k] : 0;
                        FEM.ShapeBee(ex[e], ez[e], xi, eta, bee, fun);
                        FEM.MatVec(bee, eld, eps);
                        FEM.MatVec(dees[e], eps, sig);
                        if (k < 8)
                        {
                            int n = _gnum[e][k];
                            nodeStress[n, 0] += sig[0];
                            nodeStress[n, 1] += sig[1];
                            nodeStress[n, 2] += sig[2];
                            nodeCount[n]++;
                        }
                        else
                        {
                            centreStress[e] = new double[] { sig[0], sig[1], sig[2] };
                        }
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        // Summing Bᵀσ·det over the same Gauss points that built the stiffness
                        // gives the element's internal nodal forces; over all elements these equal
                        // the applied loads at free directions and the support reactions at fixed
                        // ones.
                        double det = FEM.ShapeBee(ex[e], ez[e], FEM.GaussXi[i], FEM.GaussEta[i], bee, fun);
                        FEM.MatVec(bee, eld, eps);
                        FEM.MatVec(dees[e], eps, sig);
                        for (int k = 0; k < 8; k++)
                        {
                            int n = _gnum[e][k];
                            // Rows 0, 1 and 2 of bee give εx, εz and γxz, so x forces use rows 0
                            // and 2 and z forces rows 1 and 2.
                            nodeForce[n, 0] += (bee[0, 2 * k] * sig[0] + bee[2, 2 * k] * sig[2]) * det;
                            nodeForce[n, 1] += (bee[1, 2 * k + 1] * sig[1] + bee[2, 2 * k + 1] * sig[2]) * det;
                        }
                    }
                }
                for (int n = 0; n < nn; n++)
                {
                    // Every node is in at least one element, so the count is never zero; an
                    // interior corner node shared by four elements is divided by 4.
                    for (int c = 0; c < 3 && nodeCount[n] > 0; c++)
                    {
                        nodeStress[n, c] /= nodeCount[n];
                    }
                }

                // Result copies of the nodes and elements for this load.
                var stepNodes = new List<NodeInfo>();
                for (int n = 0; n < nn; n++)
                {
                    NodeInfo src = nodes[n];
                    double nodeLoad = 0;
                    foreach (int en in src.ElementNums)
                    {
                        int e = en - 1;
                        // The node's position in that element: top-edge positions 2 to 4 of a
                        // loaded element give it the element's load; with several, the last one in
                        // ElementNums wins, and a total load of exactly 0 counts as unloaded.
                        int k = Array.IndexOf(_gnum[e], n);
                        if (elementLoad[e] != 0 && k >= 2 && k <= 4)
                        {
                            nodeLoad = elementLoad[e];
                        }
                    }
                    // The copy keeps the input values and adds the displaced position (X + u, 0, Z
                    // + v).
                    var ni = new NodeInfo(src.num, src.X, src.Y, src.Z, src.fixX, src.fixY, src.fixZ, nodeLoad, src.values,
                        new double[] { src.X + u[n], 0, src.Z + v[n] }, src.IsOnSurface, src.NPType, src.ElementNums, src.Active);
                    var values = new Dictionary<string, double>
                    {
                        { "inpLoad", nodeLoad },
                        { "u", u[n] },
                        { "v", v[n] },
                        { "sx", nodeStress[n, 0] },
                        { "sz", nodeStress[n, 1] },
                        { "txz", nodeStress[n, 2] }
                    };
                    if (slope)
                    {
                        // A node's stability factor uses the cohesion and friction angle of its
                        // first element.
                        int e0 = src.ElementNums.Count > 0 ? src.ElementNums[0] - 1 : 0;
                        values.Add("Fs", nodeForce[n, 0] * 1000);
                        values.Add("Fh", nodeForce[n, 1] * 1000);
                        values.Add("Ku", LocalKu(nodeStress[n, 0], nodeStress[n, 1], nodeStress[n, 2], coh[e0], phi[e0]));
                    }
                    foreach (var pair in values)
                    {
                        ni.AddValue(pair.Key, pair.Value);
                    }
                    stepNodes.Add(ni);
                    // Only the last load level writes its position, load and values back into the
                    // visualisation's own nodes.
                    if (step == levels.Count - 1)
                    {
                        src.SetNewPoint(ni.newX, ni.newY, ni.newZ);
                        src.Load = nodeLoad;
                        foreach (var pair in values)
                        {
                            src.AddValue(pair.Key, pair.Value);
                        }
                    }
                }
                var stepElements = new List<ElementInfo>();
                for (int e = 0; e < nels; e++)
                {
                    ElementInfo src = elements[e];
                    var ei = new ElementInfo(src.num, src.x, src.y, src.z, src.nodeNums, src.values, src.NP, src.IsOnSurface, src.NPType, src.Active);
                    var values = new Dictionary<string, double>
                    {
                        { "inpLoad", elementLoad[e] },
                        { "u", _gnum[e].Average(n => u[n]) },
                        { "v", _gnum[e].Average(n => v[n]) },
                        { "sx", centreStress[e][0] },
                        { "sz", centreStress[e][1] },
                        { "txz", centreStress[e][2] }
                    };
                    if (slope)
                    {
                        values.Add("Ku", LocalKu(centreStress[e][0], centreStress[e][1], centreStress[e][2], coh[e], phi[e]));
                    }
                    foreach (var pair in values)
                    {
                        ei.AddValue(pair.Key, pair.Value);
                    }
                    stepElements.Add(ei);
                    if (step == levels.Count - 1)
                    {
                        foreach (var pair in values)
                        {
                            src.AddValue(pair.Key, pair.Value);
                        }
                    }
                }

                // Settlement of the loaded surface (or of the whole surface without loads).
                double settlement = 0;
                for (int e = 0; e < nels; e++)
                {
                    // With any loaded width only loaded surface elements count; otherwise every
                    // surface element does.
                    if (!elements[e].IsOnSurface || (loadedWidth > 0 && elementLoad[e] == 0))
                    {
                        continue;
                    }
                    for (int k = 2; k <= 4; k++)
                    {
                        // Settlement is the largest downward movement of a top-edge node. Example:
                        // top-edge v values of -0.012 and -0.015 give 0.015.
                        settlement = Math.Max(settlement, -v[_gnum[e][k]]);
                    }
                }
                // The row holds step number, settlement, total force and mean pressure, e.g. 750
                // over 5 m gives 150. results keeps growing and FeaData copies it, so result set k
                // holds rows 1 to k.
                results.Add(new ResultInfo(step + 1, settlement, force, loadedWidth > 0 ? force / loadedWidth : 0, 1));

                var vectors = GetVectors(nodes, u, v);
                List<KuInfo> kuList = null;
                FractureSurfaceInfo fracSurf = null;
                if (slope)
                {
                    // Slip surfaces are searched in every slope step, on that step's averaged
                    // nodal stresses.
                    SearchSlipSurface(nodeStress, coh, phi, out kuList, out fracSurf);
                }
                // No averaged soil types are produced here, so NPList stays null.
                Visualization.FeaDataList.Add(new FeaData(level, stepElements, stepNodes, loadList, results, kuList, fracSurf, vectors, null));
                if (step == levels.Count - 1)
                {
                    // The last level also replaces the load list from BuildValues with its own
                    // per-element entries.
                    Visualization.LoadList.Clear();
                    Visualization.LoadList.AddRange(loadList);
                    Visualization.ResultList.AddRange(results);
                    Visualization.VectorList.AddRange(vectors);
                }
            }
            // Currq ends one step past the last load (the report stores Currq - qStep).
            Visualization.Currq = levels[levels.Count - 1] + (dq > 0 ? dq : 0);
            return ResultType.Res2D;
        }

        /// <summary>
        /// Local stability factor: shear strength on the stress circle over its radius (stresses
        /// tension-positive, kPa; phi in degrees), limited to 0…100.
        /// </summary>
        private static double LocalKu(double sx, double sz, double txz, double c, double phi)
        {
            // strength is the distance from the circle centre to the Mohr–Coulomb line; with
            // compression negative, a compressive mean stress raises it, and Ku = 1 means the
            // circle touches the line.
            double phir = phi * Math.PI / 180;
            double centre = (sx + sz) / 2;
            double radius = Math.Sqrt((sx - sz) * (sx - sz) / 4 + txz * txz);
            double strength = c * Math.Cos(phir) - centre * Math.Sin(phir);
            // At or beyond the tension apex of the line there is no reserve, so the factor is 0.
            if (strength <= 0)
            {
                return 0;
            }
            if (radius < 1e-9)
            {
                return MaxKu;
            }
            // Example: σx = -100, σz = -200, τ = 0, c = 10, φ = 30°: centre -150, radius 50,
            // strength 8.66 + 75 = 83.66, Ku ≈ 1.67.
            return Math.Min(MaxKu, strength / radius);
        }

        /// <summary>
        /// Displacement vectors of the corner nodes as (start, end) pairs, scaled so that the
        /// largest is half the smaller mesh step.
        /// </summary>
        private List<Vector> GetVectors(List<NodeInfo> nodes, double[] u, double[] v)
        {
            var vectors = new List<Vector>();
            double maxDisp = 0;
            for (int n = 0; n < nodes.Count; n++)
            {
                maxDisp = Math.Max(maxDisp, Math.Sqrt(u[n] * u[n] + v[n] * v[n]));
            }
            // With no movement at all there is nothing to draw.
            if (maxDisp <= 0)
            {
                return vectors;
            }
            // Example: _dx 5 and StepZ 2 make the largest vector 0.5 × 2 = 1 long; with a largest
            // displacement of 0.02 the scale is 50.
            double scale = 0.5 * Math.Min(_dx, Visualization.VisData.StepZ) / maxDisp;
            // Corner nodes are the even local positions; the set drops the duplicates shared by
            // neighbouring elements.
            var corners = new HashSet<int>();
            foreach (int[] num in _gnum)
            {
                corners.Add(num[0]);
                corners.Add(num[2]);
                corners.Add(num[4]);
                corners.Add(num[6]);
            }
            // Sorting by node index gives a fixed drawing order; nodes fixed in both directions
            // have zero displacement and are left out.
            foreach (int n in corners.OrderBy(x => x))
            {
                if (u[n] != 0 || v[n] != 0)
                {
                    // Vector is used here as a point in section coordinates (distance, height),
                    // two entries per arrow.
                    vectors.Add(new Vector(nodes[n].X, nodes[n].Z));
                    vectors.Add(new Vector(nodes[n].X + u[n] * scale, nodes[n].Z + v[n] * scale));
                }
            }
            return vectors;
        }

        #region Slip surfaces

        /// <summary>
        /// Terrain height at a distance along the section (linear between mesh lines).
        /// </summary>
        private double Terrain(double x)
        {
            // Position in half-column units, clamped to the section; l stops at 2 × _nx − 1 so
            // that l + 1 stays valid at the right end. Example: _dx 5 and x = 6.25 give pos 2.5,
            // the mean of heights 2 and 3.
            double pos = Math.Max(0, Math.Min(2 * _nx, x / (_dx / 2)));
            int l = Math.Min(2 * _nx - 1, (int)Math.Floor(pos));
            double t = pos - l;
            return _heights[l] * (1 - t) + _heights[l + 1] * t;
        }

        /// <summary>
        /// Stresses (σx, σz, τxz) and the element at a point of the section, interpolated from the
        /// nodal stresses of the element holding the point; false outside the soil.
        /// </summary>
        private bool StressAt(double x, double z, double[,] nodeStress, double[] sig, out int element)
        {
            // element stays -1 whenever the point lies outside.
            element = -1;
            if (x < 0 || x > _length || z < 0)
            {
                return false;
            }
            int i = Math.Min(_nx - 1, (int)Math.Floor(x / _dx));
            // xi is the local coordinate across the column, -1 at its left edge and 1 at its
            // right.
            double xi = 2 * (x - i * _dx) / _dx - 1;
            double hl = _heights[2 * i], hm = _heights[2 * i + 1], hr = _heights[2 * i + 2];
            // Quadratic through the left, middle and right heights, the same curve as the column's
            // top edge: xi = -1 gives hl, 0 gives hm, 1 gives hr.
            double h = hm + xi * (hr - hl) / 2 + xi * xi * ((hl + hr) / 2 - hm);
            if (h <= 0 || z > h)
            {
                return false;
            }
            // Nodes in a column divide each line evenly between the base and this top, so the
            // fraction of h gives the row counted from the base and eta within it. Example: 10
            // rows, h = 12, z = 3: s = 2.5, row 2, eta 0, element row j = 7.
            double s = z / h * _nz;
            int row = Math.Min(_nz - 1, (int)Math.Floor(s));
            double eta = 2 * (s - row) - 1;
            // Element rows count from the top, hence the flip.
            int j = _nz - 1 - row;
            element = i * _nz + j;
            var fun = new double[8];
            var der = new double[2, 8];
            // The stresses are interpolated from the averaged nodal stresses with the element's
            // own shape functions.
            FEM.ShapeFunctions(xi, eta, fun, der);
            sig[0] = sig[1] = sig[2] = 0;
            for (int k = 0; k < 8; k++)
            {
                int n = _gnum[element][k];
                sig[0] += fun[k] * nodeStress[n, 0];
                sig[1] += fun[k] * nodeStress[n, 1];
                sig[2] += fun[k] * nodeStress[n, 2];
            }
            return true;
        }

        /// <summary>
        /// Tries circular slip surfaces whose ends lie on the terrain between
        /// FractureSurfaceLeftBound and FractureSurfaceRightBound (every FractureSurfaceStep).
        /// Without a fixed point each pair of ends gets arcs down to FractureSurfaceDepth below
        /// the chord; with FractureSurfacePoint inside the soil each pair around it gets the arc
        /// through it. A surface's factor is the shear strength over the shear stress, both summed
        /// along it. KuInfoList holds the best surface of every pair of ends (its circle centre),
        /// FracSurfInfo the best of all.
        /// </summary>
        private void SearchSlipSurface(double[,] nodeStress, double[] coh, double[] phi, out List<KuInfo> kuList, out FractureSurfaceInfo best)
        {
            kuList = new List<KuInfo>();
            best = null;
            // Bounds are clipped to the section; if no range is left, the whole section is
            // searched.
            double left = Math.Max(0, Visualization.FractureSurfaceLeftBound);
            double right = Math.Min(_length, Visualization.FractureSurfaceRightBound);
            if (!(right > left))
            {
                left = 0;
                right = _length;
            }
            // A step of 0 or below falls back to the column width.
            double step = Convert.ToDouble(Visualization.FractureSurfaceStep);
            if (!(step > 0))
            {
                step = _dx;
            }
            // The small tolerance keeps an exactly reached right bound. Example: 0 to 30 with step
            // 5 gives 7 points.
            int npts = (int)Math.Floor((right - left) / step + 1e-9) + 1;
            if (npts > MaxSurfacePoints)
            {
                // Too many points are respaced evenly. Example: 0 to 100 with step 1 would give
                // 101 points; the step becomes 100 / 59 ≈ 1.69 with 60 points.
                step = (right - left) / (MaxSurfacePoints - 1);
                npts = MaxSurfacePoints;
            }
            double maxDepth = Visualization.FractureSurfaceDepth;
            if (!(maxDepth > 0))
            {
                // Without a set depth, arcs go down to half the model depth.
                maxDepth = Visualization.VisData.Depth / 2;
            }
            // Example: depth 10 and step 1.69 give a depth step of 1.69, so five arcs per pair of
            // ends, from 1.69 to 8.47 below the chord.
            double depthStep = Math.Max(step, maxDepth / MaxSurfaceDepths);
            Point fixedPoint = Visualization.FractureSurfacePoint;
            // The fixed point is in section coordinates (distance, height) and must lie strictly
            // inside the section and below the terrain; otherwise it is ignored.
            bool useFixed = fixedPoint.X > 0 && fixedPoint.X < _length && fixedPoint.Y > 0 && fixedPoint.Y < Terrain(fixedPoint.X);

            double bestKu = double.MaxValue;
            for (int a = 0; a < npts; a++)
            {
                for (int b = a + 1; b < npts; b++)
                {
                    var pa = new Point(left + a * step, Terrain(left + a * step));
                    var pb = new Point(left + b * step, Terrain(left + b * step));
                    double pairKu = double.MaxValue;
                    Point pairCentre = new Point();
                    List<Point> pairLine = null;
                    var circles = new List<Tuple<Point, double, Point>>();
                    if (useFixed)
                    {
                        Point centre;
                        double radius;
                        // The fixed point must lie strictly between the two ends; three points on
                        // one line give no circle, and the pair then gets none.
                        if (fixedPoint.X > pa.X && fixedPoint.X < pb.X && Circumcircle(pa, pb, fixedPoint, out centre, out radius))
                        {
                            circles.Add(Tuple.Create(centre, radius, fixedPoint));
                        }
                    }
                    else
                    {
                        // half is half the chord length; it is never 0 because the ends lie at
                        // least one step apart.
                        double half = (pb - pa).Length / 2;
                        Vector d = (pb - pa) / (2 * half);
                        // n is the chord direction turned clockwise, which points down when pa is
                        // left of pb.
                        var n = new Vector(d.Y, -d.X);
                        Point mid = pa + (pb - pa) / 2;
                        for (double s = depthStep; s <= maxDepth + 1e-9; s += depthStep)
                        {
                            // Circle through both ends with sagitta s below the chord: radius =
                            // (half² + s²) / (2s), centre at mid + n(s − radius), above the chord
                            // while s < half. Example: half 10, s 5 give radius 12.5 and a centre
                            // 7.5 above the chord middle; the third item is the arc's lowest
                            // point.
                            double radius = (half * half + s * s) / (2 * s);
                            circles.Add(Tuple.Create(mid + n * (s - radius), radius, mid + n * s));
                        }
                    }
                    foreach (var circle in circles)
                    {
                        List<Point> line;
                        // The third point tells SurfaceKu which way round the circle the arc runs.
                        double ku = SurfaceKu(circle.Item1, circle.Item2, pa, pb, circle.Item3, nodeStress, coh, phi, out line);
                        if (ku < pairKu)
                        {
                            pairKu = ku;
                            pairCentre = circle.Item1;
                            pairLine = line;
                        }
                    }
                    // A pair where every circle left the model or carried no shear gets no entry.
                    if (pairLine == null)
                    {
                        continue;
                    }
                    // The list keeps each pair's best circle centre with its factor.
                    kuList.Add(new KuInfo(pairCentre.X, pairCentre.Y, pairKu));
                    if (pairKu < bestKu)
                    {
                        bestKu = pairKu;
                        // Only the stored factor is rounded to three decimals; comparisons use the
                        // exact value.
                        best = new FractureSurfaceInfo(pairLine, Math.Round(pairKu, 3));
                    }
                }
            }
        }

        /// <summary>
        /// Stability factor of the arc of the circle from pa to pb through pref; double.MaxValue
        /// when the arc leaves the model or carries no shear.
        /// </summary>
        private double SurfaceKu(Point centre, double radius, Point pa, Point pb, Point pref, double[,] nodeStress,
            double[] coh, double[] phi, out List<Point> line)
        {
            line = null;
            double aa = Math.Atan2(pa.Y - centre.Y, pa.X - centre.X);
            double ab = Math.Atan2(pb.Y - centre.Y, pb.X - centre.X);
            double ar = Math.Atan2(pref.Y - centre.Y, pref.X - centre.X);
            // The arc runs counter-clockwise from pa to pb unless the reference point is not on
            // that way; then it runs the other way with a negative sweep.
            double sweep = NormAngle(ab - aa);
            if (NormAngle(ar - aa) > sweep)
            {
                sweep -= 2 * Math.PI;
            }
            // At least eight segments, otherwise about half a column of arc per segment. Example:
            // sweep 1.2 rad, radius 12.5 and _dx 5 give 6, so 8.
            int count = Math.Max(8, (int)Math.Ceiling(Math.Abs(sweep) * radius / (_dx / 2)));
            var points = new List<Point>();
            for (int k = 0; k <= count; k++)
            {
                double ang = aa + sweep * k / count;
                var p = new Point(centre.X + radius * Math.Cos(ang), centre.Y + radius * Math.Sin(ang));
                // An arc that passes below the base or beyond either end of the section is
                // rejected as a whole; parts above the terrain are allowed and skipped below.
                if (p.X < -1e-6 || p.X > _length + 1e-6 || p.Y < 0)
                {
                    return double.MaxValue;
                }
                points.Add(p);
            }
            double resist = 0, drive = 0;
            var sig = new double[3];
            var soilPoints = new List<Point>();
            for (int k = 0; k < count; k++)
            {
                Point p1 = points[k], p2 = points[k + 1];
                Vector t = p2 - p1;
                double len = t.Length;
                if (len <= 0)
                {
                    continue;
                }
                t /= len;
                // n is the segment direction turned counter-clockwise; sn and tau are the normal
                // and shear stress on the segment, taken from the stress tensor.
                var n = new Vector(-t.Y, t.X);
                int element;
                if (!StressAt((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, nodeStress, sig, out element))
                {
                    continue;
                }
                double sn = n.X * n.X * sig[0] + n.Y * n.Y * sig[1] + 2 * n.X * n.Y * sig[2];
                double tau = t.X * n.X * sig[0] + t.Y * n.Y * sig[1] + (t.X * n.Y + t.Y * n.X) * sig[2];
                // Stresses are tension-positive, so compression (sn < 0) raises the strength; it
                // is never below 0.
                double strength = Math.Max(0, coh[element] - sn * Math.Tan(phi[element] * Math.PI / 180));
                resist += strength * len;
                // Shear counts by magnitude, so the direction of sliding along the arc does not
                // matter.
                drive += Math.Abs(tau) * len;
                // Consecutive segments share an end point, which is added only once.
                if (soilPoints.Count == 0 || soilPoints[soilPoints.Count - 1] != p1)
                {
                    soilPoints.Add(p1);
                }
                soilPoints.Add(p2);
            }
            // An arc lying wholly above the terrain, or one without shear, gives no factor.
            if (drive <= 1e-9)
            {
                return double.MaxValue;
            }
            // Sorted by distance so the stored line runs left to right whichever way the arc was
            // swept.
            line = soilPoints.OrderBy(p => p.X).ToList();
            return Math.Min(MaxKu, resist / drive);
        }

        /// <summary>
        /// Angle brought into [0, 2π).
        /// </summary>
        private static double NormAngle(double a)
        {
            // In C#, % keeps the sign of the dividend, so negative angles need 2π added. Example:
            // -π/2 becomes 3π/2.
            a %= 2 * Math.PI;
            return a < 0 ? a + 2 * Math.PI : a;
        }

        /// <summary>
        /// Circle through three points; false when they are (nearly) on one line.
        /// </summary>
        private static bool Circumcircle(Point a, Point b, Point c, out Point centre, out double radius)
        {
            // d is four times the signed triangle area, so it vanishes when the points lie on one
            // line.
            double d = 2 * (a.X * (b.Y - c.Y) + b.X * (c.Y - a.Y) + c.X * (a.Y - b.Y));
            centre = new Point();
            radius = 0;
            if (Math.Abs(d) < 1e-12)
            {
                return false;
            }
            double a2 = a.X * a.X + a.Y * a.Y, b2 = b.X * b.X + b.Y * b.Y, c2 = c.X * c.X + c.Y * c.Y;
            // Circumcentre from the squared distances of the three points to the origin, divided
            // by d.
            centre = new Point((a2 * (b.Y - c.Y) + b2 * (c.Y - a.Y) + c2 * (a.Y - b.Y)) / d,
                (a2 * (c.X - b.X) + b2 * (a.X - c.X) + c2 * (b.X - a.X)) / d);
            // The radius is measured from a; it is the same for b and c.
            radius = (a - centre).Length;
            return true;
        }

        #endregion
    }
}
