/*
 * Stores a well's layer list (depth intervals with colors, descriptive fields and characteristic
 * values) and turns it to and from an XML string. UpdateIGEListXml writes IGEList into IGEListXml,
 * and ParseIGEListXml rebuilds IGEList from such a string, so the two properties agree only right
 * after one of these calls. AddIGE appends layers as given. DelIGE removes a layer and then pulls
 * the following layers up so no gap is left between them. Layer colors go through the "A|R|G|B"
 * text form of TPIGEItem.IGEColorStr, both in XML and in AddIGE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Linq;
using DBUtil;
using System.Data;
using dorvatra.forms;


namespace dorvatra.models
{

    /// <summary>
    /// One layer, running from DepthFrom to DepthTo; IGECharValues starts as an empty list, so
    /// callers can add values without a null check.
    /// </summary>
    public class TPIGEItem
    {
        public double DepthFrom { get; set; }
        public double DepthTo { get; set; }
        public string GeneticIdx { get; set; }
        public string GeneticType { get; set; }
        public string StratigraphicTypeIdx { get; set; }
        public string StratigraphicType { get; set; }
        public string SoilTypeIdx { get; set; }
        public string SoilType { get; set; }
        public System.Windows.Media.Color IGEColor { get; private set; }

        private System.Windows.Media.Brush _IGEBrush;
        /// <summary>
        /// A brush set here wins; otherwise each read builds a new SolidColorBrush from IGEColor,
        /// so later color changes show up in the next read.
        /// </summary>
        public System.Windows.Media.Brush IGEBrush 
        {
            get
            {
                if (_IGEBrush != null) return _IGEBrush;
                else return new System.Windows.Media.SolidColorBrush(IGEColor);
            }
            set
            {
                _IGEBrush = value;
            }
        }
        public string Description { get; set; }
        public List<IGECharValue> IGECharValues { get; set; }

        /// <summary>
        /// Text form is alpha, red, green, blue joined by '|', e.g. "255|128|0|0" gives an opaque
        /// color with R=128, G=0, B=0.
        /// </summary>
        public string IGEColorStr
        {
            get { return IGEColor.A.ToString() + "|" + IGEColor.R.ToString() + "|" + IGEColor.G.ToString() + "|" + IGEColor.B.ToString(); }
            set
            {
                // An empty string gives white; any other value must have at least four parts, each
                // 0..255, or byte.Parse or the array index throws.
                if (value != "")
                {
                    string[] strArr = value.Split('|');
                    IGEColor = System.Windows.Media.Color.FromArgb(byte.Parse(strArr[0]), byte.Parse(strArr[1]), byte.Parse(strArr[2]), byte.Parse(strArr[3]));
                }
                else IGEColor = System.Windows.Media.Colors.White;
            }
        }

        public TPIGEItem()
        {
            IGECharValues = new List<IGECharValue>();
        }
    }

    /// <summary>
    /// One characteristic of a layer with its numeric value; the characteristic is saved by its nm
    /// text and looked up again on load.
    /// </summary>
    public class IGECharValue
    {
        public IGeoModelSrcData IGEChar { get; set; }
        public double Value { get; set; }
    }


    public class TPIGEData
    {
        /// <summary>
        /// Changes to IGEList are not reflected here until UpdateIGEListXml runs.
        /// </summary>
        public string IGEListXml { get; private set; }
        public List<TPIGEItem> IGEList { get; private set; }

        //допуск для сравнения глубин
        //для того чтобы между слоями не образовывались малесенькие просветы
        private double DepthTolerance = 0.01d;

        public TPIGEData()
        {
            IGEList = new List<TPIGEItem>();
        }

        /// <summary>
        /// Builds an igelist root with one igeitem per layer, carrying ten attributes and an
        /// igecharvalues child, and stores the unformatted text in IGEListXml.
        /// </summary>
        public void UpdateIGEListXml()
        {
            var doc = new System.Xml.Linq.XDocument();
            doc.Declaration = new System.Xml.Linq.XDeclaration("1.0", "utf-8", null);

            System.Xml.Linq.XElement xeIGEList = new System.Xml.Linq.XElement(@"igelist");
            foreach (TPIGEItem ige in IGEList)
            {
                System.Xml.Linq.XElement xeIGEItem = new System.Xml.Linq.XElement(@"igeitem");

                // XAttribute writes doubles through XmlConvert, so depths are culture-invariant
                // and read back by the double casts in ParseIGEListXml; string properties must not
                // be null, because XAttribute rejects a null value.
                System.Xml.Linq.XAttribute xaDepthFrom = new System.Xml.Linq.XAttribute(@"depthfrom", ige.DepthFrom);
                System.Xml.Linq.XAttribute xaDepthTo = new System.Xml.Linq.XAttribute(@"depthto", ige.DepthTo);
                System.Xml.Linq.XAttribute xaDescription = new System.Xml.Linq.XAttribute(@"description", ige.Description);
                System.Xml.Linq.XAttribute xaGeneticIdx = new System.Xml.Linq.XAttribute(@"geneticidx", ige.GeneticIdx);
                System.Xml.Linq.XAttribute xaGeneticType = new System.Xml.Linq.XAttribute(@"genetictype", ige.GeneticType);
                System.Xml.Linq.XAttribute xaIGEColor = new System.Xml.Linq.XAttribute(@"igecolor", ige.IGEColorStr);
                System.Xml.Linq.XAttribute xaSoilType = new System.Xml.Linq.XAttribute(@"soiltype", ige.SoilType);
                System.Xml.Linq.XAttribute xaSoilTypeIdx = new System.Xml.Linq.XAttribute(@"soiltypeidx", ige.SoilTypeIdx);
                System.Xml.Linq.XAttribute xaStratigraphicType = new System.Xml.Linq.XAttribute(@"stratigraphictype", ige.StratigraphicType);
                System.Xml.Linq.XAttribute xaStratigraphicTypeIdx = new System.Xml.Linq.XAttribute(@"stratigraphictypeidx", ige.StratigraphicTypeIdx);

                xeIGEItem.Add(xaDepthFrom);
                xeIGEItem.Add(xaDepthTo);
                xeIGEItem.Add(xaDescription);
                xeIGEItem.Add(xaGeneticIdx);
                xeIGEItem.Add(xaGeneticType);
                xeIGEItem.Add(xaIGEColor);
                xeIGEItem.Add(xaSoilType);
                xeIGEItem.Add(xaSoilTypeIdx);
                xeIGEItem.Add(xaStratigraphicType);
                xeIGEItem.Add(xaStratigraphicTypeIdx);

                System.Xml.Linq.XElement xeIGECharValues = new System.Xml.Linq.XElement(@"igecharvalues");
                foreach (IGECharValue icv in ige.IGECharValues)
                {
                    System.Xml.Linq.XElement xeIGECharValue= new System.Xml.Linq.XElement(@"igecharvalue");
                    // Only nm is written; ParseIGEListXml passes this text to App.GetModelSrcData
                    // to get the object back.
                    System.Xml.Linq.XAttribute xaIGECharIdx = new System.Xml.Linq.XAttribute(@"igechar", icv.IGEChar.nm);
                    xeIGECharValue.Add(xaIGECharIdx);
                    System.Xml.Linq.XAttribute xaIGECharValue = new System.Xml.Linq.XAttribute(@"value", icv.Value);
                    xeIGECharValue.Add(xaIGECharValue);
                    xeIGECharValues.Add(xeIGECharValue);
                }

                xeIGEItem.Add(xeIGECharValues);

                xeIGEList.Add(xeIGEItem);
            }

            doc.Add(xeIGEList);

            // Writing through this writer makes the declaration say utf-8; a plain StringWriter
            // reports UTF-16.
            using (var sw = new Utf8StringWriter())
            {
                doc.Save(sw, System.Xml.Linq.SaveOptions.DisableFormatting);
                IGEListXml = sw.ToString();
            }
        }

        /// <summary>
        /// Replaces IGEList with a new list rather than merging, and keeps the given text as
        /// IGEListXml.
        /// </summary>
        public void ParseIGEListXml(string pIGEListXml)
        {
            IGEListXml = pIGEListXml;
            var doc = System.Xml.Linq.XDocument.Parse(IGEListXml);
            IGEList = (from igeItem in doc.Descendants(@"igelist").Elements(@"igeitem")
                       select new TPIGEItem
                       {
                           // A missing depth or value attribute makes the double cast throw;
                           // missing string attributes come back null.
                           DepthFrom = (double)igeItem.Attribute(@"depthfrom"),
                           DepthTo = (double)igeItem.Attribute(@"depthto"),
                           Description = (string)igeItem.Attribute(@"description"),
                           GeneticIdx = (string)igeItem.Attribute(@"geneticidx"),
                           GeneticType = (string)igeItem.Attribute(@"genetictype"),
                           IGEColorStr = (string)igeItem.Attribute(@"igecolor"),
                           SoilType = (string)igeItem.Attribute(@"soiltype"),
                           SoilTypeIdx = (string)igeItem.Attribute(@"soiltypeidx"),
                           StratigraphicType = (string)igeItem.Attribute(@"stratigraphictype"),
                           StratigraphicTypeIdx = (string)igeItem.Attribute(@"stratigraphictypeidx"),
                           IGECharValues = (from charValue in igeItem.Descendants(@"igecharvalues").Elements(@"igecharvalue")
                           select new IGECharValue
                           {
                                // Throws if an igecharvalue has no igechar attribute.
                                IGEChar= App.GetModelSrcData(charValue.Attribute(@"igechar").Value),
                                Value = (double)charValue.Attribute(@"value")
                           }).ToList()
                       }).ToList();
        }

        /// <summary>
        /// Only the list is emptied; IGEListXml keeps its last text.
        /// </summary>
        public void Clear()
        {
            IGEList.Clear();
        }

        /// <summary>
        /// Appends without sorting, overlap checks or gap filling, and with no characteristic
        /// values.
        /// </summary>
        public TPIGEItem AddIGE(double pdepthFrom, double pdepthTo, 
            string pdescription, string pgeneticIdx, string pgeneticType,
            string pigeColor, string psoiltype, string psoiltypeIdx,
            string pstratigraphicType, string pstratigraphicTypeIdx)
        {
            TPIGEItem igeItem = new TPIGEItem()
            {
                DepthFrom = pdepthFrom,
                DepthTo = pdepthTo,
                Description = pdescription,
                GeneticIdx = pgeneticIdx,
                GeneticType = pgeneticType,
                IGEColorStr = pigeColor,
                SoilType = psoiltype,
                SoilTypeIdx = psoiltypeIdx,
                StratigraphicType = pstratigraphicType,
                StratigraphicTypeIdx = pstratigraphicTypeIdx
            };

            IGEList.Add(igeItem);

            return igeItem;
        }

        /// <summary>
        /// Leaves every text field empty and sets only depths and color.
        /// </summary>
        public TPIGEItem AddIGE(double pdepthFrom, double pdepthTo, string pigeColor)
        {
            return AddIGE(pdepthFrom, pdepthTo, "", "", "", pigeColor, "", "", "", "");
        }

        /// <summary>
        /// After removal the layers below are stretched up over the freed interval; if pIGE is not
        /// in the list, only the gap filling runs.
        /// </summary>
        public void DelIGE(TPIGEItem pIGE)
        {
            IGEList.Remove(pIGE);
            FillSpaces();
        }

        /// <summary>
        /// Walks the layers by DepthFrom and, after the first, moves each top up to the previous
        /// layer's bottom when the gap exceeds DepthTolerance. Example: layers 0-2, 5-8 give 5-2=3
        /// &gt; 0.01, so the second becomes 2-8. Items change in place; list order is kept.
        /// </summary>
        private void FillSpaces()
        {
            if (IGEList.Count == 0) return;
            double Depth = IGEList.Min(x => x.DepthTo);
            bool bFirst = true;
            foreach (TPIGEItem ige in IGEList.OrderBy(x => x.DepthFrom))
            {
                if (!bFirst)
                {
                    // Gaps of 0.01 or less and overlaps (negative differences) are left as they
                    // are.
                    if ((ige.DepthFrom - Depth) > DepthTolerance)
                    {
                        ige.DepthFrom = Depth; 
                    }
                }
                else bFirst = false;

                Depth = ige.DepthTo;
            }
        }

        /// <summary>
        /// Reports UTF-8 as its encoding so that XDocument.Save writes a matching declaration.
        /// </summary>
        private class Utf8StringWriter : System.IO.StringWriter
        {
            public override Encoding Encoding { get { return Encoding.UTF8; } }
        }

    }

}
