/*
 * Constants for error report files: file extension, header text and a cipher key.
 */
namespace dorvatra.shared
{
  public static class DiagnosticsSharedData
  {
    public const string ErrorFileExtension = ".geoerror";
    public const string ErrorFileHeader = "dorvatra-error-report-v0";
    public const string ErrorFileCipherKey = "";
  }
}
