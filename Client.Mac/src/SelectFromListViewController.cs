using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Modal list picker: shows a DataTable's rows in a table with one column per binding; the
    /// chosen row is read from ListModel.CurrentRow after the dialog ends with OK.
    /// </summary>
    [Register("SelectFromListViewController")]
    public class SelectFromListViewController : BaseViewController
    {
        private const string ListModelKey = "listModel";
        private readonly Core.DataTable _table;
        private readonly ColumnBinding[] _bindings;
        private readonly bool _multiSelect;
        private readonly List<NSControl> _additionalControls = new List<NSControl>();
        private NSArrayController acList;
        private NSTableView tvList;

        public SelectFromListViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectFromListViewController(NSCoder coder) : base(coder)
        {
        }

        public SelectFromListViewController(Core.DataTable values, ColumnBinding[] bindings, bool multiSelect = false)
        {
            _table = values;
            _bindings = bindings ?? new ColumnBinding[0];
            _multiSelect = multiSelect;
            ListModel = new DataTableModel(values);
        }

        public SelectFromListViewController(ConnectionEngine engine, Core.DataTable values, ColumnBinding[] bindings, bool multiSelect = false)
            : this(values, bindings, multiSelect)
        {
            Engine = engine;
        }

        /// <summary>
        /// Exported so the table's array controller binds to the model by key.
        /// </summary>
        [Export(ListModelKey)]
        public DataTableModel ListModel { get; private set; }

        public float Width { get; set; } = 600f;

        public override IEnumerable<NSControl> AdditionalDialogControls => _additionalControls;

        public NSButton OkButton => DialogHost?.OKButton;

        public override void LoadView()
        {
            LoadView(new CGRect(0, 0, Width, 300));

            // Rows added to the table after construction are shown too.
            ListModel.Load(_table);
            acList = new NSArrayController();
            acList.Bind("contentArray", ListModel, ListModel.Key, null);
            acList.Bind(BaseArrayModel.KEY_SELECTION_INDEXES, ListModel, BaseArrayModel.KEY_SELECTION_INDEXES, null);

            tvList = new NSTableView { AllowsMultipleSelection = _multiSelect };
            foreach (var binding in _bindings)
            {
                ModelBinder.BindColumn(tvList, acList, binding);
            }

            tvList.DoubleClick += (sender, args) =>
            {
                // A double-click on a selected row confirms the dialog; one on empty space does nothing.
                if (ListModel.SelectionIndexes.Count > 0)
                {
                    OkButton?.PerformClick(this);
                }
            };

            var scroll = new NSScrollView(View.Bounds)
            {
                DocumentView = tvList,
                HasVerticalScroller = true,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
            };
            View.AddSubview(scroll);
        }

        /// <summary>
        /// A checkbox shown beside the dialog's buttons; the caller reads its State after the dialog.
        /// </summary>
        public NSButton AddAdditionalCheckBox(string text, bool isChecked)
        {
            var checkBox = new NSButton { Title = text };
            checkBox.SetButtonType(NSButtonType.Switch);
            checkBox.State = isChecked ? NSCellStateValue.On : NSCellStateValue.Off;
            _additionalControls.Add(checkBox);
            return checkBox;
        }

        public void AddAdditionalButton(string text, EventHandler clickEvent)
        {
            var button = new NSButton { Title = text };
            button.Activated += clickEvent;
            _additionalControls.Add(button);
        }

        public void SelectNone()
        {
            ListModel.SelectionIndexes = new NSIndexSet();
        }

        public void Close()
        {
            DialogHost?.Close();
        }
    }
}
