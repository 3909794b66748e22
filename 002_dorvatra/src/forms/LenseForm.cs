/*
 * Option enums for a calculation form: drainage, method choice and section shape.
 */
namespace dorvatra.forms
{
  public enum DrainType { Drain, Nondrain }

  public enum MethodType
  {
    SP22,
    Terzaghi,
    Meyerhof,
    Eurocode
  }

  public enum SectionType
  {
    Band,
    Plate,
    Quad,
    Round
  }
}
