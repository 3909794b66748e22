namespace dorvatra.graphmodels
{
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Windows.Controls;
  using System.Windows.Shapes;

  public enum PlanItemType
  {
    HeightMark,
    TestPlace,
    Section,
    ModelBounds,
    Building,
    GeoRadarPlan
  }

  /// <summary>
  /// Shape of model bounds: Standard is the rectangle (trapezoid) of four corners kept as a
  /// closed ring of five points; Trapezoid and занести_в_горизонтальном_разрезе (the default of
  /// models stored without a type) are other names of it. Additional is a free polygon.
  /// </summary>
  public enum BuildType
  {
    Standard,
    Additional,
    Trapezoid = Standard,
    занести_в_горизонтальном_разрезе = Standard
  }

  public interface IPlanItem
  {
    void PrepareItem();
    Shape GetFrame();
    List<Rectangle> GetCornerFrames();

    PlanItemType ItemType { get; }
    bool IsFinished { get; }

    ObservableCollection<Shape> ShapeElements { get; set; }
    ObservableCollection<TextBlock> TextBlockElements { get; set; }

    #region Interface methods

    bool IsPointOnItem(double px, double py);
    void Move(double px, double py, int cornerIdx = -1);
    int GetCornerIdx(double x, double y);
    bool AddCorner(double x, double y);
    void AddFinish();

    void Delete();
    void Save();
    void ShowForm();
    #endregion
  }
}
