/*
 * Byte-sized enum naming three caching modes; Cached is the default.
 */
namespace dorvatra.framework
{
  public enum DeductionType : byte
  {
    Cached,
    CachedInBuffer,
    CachedInSameBuffer
  }
}
