using System.Collections.Generic;
using System.Windows;

namespace dorvatra.models
{
    /// <summary>
    /// Result set of one FEA step: the load it was computed for, the mesh with its values and the
    /// step's results. The lists are copied when the set is created, so later changes to the
    /// source lists (which calculations clear and refill) leave the set as it was.
    /// </summary>
    public class FeaData
    {
        /// <summary>
        /// Extra load of the step, MPa
        /// </summary>
        public double Currq { get; set; }

        public List<ElementInfo> ElementList { get; set; }

        public List<NodeInfo> NodeList { get; set; }

        public List<LoadInfo> LoadList { get; set; }

        /// <summary>
        /// Load–settlement results up to this step
        /// </summary>
        public List<ResultInfo> ResultList { get; set; }

        /// <summary>
        /// Stability factors of the trial slip surfaces (slope analysis); null when not computed
        /// </summary>
        public List<KuInfo> KuInfoList { get; set; }

        /// <summary>
        /// Critical slip surface (slope analysis); null when not computed
        /// </summary>
        public FractureSurfaceInfo FracSurfInfo { get; set; }

        /// <summary>
        /// Displacement vectors as pairs of points (start, end)
        /// </summary>
        public List<Vector> VectorList { get; set; }

        /// <summary>
        /// Averaged soil types; null when the calculation used none
        /// </summary>
        public List<NPInfo> NPList { get; set; }

        /// <summary>
        /// An empty result set.
        /// </summary>
        public FeaData()
        {
            ElementList = new List<ElementInfo>();
            NodeList = new List<NodeInfo>();
            LoadList = new List<LoadInfo>();
            ResultList = new List<ResultInfo>();
            VectorList = new List<Vector>();
        }

        public FeaData(double pCurrq, List<ElementInfo> pElementList, List<NodeInfo> pNodeList, List<LoadInfo> pLoadList,
            List<ResultInfo> pResultList, List<KuInfo> pKuInfoList, FractureSurfaceInfo pFracSurfInfo,
            List<Vector> pVectorList, List<NPInfo> pNPList)
        {
            Currq = pCurrq;
            ElementList = pElementList != null ? new List<ElementInfo>(pElementList) : new List<ElementInfo>();
            NodeList = pNodeList != null ? new List<NodeInfo>(pNodeList) : new List<NodeInfo>();
            LoadList = pLoadList != null ? new List<LoadInfo>(pLoadList) : new List<LoadInfo>();
            ResultList = pResultList != null ? new List<ResultInfo>(pResultList) : new List<ResultInfo>();
            KuInfoList = pKuInfoList != null ? new List<KuInfo>(pKuInfoList) : null;
            FracSurfInfo = pFracSurfInfo;
            VectorList = pVectorList != null ? new List<Vector>(pVectorList) : new List<Vector>();
            NPList = pNPList != null ? new List<NPInfo>(pNPList) : null;
        }
    }
}
