namespace dorvatra.models
{
    /// <summary>
    /// Base of the finite-element calculations. A calculation sets up the approximations of the soil properties
    /// it needs (FillData), builds its mesh from them (BuildValues) and then solves it
    /// (PerformFeaCalc), writing the result sets to Visualization.FeaDataList.
    /// </summary>
    public abstract class FemCalcBase
    {
        /// <summary>
        /// The visualisation whose section, approximations and lists the calculation uses
        /// </summary>
        public GeoVisualization Visualization { get; private set; }

        protected FemCalcBase(GeoVisualization pVisualization)
        {
            Visualization = pVisualization;
        }

        /// <summary>
        /// Loads the source data of every approximation in Visualization.VisData.ApproxyList from
        /// the model's data. Derived calculations first put there the approximations they need. In
        /// light mode the data is not loaded: the approximations stay empty and the mesh built from
        /// them is only for display (all its input values are 0).
        /// </summary>
        public virtual void FillData(bool LightMode = false)
        {
            foreach (ApproxyInfo appr in Visualization.VisData.ApproxyList)
            {
                if (appr.approxy == null || appr.SrcDataType == null)
                {
                    continue;
                }
                appr.approxy.dataEntries.Clear();
                if (!LightMode)
                {
                    Visualization.VisData.FillDataFem(appr.approxy.dataEntries, appr.SrcDataType);
                }
            }
        }

        /// <summary>
        /// Builds the mesh (Visualization.NodeList, ElementList, LoadList) with the input values of
        /// its nodes and elements.
        /// </summary>
        public abstract void BuildValues();

        /// <summary>
        /// Fills the data and builds the mesh.
        /// </summary>
        public virtual void PrepareModel(bool LightMode = false)
        {
            FillData(LightMode);
            BuildValues();
        }

        /// <summary>
        /// Solves the prepared model and fills Visualization.FeaDataList.
        /// </summary>
        public abstract ResultType PerformFeaCalc();
    }
}
