/*
 * A contract for a terminal that accepts raw input bytes as NSData.
 */
namespace Client
{
    public interface IBroadcastableTerminal
    {
        void SendInput(Foundation.NSData data);
    }
}
