/*
 * Configures and runs the Smith P63 finite element calculation on the mesh built by
 * FemCalcSmith2D. FillData registers six approximations whose interpolated values become each
 * element's inp parameters. PerformFeaCalc writes the mesh size, soil properties, load, grid
 * coordinates and solver settings into one text record and passes it to FEM.P63. It maps the
 * returned node coordinates and vectors back onto the mesh, shifting X by LeftBound. It then
 * derives per-element displacements and strain values and stores everything as a single FeaData
 * entry for the current load.
 */
using dorvatra.common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace dorvatra.models
{
    /// <summary>
    /// Модель расчета по Смиту P63
    /// </summary>
    public class FemCalcSmithP63 : FemCalcSmith2D
    {

        /// <summary>
        /// Rebuilds the approximation list on every call, so repeated calls do not accumulate
        /// entries. The order of additions sets the numbering of the inp parameters in BuildValues.
        /// </summary>
        public override void FillData(bool LightMode = false)
        {
            Visualization.VisData.ApproxyList.Clear();
            Visualization.ElementType = ElementType.Quadrilateral8Nodes;
            Visualization.NumerateInfo = new NumerateInfo(AxisType.X, AxisType.Z, AxisType.Z, true, false, false, false, false);
            // Each approximation starts with an empty entry list plus the visualisation's
            // approximation type and settings. The first two use parameter types and the other
            // four use characteristic types.
            Visualization.VisData.ApproxyList.Add(new ApproxyInfo()
            {
                SrcDataType = App.ParamtypeList.GetParamtype("Ic"),
                approxy = new Approxy(new List<ApproxyEntry>(), Visualization.VisData.ApprType, Visualization.Settings)
            });
            Visualization.VisData.ApproxyList.Add(new ApproxyInfo()
            {
                SrcDataType = App.ParamtypeList.GetParamtype("Gamma"),
                approxy = new Approxy(new List<ApproxyEntry>(), Visualization.VisData.ApprType, Visualization.Settings)
            });
            Visualization.VisData.ApproxyList.Add(new ApproxyInfo()
            {
                SrcDataType = App.ChartypeList.GetChartype("E"),
                approxy = new Approxy(new List<ApproxyEntry>(), Visualization.VisData.ApprType, Visualization.Settings)
            });
            Visualization.VisData.ApproxyList.Add(new ApproxyInfo()
            {
                SrcDataType = App.ChartypeList.GetChartype("v"),
                approxy = new Approxy(new List<ApproxyEntry>(), Visualization.VisData.ApprType, Visualization.Settings)
            });
            Visualization.VisData.ApproxyList.Add(new ApproxyInfo()
            {
                SrcDataType = App.ChartypeList.GetChartype("c"),
                approxy = new Approxy(new List<ApproxyEntry>(), Visualization.VisData.ApprType, Visualization.Settings)
            });
            Visualization.VisData.ApproxyList.Add(new ApproxyInfo()
            {
                SrcDataType = App.ChartypeList.GetChartype("phi"),
                approxy = new Approxy(new List<ApproxyEntry>(), Visualization.VisData.ApprType, Visualization.Settings)
            });
            // The base FillData runs only after all six approximations are in the list.
            base.FillData(LightMode);
        }

        public override void BuildValues()
        {
            base.BuildValues();
        }

        public override void PrepareModel(bool LightMode = false)
        {
            base.PrepareModel(LightMode);
        }

        public override ResultType PerformFeaCalc() //Smith P63 FEA calculation
        {
            Visualization.FeaDataList.Clear();
            List<double> results = new List<double>();
            List<List<double>> calcnodes = null;
            List<List<double>> calcvectors = null;
            string rec = "";
            // This is the mesh span in metres, from LeftBound to the section end. numberX and
            // numberZ round it, and the embedment, to whole cells. For example, length 30,
            // LeftBound 12 and StepX 2 give 9 columns.
            var number = Visualization.VisData.GetSectionLength(Visualization.VisData.ModelSection, false) - Visualization.VisData.LeftBound; // meters
            var numberX = Convert.ToInt32(Math.Round(number / Visualization.VisData.StepX)); // columns
            var numberZ = Convert.ToInt32(Math.Round(Visualization.VisData.Embedment / Visualization.VisData.StepZ)); // rows
            // Counts active elements with a positive inpLoad. BuildValues sets a nonzero inpLoad
            // only on top cells lying under an object.
            var top_loaded_element_count = 0;
            foreach (var element in Visualization.ElementList.Where(x => x.Active))
            {
                if (element.GetValue("inpLoad") > 0)
                {
                    top_loaded_element_count++;
                }
            }

            if (!(Visualization.UseType))
            {
                // NPTypeMapper groups the elements into soil types. Its NPList count goes into the
                // header line, and each element's NPType is written in the element line.
                var type_calc = new NPTypeMapper(Visualization.ElementList);
                type_calc.Map();
                Visualization.NpTypes = type_calc.NPList.Count();
                Visualization.NPList = type_calc.NPList;
                rec = numberX + " " + numberZ + " " + top_loaded_element_count + " " + Visualization.NpTypes.ToString() + "\n"; //количество КЭ и слоёв грунта
                foreach (var soil in type_calc.NPList)
                {
                    var phi = soil.GetValue("inpCHR_PHI");
                    var cs = soil.GetValue("inpCHR_C");
                    var gamma = soil.GetValue("inpPRM_GAMMA");
                    var e = soil.GetValue("inpCHR_E");
                    var v = soil.GetValue("inpCHR_P");
                    // Zero properties fall back to fixed values before scaling: phi 20, c 10,
                    // gamma 13, E 10 and v 0.3.
                    if (phi == 0)
                    {
                        phi = 20;
                    }
                    if (cs == 0)
                    {
                        cs = 10;
                    }
                    if (gamma == 0)
                    {
                        gamma = 13;
                    }
                    if (e == 0)
                    {
                        e = 10;
                    }
                    if (v == 0)
                    {
                        v = 0.3;
                    }
                    // Each soil line holds phi, c, the constant 20.0, gamma, E times 1000 and v,
                    // all rounded to one decimal. Commas become dots so the record does not depend
                    // on the culture's decimal separator.
                    rec = rec + ((Math.Round(phi, 1)).ToString() + " " + (Math.Round(cs, 1)).ToString() +
                    " 20.0 " + (Math.Round(gamma, 1)).ToString() + " " + (Math.Round(e * 1000, 1)).ToString() + " " + (Math.Round(v, 1)).ToString() + "\n").Replace(',', '.'); // 20.0 - E0
                }
                // Element types are written in ascending element number, the same order used below
                // to read node coordinates back.
                foreach (var element in Visualization.ElementList.Where(x => x.Active).OrderBy(x => x.num))
                {
                    rec += element.NPType.ToString() + " "; // «словарь» типов слоёв грунта
                }
                rec += "\n";
            }
            else
            {
                // With UseType, a single soil type is written from the visualisation's Phi, C,
                // Ksi, Gamma, E and Nu, with no defaults and no rounding.
                Visualization.NpTypes = 1;
                rec = rec +
                    numberX + " " + numberZ + " " + top_loaded_element_count + " " + (Visualization.NpTypes).ToString()
                   + "\n"; //количество КЭ и слоёв грунта
                rec = rec + ((Visualization.Phi).ToString() + " " + (Visualization.C).ToString() + " " + (Visualization.Ksi).ToString()
                    + " " + (Visualization.Gamma).ToString() + " " + (Visualization.E).ToString() + " " + (Visualization.Nu).ToString() + "\n").Replace(',', '.');
            }
            if (Visualization.UseType)
            {
                rec = rec + (Visualization.q).ToString().Replace(',', '.') + "\n";
            }
            else
            {
                // Without UseType the load line is q, unless an object exists, in which case it is
                // (Depth - Embedment)*16. For example, Depth 10 and Embedment 7 give 48.
                var q1 = Visualization.q;
                var mainObject = Visualization.ObjectList.FirstOrDefault();
                if (mainObject != null)
                {
                    q1 = (Visualization.VisData.Depth - Visualization.VisData.Embedment)*16;
                }
                rec = rec + q1.ToString().Replace(',', '.') + "\n";
            }
            // The X line lists round(number/StepX)+1 positions from 0 in StepX steps. The Z line
            // starts at the rounded embedment and steps down round(Embedment/StepZ) times; for
            // example, Embedment 5 and StepZ 1 give 5 4 3 2 1 0.
            var posX = 0.0;
            double posZ = Convert.ToInt32(Math.Round(Visualization.VisData.Embedment, 0));
            rec = rec + posX.ToString();
            for (var i=Convert.ToInt32(Math.Round(number / Visualization.StepX, 0)); i>0; i--)
            {
                posX += Visualization.StepX;
                rec = rec + " " + posX.ToString();
            }
            rec = rec + "\n";
            rec = rec + posZ.ToString();
            for (var i=(Convert.ToInt32(Math.Round(Visualization.VisData.Embedment / Visualization.StepZ, 0))); i>0; i--)
            {
                posZ = posZ - Visualization.StepZ;
                rec = rec + " " + posZ.ToString();
            }
            rec = rec + " \n";
            // The last line carries the solver settings Tol, Limit, Incs and Presc, with commas
            // replaced by dots.
            rec = rec + Visualization.Tol.ToString().Replace(',','.') + " " + Visualization.Limit.ToString().Replace(',', '.') + " " 
                + Visualization.Incs.ToString().Replace(',', '.') + " " + Visualization.Presc.ToString().Replace(',', '.');
            // FEM.P63 fills results, calcnodes and calcvectors through the ref arguments.
            FEM.P63(rec, ref calcnodes, ref results, ref calcvectors);
            Visualization.ResultList.Clear();
            Visualization.FeaDataList.Clear();
            // Results arrive as flat groups of five numbers, and each group becomes one
            // ResultInfo. The third and fourth values are rounded to whole numbers.
            for (var i = 0; i < results.Count; i += 5)
            {
                Visualization.ResultList.Add(new ResultInfo(Convert.ToInt32(results[i]), results[i + 1], Math.Round(results[i + 2]), Math.Round(results[i + 3]), Convert.ToInt32(results[i + 4])));
            }
            // Only the last entry of calcnodes and calcvectors is applied to the mesh.
            var ind = (calcnodes.Count-1);
            var targetvectors = calcvectors[ind];
            var targetnodes = calcnodes[ind];
            var strindex = 0;
            var index = 0;
            Visualization.VectorList.Clear();
            // Vectors are read as X,Z pairs. LeftBound is added back to X because the written X
            // grid starts at 0.
            while (index < targetvectors.Count)
            {
                Visualization.VectorList.Add(new Vector(targetvectors[index++]+Visualization.VisData.LeftBound, targetvectors[index++]));
            }
            // Node coordinates are read two per node: by element number, then by node order within
            // each element. This must match the order written above. A node shared by several
            // elements is overwritten each time, so the last read wins. Each lookup needs an
            // active node with that number.
            foreach (var element in Visualization.ElementList.Where(x => x.Active).OrderBy(x=>x.num))
            {
                foreach (long nodeNum in element.nodeNums)
                {
                    var node = Visualization.NodeList.FirstOrDefault(x => x.num == nodeNum && x.Active);
                    node.newX = targetnodes[strindex++] + Visualization.VisData.LeftBound;
                    node.newZ = targetnodes[strindex++];
                    // For a node fixed in X or Z, SetNewPoint receives the original coordinate on
                    // that axis.
                    if (node.fixX)
                    {
                        node.SetNewPoint(node.X, node.newY, node.newZ);
                    }
                    if (node.fixZ)
                    {
                        node.SetNewPoint(node.newX, node.newY, node.Z);
                    }
                    // Displacement is the new position minus the original, stored on the node as u
                    // and v.
                    var dx = node.newX - node.X;
                    var dz = node.newZ - node.Z;
                    node.AddValue("u", dx);
                    node.AddValue("v", dz);
                }
            }
            // Element u and v are sums of node displacements divided by 8, the mean for an
            // eight-node element.
            foreach (var element in Visualization.ElementList.Where(x => x.Active))
            {
                var elu = 0.0;
                var elv = 0.0;
                var elstx = 0.0;
                var elstz = 0.0;
                var elstxz = 0.0;
                NodeInfo priorNode = null;
                NodeInfo curNode = null;
                foreach (long nodeNum in element.nodeNums)
                {
                    curNode = Visualization.NodeList.FirstOrDefault(x => x.num == nodeNum);
                    elu += curNode.newX - curNode.X;
                    elv += curNode.newZ - curNode.Z;
                    // Strains come from consecutive node pairs in node order: the change in edge
                    // length over the original length on each axis, with cross terms halved into
                    // stxz. An axis contributes only when the edge length on it is non-zero. For
                    // example, lenX 1 stretched to 1.01 adds 0.01 to stx.
                    if (priorNode != null)
                    {
                        var lenX = curNode.X - priorNode.X;
                        var lenZ = curNode.Z - priorNode.Z;
                        var deltaX = (curNode.newX - priorNode.newX) - lenX;
                        var deltaZ = (curNode.newZ - priorNode.newZ) - lenZ;
                        if (lenX != 0)
                        {
                            elstx += deltaX / lenX;
                            elstxz += deltaZ / lenX / 2;
                        }
                        if (lenZ != 0)
                        {
                            elstz += deltaZ / lenZ;
                            elstxz += deltaX / lenZ / 2;
                        }
                    }
                    priorNode = curNode;
                }
                if (priorNode != null && curNode != null)
                {
                    var lenX = curNode.X - priorNode.X;
                    var lenZ = curNode.Z - priorNode.Z;
                    var deltaX = (curNode.newX - priorNode.newX) - lenX;
                    var deltaZ = (curNode.newZ - priorNode.newZ) - lenZ;
                    if (lenX != 0)
                    {
                        elstx += deltaX / lenX;
                        elstxz += deltaZ / lenX / 2;
                    }
                    if (lenZ != 0)
                    {
                        elstz += deltaZ / lenZ;
                        elstxz += deltaX / lenZ / 2;
                    }
                }
                // All five element values are divided by 8 whatever the node count.
                element.AddValue("u", elu / 8);
                element.AddValue("v", elv / 8);
                element.AddValue("stx", elstx / 8);
                element.AddValue("stz", elstz / 8);
                element.AddValue("stxz", elstxz / 8);
                element.AddValue("NPType", element.NPType);
                // The element's strain values and soil type are also written to each of its nodes.
                foreach (long nodeNum in element.nodeNums)
                {
                    curNode = Visualization.NodeList.FirstOrDefault(x => x.num == nodeNum);
                    curNode.AddValue("stx", elstx / 8);
                    curNode.AddValue("stz", elstz / 8);
                    curNode.AddValue("stxz", elstxz / 8);
                    curNode.AddValue("NPType", element.NPType);
                }
            }
            // FeaDataList was cleared above, so after this it holds only this run's single entry,
            // tagged with Currq.
            Visualization.FeaDataList.Add(new FeaData(Visualization.Currq, Visualization.ElementList, Visualization.NodeList, Visualization.LoadList, Visualization.ResultList, null, null, Visualization.VectorList, Visualization.NPList));
            return ResultType.Res2D;
        }

        public FemCalcSmithP63(GeoVisualization pVisualization)
            : base(pVisualization)
        {
        }
    }
}
