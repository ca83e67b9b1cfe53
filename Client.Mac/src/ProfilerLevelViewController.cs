/*
 * Lets the user choose a combination of ProfilerLevel flags. Each distinct enum value becomes a
 * view model whose "activated" key reads and writes that value's bits in the controller's shared
 * ProfilerLevel. The items go into an array controller sorted by translated name, and the result
 * is read back through the ProfilerLevel property.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("ProfilerLevelView")]
    public class ProfilerLevelView : BaseView
    {
        public ProfilerLevelView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public ProfilerLevelView(NSCoder coder) : base(coder)
        {

        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("ProfilerLevelViewController")]
    public class ProfilerLevelViewController : BaseViewController
    {
        /// <summary>
        /// Wraps one enum value and its display name, and keeps the controller so that every item
        /// reads and writes the same flag field.
        /// </summary>
        class ProfilerLevelViewModel : NSObject
        {
            private readonly ProfilerLevelViewController _controller;
            private readonly ProfilerLevel _value;
            string _name;
            public ProfilerLevelViewModel(string name, ProfilerLevel value, ProfilerLevelViewController controller)
            {
                _name = name;
                _value = value;
                _controller = controller;
            }

            [Export("name")]
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    WillChangeValue("name");
                    _name = value;
                    DidChangeValue("name");
                }
            }

            [Export("activated")]
            public bool Activated
            {
                get
                {
                    // True only when all bits of Value are set. With Value 0b0110 and level 0b0100
                    // the result is false. A Value of zero always reads as true.
                    return (_controller.ProfilerLevel & Value) == Value;
                }
                set {
                    WillChangeValue("activated");
                    // Setting ORs Value's bits in, and clearing removes all of them. Clearing
                    // 0b0011 from 0b0111 leaves 0b0100, which also changes other items that share
                    // those bits.
                    if (value)
                        _controller.ProfilerLevel |= Value;
                    else
                        _controller.ProfilerLevel &= ~Value;
                    DidChangeValue("activated");
                }
            }

            public ProfilerLevel Value
            {
                get { return _value; }
            }
        }


        HeaderView __hvHeaderView;
        ProfilerLevel _profilerLevel;
        NSArrayController __acProfilerLevels;


        public ProfilerLevelViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public ProfilerLevelViewController(NSCoder coder) : base(coder)
        {
        }

        public ProfilerLevelViewController() : base("ProfilerLevelViewController", NSBundle.MainBundle)
        {
        }

        [Outlet]
        NSArrayController acProfilerLevels
        {
            get { return __acProfilerLevels; }
            set { __acProfilerLevels = value; }
        }

        [Outlet]
        HeaderView hvHeaderView
        {
            get { return __hvHeaderView; }
            set { __hvHeaderView = value; }
        }

        void ReleaseDesignerOutlets()
        {
            if (acProfilerLevels != null)
            {
                acProfilerLevels.Dispose();
                acProfilerLevels = null;
            }
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        /// <summary>
        /// A plain property with no change notifications. Items write it directly, and callers read
        /// the final combination from it.
        /// </summary>
        public ProfilerLevel ProfilerLevel
        {
            get { return this._profilerLevel; }
            set { this._profilerLevel = value; }
        }

        public new ProfilerLevelView View
        {
            get
            {
                return (ProfilerLevelView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeaderView.Title = UIResources.FrmDebugLevel_WizardTitle;

            // Sorts items by display name with caseInsensitiveCompare:, so "alpha" and "Beta" sort
            // alphabetically regardless of case.
            this.acProfilerLevels.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("name", true, new ObjCRuntime.Selector("caseInsensitiveCompare:")) };

            // Enum.GetValues lists aliased members once per name, and Distinct keeps one item per
            // numeric value.
            var items = ((ProfilerLevel[])Enum.GetValues(typeof(ProfilerLevel)))
                .Distinct()
                .Select(u => new ProfilerLevelViewModel(LocalizationManager.TranslateEnum(u), u, this));
            acProfilerLevels.AddObjects(NSArray.FromNSObjects(items.ToArray()));
        }
    }
}
