using System;
using AppKit;
using System.Linq;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiSelectTodoStatusViewController")]
	public partial class MultiSelectTodoStatusViewController : BaseViewController
	{
		/// <summary>
		/// Null until Statuses is first read.
		/// </summary>
		Item[] _statusList;

		public MultiSelectTodoStatusViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public MultiSelectTodoStatusViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Checks the given statuses before the nib is loaded; this also builds the cached list.
		/// </summary>
		public MultiSelectTodoStatusViewController (System.Collections.Generic.IEnumerable<TodoStatus> selected) : base (nameof(MultiSelectTodoStatusViewController), NSBundle.MainBundle)
		{
			InitSelected (selected);
		}

        public TodoStatus[] Selected
        {
            get
            {
				// Statuses with no value are skipped; for example, if Done and Open are checked,
				// both come back in list order.
				return Statuses.Where(x => x.IsChecked == true && x.Value != null).Select(y => y.Value.Value).ToArray();
            }
        }

        public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmMultiSelectTodoStatus_WizardTitle;
			headerView.Image = ImageResources.RibbonTodoLarge;
		}

        public new MultiSelectTodoStatusView View
        {
            get
            {
                return (MultiSelectTodoStatusView)base.View;
            }
        }

        /// <summary>
        /// Exported so Objective-C key-value coding can reach the list under the key "statuses".
        /// </summary>
        [Export("statuses")]
        Item[] Statuses
        {
            get
            {
                if (_statusList == null)
                {
					// Sorted by enum name and not by translated label, so the displayed order may
					// not be alphabetical in every language.
					_statusList = Enum.GetValues(typeof(TodoStatus)).Cast<TodoStatus>().OrderBy(x => x.ToString()).Select(x => new Item(LocalizationManager.TranslateEnum(x), x, false)).ToArray();
                }
                return _statusList;
            }
        }

        class Item : NSObject
        {
            public Item(string key, TodoStatus? value, bool isChecked = false)
            {
                Key = key;
                Value = value;
                _isChecked = false;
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
                    // Wrapping the change in these notifications lets key-value observers of
                    // "isChecked" see the new value.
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

            public TodoStatus? Value
            {
                get;
                private set;
            }

            bool _isChecked;
        }

		private void InitSelected(System.Collections.Generic.IEnumerable<TodoStatus> selected)
		{
			if (selected == null)
			{
				return;
			}

			// Only items whose status appears in the input are checked, and input values with no
			// matching item are ignored.
			foreach (var item in Statuses.Where(x => x.Value != null && selected.Contains(x.Value.Value)).ToArray())
			{
				item.IsChecked = true;
			}
		}
    }
}
