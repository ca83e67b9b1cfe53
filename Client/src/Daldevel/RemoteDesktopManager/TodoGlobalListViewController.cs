using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TodoGlobalListViewController")]
    public partial class TodoGlobalListViewController : BaseViewController
    {
        bool _viewLoaded;
        NSArray _dateFilters;
        bool _enableBrowse1;
        bool _enableBrowse2;
        bool _enableDatePickers;
        DateTime _endDateTime;
        bool _isUserSupported;
        DateFilter _selectedDateFilter;
        DateTime _beginDateTime;
        /// <summary>
        /// Cached on first read of Statuses; the last element is the "multiple selected" entry,
        /// whose status is null.
        /// </summary>
        StringBoolBoxedValue[] _statuses;
        bool _useDueDate;
        /// <summary>
        /// Cached on first read of UserNames; the last element is the "multiple selected" entry,
        /// whose Guid is Guid.Empty.
        /// </summary>
        StringGuidBoxedValue[] _userNames;
        bool _useStatus;
        /// <summary>
        /// Backing field for the useUserName binding key.
        /// </summary>
        bool _useUseName;

        /// <summary>
        /// Used by the runtime when it wraps an existing native instance.
        /// </summary>
        public TodoGlobalListViewController(IntPtr handle)
            : base(handle)
        { }

        /// <summary>
        /// Used when the controller is unarchived from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public TodoGlobalListViewController(NSCoder coder)
            : base(coder)
        { }

        /// <summary>
        /// Loads the nib of the same name from the main bundle.
        /// </summary>
        public TodoGlobalListViewController()
            : base("TodoGlobalListViewController", NSBundle.MainBundle)
        { }

        [Outlet]
        private AppKit.NSView cvTodoList { get; set; }

        /// <summary>
        /// Runs when the status browse button is clicked, or when SelectedStatusItem is set to the
        /// multi-select entry after the view has loaded.
        /// </summary>
        [Action("butBrowse1_Click:")]
        private void OnButBrowse1Click(Foundation.NSObject sender)
        {
            // The sheet starts from the current multi-selection list.
            var view = new MultiSelectTodoStatusViewController(statusSelector);
            // On cancel the previous multi-selection is kept; on OK it is replaced in full.
            if (DialogHelper.RunSheetForController(view) == DialogResult.OK)
            {
                statusSelector.Clear();
                statusSelector.AddRange(view.Selected);
            }
        }

        [Action("butBrowse2_Click:")]
        private void OnButBrowse2Click(Foundation.NSObject sender)
        {
            var view = new MultiSelectUsersViewController(userNameSelector);
            if (DialogHelper.RunSheetForController(view) == DialogResult.OK)
            {
                userNameSelector.Clear();
                userNameSelector.AddRange(view.Selected);
            }
        }

        [Action("butSearch_Click:")]
        private void OnButSearchClick(Foundation.NSObject sender)
        {
            // Differs from RefreshData only in passing true as the second argument.
            tableViewController.RefreshData(GenerateTodoFilter(), true);
        }

        /// <summary>
        /// Disposes the outlet and nulls it so a later call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (cvTodoList != null)
            {
                cvTodoList.Dispose();
                cvTodoList = null;
            }
        }
        #region Bindings

        [Export("dateFilters")]
        public NSArray DateFilters
        {
            get
            {
                // Builds the enum list once and reuses the same NSArray afterwards.
                return _dateFilters = _dateFilters ?? UIHelper.GetEnumValues<DateFilter>();
            }
        }

        [Export("enableDatePickers")]
        public bool EnableDatePickers
        {
            get { return _enableDatePickers; }
            set
            {
                // Each setter brackets its write with Will/DidChangeValue so bound controls
                // update, and the key string must match the Export name.
                WillChangeValue("enableDatePickers");
                _enableDatePickers = value;
                DidChangeValue("enableDatePickers");
            }
        }

        [Export("isUserSupported")]
        public bool IsUserSupported
        {
            get { return _isUserSupported; }
            set
            {
                WillChangeValue("isUserSupported");
                _isUserSupported = value;
                DidChangeValue("isUserSupported");
            }
        }

        [Export("selectedDateFilter")]
        public EnumValueModel SelectedDateFilter
        {
            // Maps the stored enum back to its matching element of DateFilters; returns null if no
            // element has that integer value.
            get => NSArray.FromArray<EnumValueModel>(DateFilters).FirstOrDefault(IsSelectedDateFilter);

            set
            {
                WillChangeValue("selectedDateFilter");
                // A null or undefined value falls back to DateFilter.All instead of throwing on
                // the cast.
                if (value == null || !Enum.IsDefined(typeof(DateFilter), value.Value))
                {
                    _selectedDateFilter = DateFilter.All;
                }
                else
                {
                    _selectedDateFilter = (DateFilter)value.Value;
                }
                DidChangeValue("selectedDateFilter");
                // Dependent bindings are refreshed only after the new filter is stored, because
                // both derive from _selectedDateFilter.
                Bind_UseCustomDate();
                Bind_EnableDatePickers();
            }
        }

        [Export("useCustomDate")]
        public bool UseCustomDate
        {
            get
            {
                // Computed with no change notification of its own, so dependents must be refreshed
                // by the code that changes _selectedDateFilter.
                return _selectedDateFilter == DateFilter.CustomDate;
            }
        }

        [Export("useDueDate")]
        public bool UseDueDate
        {
            get { return _useDueDate; }
            set
            {
                WillChangeValue("useDueDate");
                _useDueDate = value;
                DidChangeValue("useDueDate");
                // Date pickers depend on both the due-date checkbox and the custom-date choice.
                Bind_EnableDatePickers();
            }
        }

        [Export("useStatus")]
        public bool UseStatus
        {
            get { return _useStatus; }
            set
            {
                WillChangeValue("useStatus");
                _useStatus = value;
                DidChangeValue("useStatus");
                // Re-evaluates browse-button enablement, because it requires the matching checkbox
                // to be on.
                SetControlStates();
            }
        }

        [Export("useUserName")]
        public bool UseUserName
        {
            get
            {
                return _useUseName;
            }
            set
            {
                WillChangeValue("useUserName");
                _useUseName = value;
                DidChangeValue("useUserName");
                SetControlStates();
            }
        }

        public new TodoGlobalListView View
        {
            get { return (TodoGlobalListView)base.View; }
        }

        /// <summary>
        /// Private, yet still visible to bindings through Export.
        /// </summary>
        [Export("enableBrowse1")]
        private bool EnableBrowse1
        {
            get { return _enableBrowse1; }
            set
            {
                WillChangeValue("enableBrowse1");
                _enableBrowse1 = value;
                DidChangeValue("enableBrowse1");
            }
        }

        [Export("enableBrowse2")]
        private bool EnableBrowse2
        {
            get { return _enableBrowse2; }
            set
            {
                WillChangeValue("enableBrowse2");
                _enableBrowse2 = value;
                DidChangeValue("enableBrowse2");
            }
        }

        StringBoolBoxedValue _selectedStatusItem;
        [Export("selectedStatusItem")]
        private StringBoolBoxedValue SelectedStatusItem
        {
            get { return _selectedStatusItem; }
            set
            {
                WillChangeValue("selectedStatusItem");
                _selectedStatusItem = value;
                DidChangeValue("selectedStatusItem");
                // Enablement is recomputed first, so the check below already reflects the new
                // selection.
                SetControlStates();
                if (EnableBrowse1)
                {
                    if (_viewLoaded)
                    {
                        // Picking the multi-select entry opens the sheet at once. For example,
                        // choosing the final entry (status null) with the status checkbox on sets
                        // EnableBrowse1 to true and triggers the browse action.
                        PerformSelector(new ObjCRuntime.Selector("butBrowse1_Click:"), null, 0);
                    }
                }
            }
        }

        StringGuidBoxedValue _selectedUserItem;
        [Export("selectedUserItem")]
        private StringGuidBoxedValue SelectedUserItem
        {
            get { return _selectedUserItem; }
            set
            {
                WillChangeValue("selectedUserItem");
                _selectedUserItem = value;
                DidChangeValue("selectedUserItem");
                SetControlStates();
                if (EnableBrowse2)
                {
                    if (_viewLoaded)
                    {
                        PerformSelector(new ObjCRuntime.Selector("butBrowse2_Click:"), null, 0);
                    }
                }
            }
        }

        [Export("statuses")]
        private StringBoolBoxedValue[] Statuses
        {
            get
            {
                if (_statuses == null)
                {
                    // Items are ordered by the enum identifier, not by the translated label shown
                    // to the user.
                    var res = Enum.GetValues(typeof(TodoStatus)).Cast<TodoStatus>().OrderBy(x => x.ToString())
                                    .Select(x => new StringBoolBoxedValue(LocalizationManager.TranslateEnum(x), x)).ToList();
                    // Appended last, with a null status marking the entry that means "use the
                    // multi-selection".
                    res.Add(new StringBoolBoxedValue(UIResources.lblMultipleSelected, null));
                    _statuses = res.ToArray();
                }
                return _statuses;
            }
        }

        [Export("userNames")]
        private StringGuidBoxedValue[] UserNames
        {
            get
            {
                if (_userNames == null)
                {
                    // Ordered by display name, with each entry pairing that name with the user's
                    // Guid.
                    var res = (from x in UserManager.GetUserNamesForComboBox() orderby x.Key select new StringGuidBoxedValue(x.Key, x.Value))
                                    .ToList();
                    var a = res;
                    // The current-user entry is placed first; its label depends on whether
                    // CurrentUserVariableGuid is Guid.Empty.
                    a.Insert(0, new StringGuidBoxedValue(TodoManager.CurrentUserVariableGuid == Guid.Empty ? "Current user's ID" : "Current user's name", TodoManager.CurrentUserVariableGuid));
                    // Appended last, with Guid.Empty marking the entry that means "use the
                    // multi-selection".
                    a.Add(new StringGuidBoxedValue(UIResources.lblMultipleSelected, Guid.Empty));
                    _userNames = a.ToArray();
                }

                return _userNames;
            }
        }

        #endregion Bindings

        public void RefreshData()
        {
            // Uses false as the second argument, unlike the search button.
            if (tableViewController != null)
            {
                tableViewController.RefreshData(GenerateTodoFilter(), false);
            }
        }

        public override void SaveOptions()
        {
            base.SaveOptions();

            // Keeps the filter as an option object so that it can be stored.
            OptionManager.Options.TodoFilterOption = GenerateTodoFilterOption();
        }

        #region Methods

        /// <summary>
        /// Filled only by the browse sheets and read only when the multi-select entry is chosen.
        /// </summary>
        readonly List<TodoStatus> statusSelector = new List<TodoStatus>();
        readonly List<Guid> userNameSelector = new List<Guid>();
        /// <summary>
        /// Embedded table that receives the generated filters and supplies the auto-refresh flag.
        /// </summary>
        readonly TodoTableViewController tableViewController = new TodoTableViewController();

        public void SetControlStates()
        {
            // Treated as unsupported when there is no security data source.
            IsUserSupported = SecurityManager.SecurityDataSource?.IsUserSupported ?? false;

            // Enabled only when the status checkbox is on and the selected item has no status
            // value, which is the multi-select entry.
            EnableBrowse1 = SelectedStatusItem != null && !SelectedStatusItem.Value.HasValue && UseStatus;
            // Same rule for users, with Guid.Empty marking the multi-select entry and user support
            // required as well.
            EnableBrowse2 = IsUserSupported && SelectedUserItem != null && SelectedUserItem.Value == Guid.Empty && UseUserName;

            tableViewController.SetControlStates();
        }

        void Bind_EnableDatePickers()
        {
            // For example, CustomDate with due date checked gives true, and CustomDate with due
            // date unchecked gives false.
            EnableDatePickers = UseCustomDate && UseDueDate;
        }

        TodoFilter GenerateTodoFilter()
        {
            return GenerateTodoFilterOption().AsTodoFilter();
        }

        /// <summary>
        /// Reads only fields and bound properties, so it can run at any time after construction and
        /// has no side effects on the controller.
        /// </summary>
        TodoFilterOption GenerateTodoFilterOption()
        {
            var filter = new TodoFilterOption();

            #region Due Date

            filter.DueDateFilter = _selectedDateFilter;
            filter.DueDateChecked = _useDueDate;

            // Start and end are copied only for a custom range and are left at their defaults
            // otherwise.
            if (filter.DueDateFilter == DateFilter.CustomDate)
            {
                filter.DueStartDateTime = _beginDateTime;
                filter.DueEndDateTime = _endDateTime;
            }

            #endregion

            #region User

            // The user criterion is active only when user support is also on.
            filter.UserInfoIDChecked = UseUserName && IsUserSupported;
            if (SelectedUserItem != null)
            {
                // A concrete user gives a single-element array. If no item is selected, UserInfoID
                // is left unset.
                if (SelectedUserItem.Value != Guid.Empty)
                {
                    filter.UserInfoID = new[] { SelectedUserItem.Value };
                }
                else
                {
                    // Duplicates are removed; for example, a selection of [a, b, a] becomes [a,
                    // b].
                    filter.UserInfoID = userNameSelector.Distinct().ToArray();
                }
            }

            #endregion

            #region Status

            filter.StatusChecked = UseStatus;
            if (SelectedStatusItem != null)
            {
                // A concrete status gives one element; the null-valued entry means the
                // multi-selection.
                if (SelectedStatusItem.Value.HasValue)
                {
                    filter.Status = new[] { SelectedStatusItem.Value.Value };
                }
                else
                {
                    // The multi-selection is deduplicated the same way as the user list.
                    filter.Status = statusSelector.Distinct().ToArray();
                }
            }

            #endregion

            // The auto-refresh setting comes from the table controller, not from this panel.
            filter.AutoRefreshChecked = tableViewController.AutoRefreshTodo;

            return filter;
        }

        bool IsSelectedDateFilter(EnumValueModel value)
        {
            // Compares the model's integer value with the enum's underlying integer.
            return value.Value == (int)_selectedDateFilter;
        }

        /// <summary>
        /// Wraps a label and a nullable status in an NSObject so bound lists can display it. Only
        /// Key is exported; Value is read from C#.
        /// </summary>
        class StringBoolBoxedValue : NSObject
        {
            public StringBoolBoxedValue(string key, TodoStatus? value)
            {
                Key = key;
                Value = value;
            }

            string _key;

            [Export("key")]
            public string Key
            {
                get { return _key; }
                private set { _key = value; }
            }

            TodoStatus? _value;
            public TodoStatus? Value
            {
                get { return _value; }
                private set { _value = value; }
            }
        }

        /// <summary>
        /// Same wrapper for users, with a Guid value in which Guid.Empty marks the multi-select
        /// entry.
        /// </summary>
        class StringGuidBoxedValue : NSObject
        {
            public StringGuidBoxedValue(string key, Guid value)
            {
                Key = key;
                Value = value;
            }

            string _key;

            [Export("key")]
            public string Key
            {
                get { return _key; }
                private set { _key = value; }
            }

            Guid _value;
            public Guid Value
            {
                get { return _value; }
                private set { _value = value; }
            }
        }

        #endregion Methods
    }
}
