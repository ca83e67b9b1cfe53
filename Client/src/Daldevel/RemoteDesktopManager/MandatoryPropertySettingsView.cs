/*
 * Native-backed view registered under the settings name, constructible from a native handle or
 * from a nib coder.
 */
namespace Daldevel.RemoteDesktopManager;

using Foundation;
using ObjCRuntime;

[Register("MandatoryPropertySettingsView")]
public class MandatoryPropertySettingsView : Client.BaseView
{
    public MandatoryPropertySettingsView(NativeHandle handle) : base (handle)
    {
    }

    [Export ("initWithCoder:")]
    public MandatoryPropertySettingsView (NSCoder coder) : base (coder)
    {
    }
}
