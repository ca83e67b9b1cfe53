using System;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Base of the pages of an entry's local override editor: the host hands each page the override through the
    /// "connectionOverride" binding, and the page edits it through ConnectionOverrideModel.
    /// </summary>
    public class BaseOverrideController : BaseViewController
    {
        private BaseConnectionOverride connectionOverride;
        private BaseConnectionOverrideModel connectionOverrideModel;

        public BaseOverrideController(IntPtr handle) : base(handle)
        {
        }

        public BaseOverrideController(NSCoder coder) : base(coder)
        {
        }

        public BaseOverrideController(string nibName) : base(nibName, NSBundle.MainBundle)
        {
        }

        [Export("connectionOverride")]
        public BaseConnectionOverride ConnectionOverride
        {
            get => connectionOverride;
            set
            {
                WillChangeValue("connectionOverride");
                connectionOverride = value;
                DidChangeValue("connectionOverride");
                ConnectionOverrideModel = value == null ? null : new BaseConnectionOverrideModel(value);
            }
        }

        [Export("connectionOverrideModel")]
        public BaseConnectionOverrideModel ConnectionOverrideModel
        {
            get => connectionOverrideModel;
            set
            {
                WillChangeValue("connectionOverrideModel");
                connectionOverrideModel = value;
                DidChangeValue("connectionOverrideModel");
            }
        }
    }
}
