using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(TodoGlobalListViewController))]
    public class TodoGlobalListViewController : BaseViewController
    {
        /// <summary>
        /// False while AwakeFromNib restores saved options, so assigning SelectedStatusItem or
        /// SelectedUserItem there does not pop up a multi-select sheet; set true once restoring is
        /// done.
        /// </summary>
        private bool uiEventsEnabled;
        /// <summary>
        /// Filled lazily by DateFilters and reused afterwards.
        /// </summary>
        private NSArray dateFilters;
        
        private bool enableBrowse1;
        private bool enableBrowse2;
        private bool enableDatePickers;
        private DateTime endDateTime;
        private bool isUserSupported;
        
        private DateFilter selectedDateFilter;
        /// <summary>
        /// Statuses picked in the multi-select sheet; ToTodoFilterOption uses them only when the
        /// chosen status item has a null Value.
        /// </summary>
        private readonly System.Collections.Generic.List<TodoStatus> selectedStatus = new System.Collections.Generic.List<TodoStatus>();
        private StatusItem selectedStatusItem;
        /// <summary>
        /// Users picked in the multi-select sheet; ToTodoFilterOption uses them only when the
        /// chosen user item's Value is Guid.Empty.
        /// </summary>
        private readonly System.Collections.Generic.List<Guid> selectedUsers = new System.Collections.Generic.List<Guid>();
        private UserItem selectedUserItem;
        private DateTime startDateTime;
        private StatusItem[] statuses;
        private UserItem[] userNames;
        private bool useDueDate;
        private bool useStatus;
        private bool useUserName;
        
        /// <summary>
        /// Created with this controller; its view is placed inside cvTodoList in AwakeFromNib and
        /// it receives every filter this controller builds.
        /// </summary>
        private readonly TodoTableViewController todoTableViewController = new TodoTableViewController();
        
        #region Constructors
        
        public TodoGlobalListViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TodoGlobalListViewController(NSCoder coder) : base(coder)
        {
        }
        
        public TodoGlobalListViewController() : base(nameof(TodoGlobalListViewController), NSBundle.MainBundle)
        {
        }
        #endregion

        [Outlet]
        private NSView cvTodoList { get; set; }

        [Action("butBrowse1_Click:")]
        private void butBrowse1_Click(NSObject sender)
        {
            // The sheet is seeded with the current picks; on OK the readonly list is refilled in
            // place, while any other result keeps the previous selection.
            var controller = new MultiSelectTodoStatusViewController(selectedStatus);
            if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
            {
                selectedStatus.Clear();
                selectedStatus.AddRange(controller.Selected);
            }
        }

        [Action("butBrowse2_Click:")]
        private void butBrowse2_Click(NSObject sender)
        {
            var controller = new MultiSelectUsersViewController(selectedUsers);
            if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
            {
                selectedUsers.Clear();
                selectedUsers.AddRange(controller.Selected);
            }
        }

        [Action("butSearch_Click:")]
        private void butSearch_Click(NSObject sender)
        {
            // The filter is rebuilt from the current fields on each click, so changing a filter
            // control alone does not reload the table; this call passes true where RefreshData
            // passes false.
            todoTableViewController.RefreshData(ToTodoFilter(), true);
        }
        
        /// <summary>
        /// Releases the outlet view and nulls it, so a second call does nothing.
        /// </summary>
        private void DisposeStuffs()
        {
            if (cvTodoList != null)
            {
                cvTodoList.Dispose();
                cvTodoList = null;
            }
        }

        [Export("dateFilters")]
        public NSArray DateFilters
        {
            // The enum values are built once as an NSArray of EnumValueModel for the date-filter
            // popup binding.
            get { return dateFilters ?? (dateFilters = UIHelper.GetEnumValues<DateFilter>()); }
        }
        
        [Export("enableDatePickers")]
        public bool EnableDatePickers
        {
            get { return enableDatePickers; }
            set
            {
                WillChangeValue("enableDatePickers");
                
                enableDatePickers = value;
                
                DidChangeValue("enableDatePickers");
            }
        }
        
        [Export("endDateTime")]
        public NSDate EndDateTime
        {
            get { return endDateTime.ToNSDate(); }
            set
            {
                WillChangeValue("endDateTime");
                
                endDateTime = value.ToDateTime();
                
                DidChangeValue("endDateTime");
            }
        }
        
        [Export("isUserSupported")]
        public bool IsUserSupported
        {
            get { return isUserSupported; }
            set
            {
                WillChangeValue("isUserSupported");
                
                isUserSupported = value;
                
                DidChangeValue("isUserSupported");
            }
        }
        
        [Export("selectedDateFilter")]
        public EnumValueModel SelectedDateFilter
        {
            // Maps the stored enum back to its matching model; yields null when no entry has that
            // value.
            get { return DateFilters.ToManagedArray<EnumValueModel>().FirstOrDefault(s => s.Value == (int)selectedDateFilter); }
            set
            {
                WillChangeValue("selectedDateFilter");
                
                // A null model or an undefined number falls back to DateFilter.All; for example a
                // value of 999 stores All. The preset range is then written into the pickers and
                // their enablement is recomputed.
                selectedDateFilter = value != null && Enum.IsDefined(typeof(DateFilter), value.Value)
                    ? selectedDateFilter = (DateFilter) value.Value
                    : DateFilter.All;
                
                DidChangeValue("selectedDateFilter");

                SetCustomDatePicker();
                
                SetDatePickersStates();
            }
        }
        
        [Export("startDateTime")]
        public NSDate StartDateTime
        {
            get { return startDateTime.ToNSDate(); }
            set
            {
                WillChangeValue("startDateTime");
                
                startDateTime = value.ToDateTime();
                
                DidChangeValue("startDateTime");
            }
        }
        
        [Export("useCustomDate")]
        public bool UseCustomDate
        {
            // Derived from selectedDateFilter with no change notification of its own.
            get { return selectedDateFilter == DateFilter.Custom; }
        }
        
        [Export("useDueDate")]
        public bool UseDueDate
        {
            get { return useDueDate; }
            set
            {
                WillChangeValue("useDueDate");
                
                useDueDate = value;
                
                DidChangeValue("useDueDate");
                
                // Picker enablement depends on both this flag and the date filter, so it is
                // recomputed after each change.
                SetDatePickersStates();
            }
        }
        
        [Export("useStatus")]
        public bool UseStatus
        {
            get { return useStatus; }
            set
            {
                WillChangeValue("useStatus");
                
                useStatus = value;
                
                DidChangeValue("useStatus");

                // The status checkbox decides whether the status browse button can be enabled.
                SetControlStates();
            }
        }
        
        [Export("useUserName")]
        public bool UseUserName
        {
            get { return useUserName; }
            set
            {
                WillChangeValue("useUserName");
                
                useUserName = value;
                
                DidChangeValue("useUserName");
                
                // The user checkbox decides whether the user browse button can be enabled.
                SetControlStates();
            }
        }
        
        /// <summary>
        /// An explicit cast, so it throws InvalidCastException if the loaded view is of another
        /// type.
        /// </summary>
        public new TodoGlobalListView View
        {
            get { return (TodoGlobalListView)base.View; }
        }
        
        [Export("enableBrowse1")]
        private bool EnableBrowse1
        {
            get { return enableBrowse1; }
            set
            {
                // nameof on the field gives "enableBrowse1", the same key as the Export name.
                WillChangeValue(nameof(enableBrowse1));
                
                enableBrowse1 = value;
                
                DidChangeValue(nameof(enableBrowse1));
            }
        }
        
        [Export("enableBrowse2")]
        private bool EnableBrowse2
        {
            get { return enableBrowse2; }
            set
            {
                WillChangeValue(nameof(enableBrowse2));
                
                enableBrowse2 = value;
                
                DidChangeValue(nameof(enableBrowse2));
            }
        }
        
        [Export("selectedStatusItem")]
        private StatusItem SelectedStatusItem
        {
            get { return selectedStatusItem; }
            set
            {
                WillChangeValue(nameof(selectedStatusItem));
                
                selectedStatusItem = value;
                
                DidChangeValue(nameof(selectedStatusItem));
                
                SetControlStates();
                
                // Browse1 is enabled only when the "multiple selected" entry is chosen and status
                // filtering is on, so picking that entry opens the sheet; PerformSelector with
                // delay 0 runs it on a later run-loop pass, after this setter returns.
                if (EnableBrowse1 && this.uiEventsEnabled)
                {
                    PerformSelector(new ObjCRuntime.Selector("butBrowse1_Click:"), null, 0);
                }
            }
        }
        
        [Export("selectedUserItem")]
        private UserItem SelectedUserItem
        {
            get { return selectedUserItem; }
            set
            {
                WillChangeValue(nameof(selectedUserItem));
                
                selectedUserItem = value;
                
                DidChangeValue(nameof(selectedUserItem));
                
                SetControlStates();
                
                if (EnableBrowse2 && this.uiEventsEnabled)
                {
                    PerformSelector(new ObjCRuntime.Selector("butBrowse2_Click:"), null, 0);
                }
            }
        }
        
        [Export("statuses")]
        private StatusItem[] StatusItems
        {
            get
            {
                if (this.statuses == null)
                {
                    // Sorted by enum name, not by translated text; the "multiple selected" entry
                    // with a null Value is then appended last.
                    var states = Enum.GetValues(typeof(TodoStatus)).Cast<TodoStatus>().OrderBy(t => t.ToString())
                        .Select(s => new StatusItem(LocalizationManager.TranslateEnum(s), s)).ToList();
                    
                    states.Add(new StatusItem(UIResources.lblMultipleSelected, null));
                    this.statuses = states.ToArray();
                }
                
                return this.statuses;
            }
        }
        
        [Export("userNames")]
        private UserItem[] UserNames
        {
            get
            {
                if (this.userNames == null)
                {
                    var userItems = UserManager.GetUserNamesForComboBox().OrderBy(u => u.Value).Select(user => new UserItem(user.Value, user.Key)).ToList();
                    userItems.Insert(0, new UserItem("My Name", TodoManager.CurrentUserVariableGuid));
                    userItems.Add(new UserItem(UIResources.lblMultipleSelected, Guid.Empty));

                    this.userNames = userItems.ToArray();
                }

                return this.userNames;
            }
        }
        #region Event Overrides
        #region UIViewController

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.uiEventsEnabled = false;

            // Sizes the embedded table view to the container before adding it.
            this.todoTableViewController.View.Frame = cvTodoList.Frame;
            cvTodoList.AddSubview(todoTableViewController.View);

            EnumValueModel[] dates = DateFilters.ToManagedArray<EnumValueModel>();

            // Set before SelectedDateFilter so that setter's picker-state update sees the saved
            // checkbox value.
            UseDueDate = OptionManager.Options.TodoFilterOption.DueDateChecked;
            // A saved filter missing from the list gives null, which the setter turns into All.
            SelectedDateFilter = dates.FirstOrDefault(d => d.Value == (int)OptionManager.Options.TodoFilterOption.DueDateFilter);
            if (OptionManager.Options.TodoFilterOption.DueDateChecked || OptionManager.Options.TodoFilterOption.DueDateFilter == DateFilter.Custom)
            {
                // Missing saved dates fall back to the current time. These override the preset
                // range set just above, and only when the due-date filter was enabled or Custom was saved.
                StartDateTime = (OptionManager.Options.TodoFilterOption.DueStartDateTime ?? DateTime.Now).ToNSDate();
                EndDateTime = (OptionManager.Options.TodoFilterOption.DueEndDateTime ?? DateTime.Now).ToNSDate();
            }


            UseUserName = OptionManager.Options.TodoFilterOption.UserInfoIDChecked;
            
            // Initialize the user.
            SelectedUserItem = null;
            // With no saved user IDs the user combo stays empty and selectedUsers keeps its
            // contents.
            if (!ArrayUtils.IsNullOrEmpty(OptionManager.Options.TodoFilterOption.UserInfoID))
            {
                this.selectedUsers.Clear();
                
                if (OptionManager.Options.TodoFilterOption.UserInfoID.Length > 1)
                {
                    // More than one saved ID selects the Guid.Empty entry and copies every ID into
                    // selectedUsers; for example two saved IDs give the multiple entry plus both
                    // IDs.
                    SelectedUserItem = this.userNames.Where(u => u.Value == Guid.Empty).FirstOrDefault();
                    selectedUsers.AddRange(OptionManager.Options.TodoFilterOption.UserInfoID);
                }
                else
                {
                    // A single ID selects its matching entry, or null if that user is not in the
                    // list.
                    SelectedUserItem = this.userNames.Where(u => u.Value == OptionManager.Options.TodoFilterOption.UserInfoID[0]).FirstOrDefault();
                }
            }


            UseStatus = OptionManager.Options.TodoFilterOption.StatusChecked;

            // Initialize the status.
            if (!ArrayUtils.IsNullOrEmpty(OptionManager.Options.TodoFilterOption.Status))
            {
                this.selectedStatus.Clear();

                if (OptionManager.Options.TodoFilterOption.Status.Length > 1)
                {
                    // More than one saved status selects the null-valued "multiple selected" entry
                    // and keeps all of them in selectedStatus.
                    SelectedStatusItem = this.statuses.Where(s => s.Value == null).FirstOrDefault();
                    selectedStatus.AddRange(OptionManager.Options.TodoFilterOption.Status);
                }
                else
                {
                    // A single saved status selects its own entry.
                    SelectedStatusItem = this.statuses.Where(s => s.Value == OptionManager.Options.TodoFilterOption.Status[0]).FirstOrDefault();
                }
            }
            
            // Initialize the custom date pickers.
            SetCustomDatePicker();
            
            // From here on, picking the "multiple selected" entry in either combo box opens its
            // sheet.
            this.uiEventsEnabled = true;
            
            // Deferred through PerformSelector with delay 0, so the first load starts on a later
            // run-loop pass.
            PerformSelector(new ObjCRuntime.Selector("RefreshData"), null, 0);
        }
        
        [Export("RefreshData")]
        public void RefreshData()
        {
            if (todoTableViewController != null)
            {
                todoTableViewController.RefreshData(ToTodoFilter(), false);
            }
        }
        
        public override void SaveOptions()
        {
            base.SaveOptions();

            // Stores the current control state, including changes not yet applied with Search.
            OptionManager.Options.TodoFilterOption = ToTodoFilterOption();
        }
        #endregion
        #endregion
        
        #region Overrides
        public void SetControlStates()
        {
            // User controls need a security data source that reports user support.
            IsUserSupported = SecurityManager.SecurityDataSource != null && SecurityManager.SecurityDataSource.IsUserSupported;            
            // A status item with a null Value is the "multiple selected" entry.
            EnableBrowse1 = this.selectedStatusItem != null && this.selectedStatusItem.Value == null && this.useStatus;
            // Guid.Empty marks the "multiple selected" user entry; isUserSupported must already be
            // set above.
            EnableBrowse2 = this.isUserSupported && this.selectedUserItem != null && this.selectedUserItem.Value == Guid.Empty && this.useUserName;
            
            if (this.todoTableViewController != null)
            {
                this.todoTableViewController.SetControlStates();
            }
        }
        
        private void SetDatePickersStates()
        {
            // Pickers are editable only for a Custom range with due-date filtering turned on.
            EnableDatePickers = UseCustomDate && UseDueDate;
        }
        
        
        
        private TodoFilter ToTodoFilter()
        {
            return ToTodoFilterOption().AsTodoFilter();
        }
        
        private TodoFilterOption ToTodoFilterOption()
        {
            var filter = new TodoFilterOption
            {
                DueDateFilter = selectedDateFilter,
                DueDateChecked = useDueDate,
            };
            
            // Dates are stored only for Custom; other filters leave them unset.
            if (filter.DueDateFilter == DateFilter.Custom)
            {
                filter.DueStartDateTime = startDateTime;
                filter.DueEndDateTime = endDateTime;
            }
            
            // User filtering counts as checked only when the data source supports users.
            filter.UserInfoIDChecked = useUserName && isUserSupported;

            if (selectedUserItem != null)
            {
                if (selectedUserItem.Value != Guid.Empty)
                {
                    filter.UserInfoID = new[] { selectedUserItem.Value };
                }
                else
                {
                    // Distinct drops repeated IDs; with nothing picked the array is empty. When no
                    // user item is chosen, UserInfoID is left unset.
                    filter.UserInfoID = selectedUsers.Distinct().ToArray();
                }
            }
            
            filter.StatusChecked = useStatus;

            if (this.selectedStatusItem != null)
            {
                if (this.selectedStatusItem.Value != null)
                {
                    // A single concrete status becomes a one-element array.
                    filter.Status = new[] { this.selectedStatusItem.Value.Value };
                }
                else
                {
                    // Distinct drops repeated statuses; with nothing picked the array is empty.
                    filter.Status = selectedStatus.Distinct().ToArray();
                }
            }

            // The auto-refresh flag is read from the table controller and saved with the filter.
            filter.AutoRefreshChecked = todoTableViewController.AutoRefreshTodo;
            
            return filter;
        }
        
        #endregion
        #region Internal
        /// <summary>
        /// Set the date pickers to the range of the selected filter, unless it is custom.
        /// </summary>
        private void SetCustomDatePicker()
        {
            // Custom keeps the dates the user entered in the pickers.
            if (this.selectedDateFilter == DateFilter.Custom)
            {
                return;
            }
            
            // A preset without a start or end bound uses the current local time for that picker.
            StartDateTime = (BusinessHelper.GetStartDate(this.selectedDateFilter) ?? DateTime.Now.ToLocalTime()).ToNSDate();
            EndDateTime = (BusinessHelper.GetEndDate(this.selectedDateFilter) ?? DateTime.Now.ToLocalTime()).ToNSDate();
        }
        #endregion
        #region Inner Types
        /// <summary>
        /// Represent a StatusItem in the corresponding combobox.
        /// </summary>
        private class StatusItem : NSObject
        {
            /// <summary>
            /// A null value marks the "multiple selected" entry.
            /// </summary>
            public StatusItem(string key, TodoStatus? value)
            {
                this.Key = key;
                this.Value = value;
            }
            
            /// <summary>
            /// Only the label is exported, under the "key" name, for display in the combo box.
            /// </summary>
            [Export("key")]
            public string Key { get; private set; }
            
            public TodoStatus? Value { get; private set; }
        }
        
        /// <summary>
        /// Represent a UserItem in the corresponding combobox.
        /// </summary>
        private class UserItem : NSObject
        {
            /// <summary>
            /// Guid.Empty marks the "multiple selected" entry.
            /// </summary>
            public UserItem(string key, Guid value)
            {
                this.Key = key;
                this.Value = value;
            }
            
            [Export("key")]
            public string Key { get; private set; }
            
            public Guid Value { get; private set; }
        }
        #endregion


    }
}
