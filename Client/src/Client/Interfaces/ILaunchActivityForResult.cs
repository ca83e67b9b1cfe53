using Android.Content;

namespace Client.Interfaces;

/// <summary>
/// Lets callers start an activity and receive its result under the given request code.
/// </summary>
public interface ILaunchActivityForResult
{
    void LaunchActivityForResult(Intent intent, int code);
}
