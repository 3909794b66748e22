/*
 * Output contract exposing a validity flag and a call forcing precaching.
 */
namespace dorvatra.framework
{
  public interface IOutput
  {
    bool IsValid { get; }

    void ForcePrecaching();
  }
}
