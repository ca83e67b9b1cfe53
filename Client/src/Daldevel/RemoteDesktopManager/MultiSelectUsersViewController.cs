/*
 * Lists user names as checkable items and returns the Guids of the checked users. The item list is
 * fetched from UserManager on first read, sorted by name, and then cached, so later changes to the
 * user list do not appear in an open controller. The constructor checks the preselected Guids on
 * those cached items, and Selected reads the check states back later. Check-state changes send
 * key-value notifications for observers of "isChecked".
 */
using System;
using AppKit;
using System.Linq;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiSelectUsersViewController")]
	public partial class MultiSelectUsersViewController : BaseViewController
	{
		/// <summary>
		/// Null until userNames is first read.
		/// </summary>
		Item[] _items;

		public MultiSelectUsersViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public MultiSelectUsersViewController (NSCoder coder) : base (coder)
		{
		}

        /// <summary>
        /// Loads the nib named after this class and checks the given users; a null set leaves every
        /// user unchecked.
        /// </summary>
        public MultiSelectUsersViewController(System.Collections.Generic.IEnumerable<Guid> selected) : base(nameof(MultiSelectUsersViewController), NSBundle.MainBundle)
        {
            InitSelectedUsers(selected);
        }

		public override void AwakeFromNib()
		{
            base.AwakeFromNib();

			headerVIew.Title = UIResources.FrmMultiSelectUsers_WizardTitle;
			headerVIew.Image = ImageResources.RibbonUsersLarge;
		}

        public Guid[] Selected
        {
            get
            {
                // Returns the checked users' Guids in the same name order as the list, for example
                // two checked users give a two-element array.
                return userNames.Where(x => x.IsChecked == true).Select(y => y.Value).ToArray();
            }
        }

        public new MultiSelectUsersView View
        {
            get
            {
                return (MultiSelectUsersView)base.View;
            }
        }

        /// <summary>
        /// Exported so Objective-C key-value coding can reach the list under the key "userNames".
        /// </summary>
        [Export("userNames")]
        Item[] userNames
        {
            get
            {
                if (_items == null)
                {
                    // Each key becomes the displayed name and each value the user's Guid; names
                    // that sort equal keep their relative order.
                    _items = UserManager.GetUserNamesForComboBox().OrderBy(x => x.Key).Select(x => new Item(x.Key, x.Value, false)).ToArray();
                }

                return _items;
            }
        }

        class Item : NSObject
        {
            public Item(string key, Guid value, bool isChecked = false)
            {
                Key = key;
                Value = value;
                _isChecked = isChecked;
            }

            [Export("isChecked")]
            public bool IsChecked
            {
                get
                {
                    return _isChecked;
                }
                set
                {
                    // The notifications let observers of "isChecked" pick up the new state.
                    WillChangeValue("isChecked");
                    _isChecked = value;
                    DidChangeValue("isChecked");
                }
            }

            [Export("key")]
            public string Key
            {
                get;
                private set;
            }

            public Guid Value
            {
                get;
                private set;
            }

            bool _isChecked;
        }

        void InitSelectedUsers(System.Collections.Generic.IEnumerable<Guid> selected)
        {
            if (selected == null)
            {
                return;
            }

            // Contains runs once for each user, so a large selected sequence that is not a set
            // costs one scan for every user.
            foreach (var item in userNames.Where(x => selected.Contains(x.Value)).ToArray())
            {
                item.IsChecked = true;
            }
        }
    }
}
