/*
 * Plain data holders for two reports: a Gaussian-field report with images, text blocks and a Z
 * range, and a pile report with per-depth result lists and keyed text sections. Both carry an
 * Initialized flag, so a default-constructed instance reads as not yet filled in.
 */
namespace dorvatra
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;

  /// <summary>
  /// Copies of this struct share the same List instances, so changing a list through one copy shows
  /// in every copy.
  /// </summary>
  public struct GaussianFieldReportData
  {
    public bool Initialized;
    public List<Image> Images;

    // cut texts
    public string ValuesText;
    public string CptNamesText;
    public string StatsText;

    public double MinZ;
    public double MaxZ;

    public string SoilPropertyName;
    public string SoilPropertyUnitName;
  }

  public struct PileReportData
  {
    public bool Initialized;

    public int TestPlaceId;

    public double Length;
    public double Width;
    public double? GroundwaterOptional;

    public List<double> Depths;
    public List<double> BaseResistances;
    public List<double> SideResistances;
    public List<double> BearingCapacities;

    public StructuredText PileParametersText;
    public StructuredText MethodText;
    public StructuredText OutputText;

    public struct StructuredText
    {
      public string Header;
      /// <summary>
      /// Each tuple is one key/value line, kept in list order.
      /// </summary>
      public List<Tuple<string/*Key*/, string/*Value*/>> Lines;
    }
  }
}
