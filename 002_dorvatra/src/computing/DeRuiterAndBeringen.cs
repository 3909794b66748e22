/*
 * Computes pile capacity layer by layer from the cone test data of one test place. For each layer
 * it appends one depth, one cumulative shaft friction, one base resistance and one capacity to the
 * pile's lists, so all four lists grow in step. Section area and perimeter come from width and
 * height when section is 0, and from the diameter otherwise. Friction accumulates down the layers,
 * so each entry includes every layer above it.
 */
using System;
using System.Linq;
using dorvatra.models;

namespace dorvatra.computing
{
    internal static class DeRuiterAndBeringen
    {
        public static void Compute(int testPlaceId, models.Pile pile)
        {
            pile.AddZerothLayer();
            var testplace = App.prj.GetTestByTestplace(testPlaceId);
            var layers = testplace.layers;
            double sectionArea;
            double sectionPerimeter;
            if (pile.section == 0)
            {
                var min = Math.Min(pile.width, pile.height);
                sectionArea = pile.width * pile.height;
                sectionPerimeter = pile.width + pile.width + pile.height + pile.height;
            }
            else
            {
                var diam = pile.diametr;
                sectionArea = pile.diametr * pile.diametr * Math.PI * 0.25;
                sectionPerimeter = pile.diametr * Math.PI;
            }
            double fSoFar = 0;
            for (int i = 0; i < layers.Count; i++)
            {
                var layer = layers[i];
                double thickness = layer.depth;
                pile.depths.Add(thickness);
                double cptTip = 1000 * layer.GetParamVal("qc"); // in kPa
                if (ClassifiedAsClay(layer))
                {
                    // Clay friction is qc/20, halved when Ocr returns a value above 1; qc = 2000
                    // kPa gives 100 per unit thickness, or 50 when halved.
                    double nToUse = Ocr(layer) > 1 ? 0.5 : 1;
                    double tau = cptTip / 20.0;
                    fSoFar += nToUse * tau * layer.thickness;
                    pile.Flist.Add(fSoFar * sectionPerimeter);
                    // Clay base stress is 9·qc/15 = 0.6·qc, so 2000 kPa gives 1200.
                    double alpha = cptTip / 15.0;
                    double sigma = 9.0 * alpha;
                    pile.Rlist.Add(sigma * sectionArea);
                }
                else
                {
                    double fs = layer.GetParamVal("fs");//каса
                    // Non-clay friction is the least of qc/300, the measured fs and 120; qc = 9000
                    // kPa gives 30 unless fs is lower.
                    var tau = cptTip / 300.0;
                    var newTau = Math.Min(tau, fs);
                    newTau = Math.Min(newTau, 120);
                    fSoFar += newTau * layer.thickness;
                    pile.Flist.Add(fSoFar * sectionPerimeter);

                    // Base stress comes from Schmertmann.QcTip, which receives the smaller side
                    // for a rectangular section and the diameter otherwise.
                    double referenceCone = Schmertmann.QcTip(i, pile.section == 0 ? Math.Min(pile.width, pile.height) : pile.diametr, layers);
                    pile.Rlist.Add(referenceCone * sectionArea);
                }
                var r = pile.Rlist.Last();
                var f = pile.Flist.Last();
                // Capacity scales the entries just appended for this layer by CapCf_1/CapCf_2.
                var capacity = pile.CapCf_1 * (r + f) / pile.CapCf_2;
                pile.capacitys.Add(capacity);
            }
        }

        private static bool ClassifiedAsClay(models.Layer layer)
        {
            // Only soil class 1 counts as clay, and every other class takes the non-clay branch.
            int soilClass = App.soiltypes.GetSoilTypeClass(layer.soiltype);
            return soilClass == 1;
        }

        private static double Ocr(models.Layer layer)
        {
            var method = new models.CalcMethods();
            // Evaluates the layer with calculation method 95, and Compute compares the result with
            // 1.
            method.Select(95);
            return layer.ProcessByMethod(method, null, false, -1e6);
        }
    }
}
