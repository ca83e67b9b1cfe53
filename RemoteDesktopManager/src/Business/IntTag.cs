/*
 * Immutable wrapper around an int; ToString gives the number.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
  public class IntTag
  {
    public IntTag(int tag) => Value = tag;

    public int Value
    { get; }

    public override string ToString() => Value.ToString();
  }
}
