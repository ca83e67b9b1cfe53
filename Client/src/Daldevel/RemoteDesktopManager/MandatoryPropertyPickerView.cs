/*
 * Native-backed view registered under the picker's name, constructible from a native handle or
 * from a nib coder.
 */
namespace Daldevel.RemoteDesktopManager;

using Foundation;
using ObjCRuntime;

[Register("MandatoryPropertyPickerView")]
public class MandatoryPropertyPickerView : Client.BaseView
{
    public MandatoryPropertyPickerView(NativeHandle handle) : base (handle)
    {
    }

    [Export ("initWithCoder:")]
    public MandatoryPropertyPickerView (NSCoder coder) : base (coder)
    {
    }
}
