using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Logging;
using Daldevel.RemoteDesktopManager.Presenters;

namespace Daldevel.RemoteDesktopManager
{
    [Register("MultiSelectTodoStatusViewController")]
    public class MultiSelectTodoStatusViewController : Client.BaseViewController
    {
        class SelectObject : NSObject
        {
            bool isChecked;

            public SelectObject(string key, TodoStatus? value, bool isChecked = false)
            {
                Key = key;
                Value = value;
                this.isChecked = false;
            }

            [Export("isChecked")]
            public bool IsChecked
            {
                get { return this.isChecked; }
                // Wrapping the assignment in WillChangeValue and DidChangeValue notifies key-value
                // observers, so a bound checkbox updates when code sets this.
                set { WillChangeValue("isChecked"); this.isChecked = value; DidChangeValue("isChecked"); }
            }

            [Export("key")]
            public string Key { get; private set; }

            public TodoStatus? Value { get; private set; }
        }

        SelectObject[] selectObjects;

        Client.HeaderView headerViewOutlet;

        public MultiSelectTodoStatusViewController(IntPtr handle) : base (handle) {}

        [Export("initWithCoder:")]
        public MultiSelectTodoStatusViewController (NSCoder coder) : base (coder) {}

        public MultiSelectTodoStatusViewController(IEnumerable<TodoStatus> selected) : base(Client.Mac.NSHelper.GetEmbeddedControllerName(typeof(MultiSelectTodoStatusView)), NSBundle.MainBundle)
        {
            MultiSelect(selected);
        }

        [Outlet]
        Client.HeaderView headerView
        {
            get { return this.headerViewOutlet; }
            set { this.headerViewOutlet = value; }
        }

        void ReleaseDesignerOutlets ()
        {
            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }
        }
        
        /// <summary>
        /// Rows with a null Value are skipped, though every row built here has one. The result
        /// follows the row order, not the order of the original selection.
        /// </summary>
        public TodoStatus[] Selected => this.SelectObjects.Where(p => p.IsChecked && p.Value.HasValue).Select(p => p.Value.Value).ToArray();

        public new MultiSelectTodoStatusView View => (MultiSelectTodoStatusView)base.View;

        /// <summary>
        /// The array is built once and cached in selectObjects. Sorting uses the enum member name,
        /// not the translated label, so the row order stays the same across languages.
        /// </summary>
        [Export("statuses")]
        SelectObject[] SelectObjects => this.selectObjects = this.selectObjects ?? Enum.GetValues(typeof(TodoStatus)).Cast<TodoStatus>().OrderBy(p => p.ToString()).Select(p => new SelectObject(LocalizationManager.TranslateEnum(p), p, false)).ToArray();

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // headerView must be connected in the nib, or setting its title throws.
            this.headerView.Title = UIResources.FrmMultiSelectTodoStatus_WizardTitle;
            this.headerView.Image = ImageResources.RibbonTodoLarge;
        }
        
        void MultiSelect(IEnumerable<TodoStatus> selection)
        {
            if (selection == null)
                return;

            // ToArray collects the matches before any IsChecked is set. A null selection leaves
            // every row unchecked, and values that no row holds are ignored.
            foreach (var selected in this.SelectObjects.Where(p => p.Value.HasValue && selection.Contains(p.Value.Value)).ToArray())
            {
                selected.IsChecked = true;
            }
        }
    }
}
