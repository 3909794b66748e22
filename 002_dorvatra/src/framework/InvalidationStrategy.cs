/*
 * Byte-sized enum: invalidate always, or only when the value changed; Always is the default.
 */
namespace dorvatra.framework
{
  public enum InvalidationStrategy : byte
  {
    Always,
    OnlyIfValueChanged
  }
}
