using System;
using System.ComponentModel;
using Foundation;
using ObjCRuntime;

namespace Daldevel.MMTabBar;

/// <summary>
/// The MMTabBarViewDelegate protocol as the binding generator emits it from ApiDefinition.cs (a
/// model class); MMTabBarView.Delegate reads it back from WeakDelegate.
/// </summary>
[Register("MMTabBarViewDelegate", false)]
[Model]
public class MMTabBarViewDelegate : NSObject
{
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    protected MMTabBarViewDelegate(NSObjectFlag t) : base(t)
    {
        IsDirectBinding = false;
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    protected internal MMTabBarViewDelegate(IntPtr handle) : base(handle)
    {
        IsDirectBinding = false;
    }
}
