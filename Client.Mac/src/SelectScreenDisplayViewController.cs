/*
 * Shows a DataTable as a selectable list inside a dialog whose OK button is enabled only while at
 * least one row is selected. The data-table constructor wraps the rows in a DataTableModel that is
 * exported under "listModel", and it stores the column descriptions. AwakeFromNib sizes the view,
 * binds each column through ModelBinder, makes a double-click act as OK, and applies the selection
 * mode. Callers may add extra buttons, which reach the dialog through AdditionalDialogControls;
 * Release detaches their handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CoreGraphics;
using Foundation;
using AppKit;
using ObjCRuntime;
using Client;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectScreenDisplayViewController")]
    public class SelectScreenDisplayViewController : BaseViewController
    {
        private const string ListModelKey = "listModel";
        /// <summary>
        /// Set only by the data-table constructor; each entry is bound to tvList in AwakeFromNib.
        /// </summary>
        private readonly ColumnBinding[] _bindings;
        private readonly List<NSButton> _additionalButtons = new List<NSButton>();
        private readonly bool _multiSelect;
        /// <summary>
        /// Read once in AwakeFromNib, so a change made after that call does not resize the view.
        /// </summary>
        private float _width = 600f;

        public SelectScreenDisplayViewController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public SelectScreenDisplayViewController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public SelectScreenDisplayViewController(Core.DataTable values, ColumnBinding[] bindings, bool multiSelect = false) : base("SelectScreenDisplayViewController", NSBundle.MainBundle)
        {
            ListModel = new DataTableModel(values);
            _bindings = bindings;
            // False by default, which leaves the table in single-row selection.
            _multiSelect = multiSelect;
        }

        [Outlet]
        private NSArrayController acList { get; set; }

        [Outlet]
        private NSTableView tvList { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (acList != null)
            {
                acList.Dispose();
                // The outlets are nulled after disposal so no later code touches a disposed native
                // object.
                acList = null;
            }

            if (tvList != null)
            {
                tvList.Dispose();
                tvList = null;
            }
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return _additionalButtons; }
        }

        [Export(ListModelKey)]
        public DataTableModel ListModel { get; set; }

        public new SelectScreenDisplayView View => (SelectScreenDisplayView) base.View;

        public float Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public void AddAdditionalButton(string text, EventHandler clickEvent)
        {
            NSButton button = new NSButton();
            button.Title = text;
            // The handler lives in the button's target and action, which Release clears.
            button.Activated += clickEvent;
            _additionalButtons.Add(button);
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Only the width comes from Width; the height stays as laid out in the nib.
            View.PreferredSize = new CGSize(Width, View.Frame.Height);

            tvList.DoubleClick += (sender, args) =>
            {
                // A double-click with nothing selected does nothing; otherwise it presses OK just
                // as a user click would.
                if (!ArrayUtils.IsNullOrEmpty(acList.SelectedObjects))
                {
                    DialogHost.OKButton.PerformClick(this);
                }
            };
            _bindings.ForEach(bindColumn);

            // The selection count is bound to enabled: a count of 0 disables OK, and any positive
            // count enables it.
            DialogHost.OKButton.Bind("enabled".ToNSString(), acList, "selectedObjects.@count", new NSDictionary());
            tvList.AllowsMultipleSelection = _multiSelect;
        }

        public void Close()
        {
            DialogHost.Close();
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            // Handlers are detached only after the base class agrees to release.
            foreach (NSButton button in _additionalButtons)
            {
                RemoveNSButtonEventHandlers(button);
            }
            return true;
        }

        private static void RemoveNSButtonEventHandlers(NSButton button)
        {
            // This clears the button's target and action, which hold the Activated handlers,
            // because the handlers were attached by callers and cannot be removed by reference.
            button.Target = null;
            button.Action = null;
        }

        private void bindColumn(ColumnBinding detail)
        {
            // Each column is bound to the array controller that holds the selection, which the OK
            // binding also reads.
            ModelBinder.BindColumn(tvList, acList, detail);
        }
    }
}
