/*
 * Lists users as checkable rows and returns the identifiers of the checked ones. Rows come from
 * UserManager's combo-box list, each pairing a Guid with a display name. They are sorted by name,
 * cached on first access, and exposed to Objective-C under the key userNames. Passing a selection
 * to the constructor checks the rows whose Guid is in it, and Selected collects the checked Guids.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Logging;

namespace Daldevel.RemoteDesktopManager
{
    [Register("MultiSelectUsersViewController")]
    public class MultiSelectUsersViewController : Client.BaseViewController
    {
        class SelectObject : NSObject
        {
            bool isChecked;

            public SelectObject(string key, Guid value, bool isChecked = false)
            {
                Key = key;
                Value = value;
                this.isChecked = isChecked;
            }

            [Export("isChecked")]
            public bool IsChecked
            {
                get { return this.isChecked; }
                set { WillChangeValue("isChecked"); this.isChecked = value; DidChangeValue("isChecked"); }
            }

            [Export("key")]
            public string Key { get; private set; }

            public Guid Value { get; private set; }
        }

        SelectObject[] selectObjects;
        
        Client.HeaderView headerViewOutlet;
        
        public MultiSelectUsersViewController(IntPtr handle) : base (handle) {}

        [Export("initWithCoder:")]
        public MultiSelectUsersViewController (NSCoder coder) : base (coder) {}
        
        public MultiSelectUsersViewController(IEnumerable<Guid> selected) : base(Client.Mac.NSHelper.GetEmbeddedControllerName(typeof(MultiSelectUsersView)), NSBundle.MainBundle)
        {
            MultiSelect(selected);
        }

        [Outlet]
        Client.HeaderView headerVIew
        {
            get { return this.headerViewOutlet; }
            set { this.headerViewOutlet = value; }
        }

        void ReleaseDesignerOutlets()
        {
            if (this.headerVIew != null)
            {
                this.headerVIew.Dispose();
                this.headerVIew = null;
            }
        }

        /// <summary>
        /// The order follows the name sort, not the order of the selection that was passed in.
        /// </summary>
        public Guid[] Selected => this.SelectObjects.Where(p => p.IsChecked).Select(p => p.Value).ToArray();

        public new MultiSelectUsersView View => (MultiSelectUsersView)base.View;
        
        [Export("userNames")]
        SelectObject[] SelectObjects => this.selectObjects = this.selectObjects ?? UserManager.GetUserNamesForComboBox().OrderBy(p => p.Value).Select(p => new SelectObject(p.Value, p.Key, false)).ToArray();

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // headerVIew must be connected in the nib, or setting its title throws.
            this.headerVIew.Title = UIResources.FrmMultiSelectUsers_WizardTitle;
            this.headerVIew.Image = ImageResources.RibbonUsersLarge;
        }
        
        void MultiSelect(IEnumerable<Guid> selection)
        {
            if (selection == null)
                return;

            // Guids that are not in the user list are ignored, and a Guid repeated in the
            // selection still checks its row only once.
            foreach (var selected in this.SelectObjects.Where(p => selection.Contains(p.Value)).ToArray())
            {
                selected.IsChecked = true;
            }
        }
    }
}
