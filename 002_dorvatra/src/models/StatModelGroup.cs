/*
 * Collects models and averages their R2adj, weighting each model by its IGEids count.
 */
using System.Collections.Generic;
using System.Windows;

namespace dorvatra.models
{
    public class StatModelGroup
    {
        public List<StatModel> models { get; set; }

        public StatModelGroup()
        {
            models = new List<StatModel>();
        }

        public double R2adj
        {
            get
            {
                // Example: R2adj 0.6 with 2 ids and 0.9 with 1 id give (1.2+0.9)/3 = 0.7. A model
                // with empty IGEids adds no weight, and if all are empty the result is 0.
                double res = 0;
                double brows = 0;
                double sum = 0;
                foreach (StatModel model in models)
                {
                    sum += model.IGEids.Count * model.R2adj;
                    brows += model.IGEids.Count;
                }
                if (brows != 0)
                {
                    res = sum / brows;
                }
                return res;
            }
        }
    }
}
