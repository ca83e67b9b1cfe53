/*
 * Immutable wrapper around a string; ToString returns that string, null included.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
  public class StringTag
  {
    public StringTag(string tag) => Value = tag;

    public string Value
    { get; }

    public override string ToString() => Value;
  }
}
