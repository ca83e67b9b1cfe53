/*
 * Holds a rack record: its id, name, nested site reference and UHeight count.
 */
namespace Daldevel.RemoteDesktopManager.Business.NetBox
{
    public class Rack
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public NestedObject? Site { get; set; }
        public int UHeight { get; set; }
    }
}
