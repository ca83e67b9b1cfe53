/*
 * Registers the native view class IntelAMTGeneralTabView, the type the General tab controller
 * casts its View to, with only the handle and coder constructors BaseView needs.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IntelAMTGeneralTabView")]
    public class IntelAMTGeneralTabView : BaseView
    {
        #region Constructors

        public IntelAMTGeneralTabView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IntelAMTGeneralTabView(NSCoder coder)
            : base(coder)
        {
        }

        #endregion
    }
}
