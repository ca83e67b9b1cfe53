/*
 * Session connection states whose integer values arrive from native code as an NSNumber.
 */
namespace Daldevel.iTerm {
    public enum SessionStatus {
        Connected = 0,
        Disconnected = 1,
    }
}
