using AppKit;
using Core;
using Core.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client;
using Client.Helpers;
using Client.Scaffolds;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using DialogResult = System.Windows.Forms.DialogResult;
using UIHelper = Client.UIHelper;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TodoFilterViewController")]
    public class TodoFilterViewController : BaseViewController
    {
        #region Fields

        /// <summary>
        /// Stays false while AwakeFromNib restores saved state, so that setting SelectedStatus or
        /// SelectedUserItem from code does not open a multi-select sheet; it becomes true at the
        /// end of AwakeFromNib.
        /// </summary>
        private bool appearFinished;
        /// <summary>
        /// Statuses picked in the multi-select sheet; GetTodoFilterOption reads them only when the
        /// chosen status item is the "multiple selected" entry (null Value).
        /// </summary>
        private readonly List<TodoStatus> selectedStatus = new List<TodoStatus>();
		/// <summary>
		/// User IDs picked in the multi-select sheet; GetTodoFilterOption reads them only when the
		/// chosen user item is the "multiple selected" entry (Guid.Empty).
		/// </summary>
		private readonly List<Guid> selectedUserIDs = new List<Guid>();

        /// <summary>
        /// Result holders for the caller; OnBeforeOKClick replaces both.
        /// </summary>
        private TodoFilter todoFilter = new TodoFilter();
        private TodoFilterOption todoFilterOption = new TodoFilterOption();

        #endregion

        #region Constructors

        public TodoFilterViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TodoFilterViewController(NSCoder coder) : base(coder)
        {
        }

        public TodoFilterViewController() : base("TodoFilterViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Properties

        [Outlet]
        private HeaderView headerView { get; set; }

        [Export("dateFilters")]
        public NSArray DateFilters => dateFilters ?? (dateFilters = UIHelper.GetEnumValues<DateFilter>());
        private NSArray dateFilters;

		/// <summary>
		/// Set only through ExportDatesChanged: true when due date filtering is on and the custom
		/// date filter is selected.
		/// </summary>
		[Export("enableDatePickers")]
		public bool EnableDatePickers
		{
			get { return enableDatePickers; }
			set
			{
				WillChangeValue(nameof(EnableDatePickers));
				enableDatePickers = value;
				DidChangeValue(nameof(EnableDatePickers));
			}
		}
		private bool enableDatePickers;

		/// <summary>
		/// Set by CheckBrowseEnabled: true when the status filter is on and the "multiple selected"
		/// status item is chosen.
		/// </summary>
		[Export("enableBrowse1")]
		private bool EnableBrowse1
		{
			get { return enableBrowse1; }
			set
			{
				WillChangeValue(nameof(EnableBrowse1));
				enableBrowse1 = value;
				DidChangeValue(nameof(EnableBrowse1));
			}
		}
		private bool enableBrowse1;

		/// <summary>
		/// Set by CheckBrowseEnabled with the same rule as EnableBrowse1 for users, and also
		/// requires the security data source to support users.
		/// </summary>
		[Export("enableBrowse2")]
		private bool EnableBrowse2
		{
			get { return enableBrowse2; }
			set
			{
				WillChangeValue(nameof(EnableBrowse2));
				enableBrowse2 = value;
				DidChangeValue(nameof(EnableBrowse2));
			}
		}
		private bool enableBrowse2;

		[Export("endDateTime")]
		public NSDate EndDateTime
		{
			// The backing value is a DateTime; each get and set converts to and from NSDate, and
			// GetTodoFilterOption stores the DateTime.
			get { return endDateTime.ToNSDate(); }
			set
			{
				WillChangeValue(nameof(EndDateTime));
				endDateTime = value.ToDateTime();
				DidChangeValue(nameof(EndDateTime));
			}
		}
		private DateTime endDateTime;

        [Export("isUserSupported")]
        public bool IsUserSupported => SecurityManager.SecurityDataSource?.IsUserSupported ?? false;

        [Export("selectedDateFilter")]
        public EnumValueModel SelectedDateFilter
        {
            // Looks up the DateFilters entry whose integer Value equals the current enum value;
            // yields null if none matches.
            get { return DateFilters.ToManagedArray<EnumValueModel>().FirstOrDefault(p => p.Value == (int)selectedDateFilter); }
            set
            {
                WillChangeValue("SelectedDateFilter");
                // A null value or an integer not defined in DateFilter falls back to the enum's
                // zero value, e.g. a Value of 99 stores 0. Afterwards the preset dates are
                // recomputed and date picker enablement is refreshed.
                if (value == null
                    || !Enum.IsDefined(typeof(DateFilter), value.Value))
                {
                    selectedDateFilter = 0;
                }
                else
                {
                    selectedDateFilter = (DateFilter)value.Value;
                }
                DidChangeValue("SelectedDateFilter");

                FireDateFilterChanged();
                ExportDatesChanged();
            }
        }
        private DateFilter selectedDateFilter;

		#region Selected Status

		/// <summary>
		/// After storing the item, browse enablement is recomputed; if the "multiple selected" item
		/// is now active with the status filter on and loading has finished, the status sheet opens
		/// at once through PerformSelector with zero delay.
		/// </summary>
		[Export("selectedStatusItem")]
		private StatusItem SelectedStatus
		{
			get { return selectedStatusItem; }
			set
			{
				WillChangeValue(nameof(SelectedStatus));
				selectedStatusItem = value;
				DidChangeValue(nameof(SelectedStatus));

				CheckBrowseEnabled();

				if (EnableBrowse1 && appearFinished)
				{
					PerformSelector(new ObjCRuntime.Selector("butBrowse1_Click:"), null, 0);
				}
			}
		}
		private StatusItem selectedStatusItem;

		[Export("statuses")]
		private StatusItem[] StatusItemList
		{
			get
			{
				if (statusItemList == null)
				{
					// Statuses are ordered by enum name, not by translated label, and the
					// "multiple selected" entry with a null Value is appended last.
					var list = Enum.GetValues(typeof(TodoStatus))
					               .Cast<TodoStatus>()
					               .OrderBy(s => s.ToString())
					               .Select(s => new StatusItem(LocalizationManager.TranslateEnum(s), s))
					               .ToList();
					list.Add(new StatusItem(UIResources.lblMultipleSelected, null));
					statusItemList = list.ToArray();
				}

				return statusItemList;
			}
		}
		private StatusItem[] statusItemList;

		#endregion

		#region Selected User

		[Export("selectedUserItem")]
		private UserItem SelectedUserItem
		{
			get { return selectedUser; }
			set
			{
				WillChangeValue("SelectedUserItem");
				selectedUser = value;
				DidChangeValue("SelectedUserItem");

				CheckBrowseEnabled();

				if (EnableBrowse2 && appearFinished)
				{
					PerformSelector(new ObjCRuntime.Selector("butBrowse2_Click:"), null, 0);
				}
			}
		}
		private UserItem selectedUser;

		[Export("userNames")]
		private UserItem[] UserNameList
		{
			get
			{
				if (userNameList == null)
				{
					// Users are ordered by display name; each item keeps the user ID as its Value.
					var list = UserManager.GetUserNamesForComboBox()
					                      .OrderBy(v => v.Value)
					                      .Select(kv => new UserItem(kv.Value, kv.Key))
					                      .ToList();
					list.Insert(0, new UserItem(UIResources.TodoFilter_CurrentUserFartyText, TodoManager.CurrentUserVariableGuid));
					list.Add(new UserItem(UIResources.lblMultipleSelected, Guid.Empty));
					userNameList = list.ToArray();
				}

				return userNameList;
			}
		}
		private UserItem[] userNameList;

		#endregion

		[Export("startDateTime")]
		public NSDate StartDateTime
		{
			get { return startDateTime.ToNSDate(); }
			set
			{
				WillChangeValue(nameof(StartDateTime));
				startDateTime = value.ToDateTime();
				DidChangeValue(nameof(StartDateTime));
			}
		}
		private DateTime startDateTime;

        public TodoFilter TodoFilter
        {
            get { return todoFilter; }
            set { todoFilter = value; }
        }

        public TodoFilterOption TodoFilterOption
        {
            get { return todoFilterOption; }
            set { todoFilterOption = value; }
        }

        [Export("useCustomDate")]
        public bool UseCustomDate => selectedDateFilter == DateFilter.CustomDate;

        [Export("useDueDate")]
        public bool UseDueDate
        {
            get { return useDueDate; }
            set
            {
                WillChangeValue("UseDueDate");
                useDueDate = value;
                DidChangeValue("UseDueDate");
                ExportDatesChanged();
            }
        }
        private bool useDueDate;

        [Export("useStatus")]
        public bool UseStatus
        {
            get { return useStatus; }
            set
            {
                WillChangeValue("UseStatus");
                useStatus = value;
                DidChangeValue("UseStatus");
                CheckBrowseEnabled();
            }
        }
        private bool useStatus;

        [Export("useUserName")]
        public bool UseUserName
        {
            get { return useUserName; }
            set
            {
                WillChangeValue("UseUserName");
                useUserName = value;
                DidChangeValue("UseUserName");
                CheckBrowseEnabled();
            }
        }
        private bool useUserName;

        #endregion
        #region Methods

        #region Events handler


		[Action("butBrowse1_Click:")]
		private void ButBrowse1_Click(NSObject sender)
		{
			// The sheet is seeded with the current list, which is replaced only on OK, so
			// cancelling keeps the previous selection.
			var vm = new MultiSelectTodoStatusViewController(selectedStatus);
			if (DialogHelper.RunSheetForController(vm) == DialogResult.OK)
			{
				selectedStatus.Clear();
				selectedStatus.AddRange(vm.Selected);
			}
		}

		[Action("butBrowse2_Click:")]
		private void ButBrowse2_Click(NSObject sender)
		{
			var vm = new MultiSelectUsersViewController(selectedUserIDs);
			if (DialogHelper.RunSheetForController(vm) == DialogResult.OK)
			{
				selectedUserIDs.Clear();
				selectedUserIDs.AddRange(vm.Selected);
			}
		}

        #endregion
        #region Base Class Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			appearFinished = false;

			headerView.Title = UIResources.FrmTodoFilter_WizardTitle;
			headerView.Image = ImageResources.RibbonTodoLarge;

			// Filter
			var dateFilters = DateFilters.ToManagedArray<EnumValueModel>();
			// UseDueDate is restored before SelectedDateFilter so that ExportDatesChanged, called
			// from the filter setter, sees the restored flag. A saved filter that matches no entry
			// gives null, which the setter turns into the zero value.
			UseDueDate = OptionManager.Options.TodoFilterOption.DueDateChecked;
			SelectedDateFilter = dateFilters.FirstOrDefault(m => m.Value == (int) OptionManager.Options.TodoFilterOption.DueDateFilter);
			// For a preset filter, the FireDateFilterChanged call near the end recomputes both
			// dates, so restored bounds persist only for CustomDate.
			if (OptionManager.Options.TodoFilterOption.DueDateChecked || OptionManager.Options.TodoFilterOption.DueDateFilter == DateFilter.CustomDate)
			{
				// Saved dates are restored if the due date filter was checked or a custom range
				// was saved. A missing bound defaults to now.
				StartDateTime = (OptionManager.Options.TodoFilterOption.DueStartDateTime ?? DateTime.Now).ToNSDate();
				EndDateTime = (OptionManager.Options.TodoFilterOption.DueEndDateTime ?? DateTime.Now).ToNSDate();
			}

			// User names
			UseUserName = OptionManager.Options.TodoFilterOption.UserInfoIDChecked;
			SelectedUserItem = null;
			if (!ArrayUtils.IsNullOrEmpty(OptionManager.Options.TodoFilterOption.UserInfoID))
			{
				selectedUserIDs.Clear();

				// More than one saved ID selects the "multiple selected" entry and keeps every ID;
				// a single ID selects its matching entry, or null if none matches, and leaves
				// selectedUserIDs empty.
				if (OptionManager.Options.TodoFilterOption.UserInfoID.Length > 1)
				{
					SelectedUserItem = userNameList.FirstOrDefault(x => x.Value == Guid.Empty);


					selectedUserIDs.AddRange(OptionManager.Options.TodoFilterOption.UserInfoID);
				}
				else
				{
					SelectedUserItem = userNameList.FirstOrDefault(x => x.Value == OptionManager.Options.TodoFilterOption.UserInfoID[0]);
				}
			}

			// Status
			UseStatus = OptionManager.Options.TodoFilterOption.StatusChecked;
			if (!ArrayUtils.IsNullOrEmpty(OptionManager.Options.TodoFilterOption.Status))
			{
				selectedStatus.Clear();

				// Same rule as for users: several saved statuses select the null-valued entry and
				// keep the list, while one status selects its matching item.
				if (OptionManager.Options.TodoFilterOption.Status.Length > 1)
				{
					SelectedStatus = StatusItemList.FirstOrDefault(x => x.Value == null);

					selectedStatus.AddRange(OptionManager.Options.TodoFilterOption.Status);
				}
				else
				{
					SelectedStatus = StatusItemList.FirstOrDefault(x => x.Value == OptionManager.Options.TodoFilterOption.Status[0]);
				}
			}

			FireDateFilterChanged();

			appearFinished = true;
		}

		public override bool OnBeforeOKClick()
		{
			TodoFilter = GetTodoFilter();
			TodoFilterOption = GetTodoFilterOption();

			return base.OnBeforeOKClick();
		}

		#endregion
		#region Private Methods

		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		private void ExportDatesChanged()
		{
			// Both flags must hold, e.g. CustomDate with UseDueDate false keeps the pickers
			// disabled.
			EnableDatePickers = UseCustomDate && UseDueDate;
		}

		private TodoFilter GetTodoFilter()
		{
			return GetTodoFilterOption().AsTodoFilter();
		}

		private TodoFilterOption GetTodoFilterOption()
		{
			var filter = new TodoFilterOption
			{
				DueDateFilter = selectedDateFilter,
				DueDateChecked = useDueDate,

				UserInfoIDChecked = useUserName
			};

			// Explicit bounds are stored only for a custom range; a preset is stored as the enum
			// value alone.
			if (filter.DueDateFilter == DateFilter.CustomDate)
			{
				filter.DueStartDateTime = startDateTime;
				filter.DueEndDateTime = endDateTime;
			}

			// With no user item selected, UserInfoID stays unset; the checked flag is stored
			// separately and does not affect this step.
			if (selectedUser != null)
			{
				if (selectedUser.Value != Guid.Empty)
				{
					filter.UserInfoID = new[] {selectedUser.Value};
				}
				else
				{
					// Duplicates are removed, so picking the same ID twice stores it once.
					filter.UserInfoID = selectedUserIDs.Distinct().ToArray(); // Select from the list
				}
			}

			// Status
			filter.StatusChecked = useStatus;
			// Same pattern as users: a null item leaves Status unset, a concrete status is stored
			// alone, and the "multiple selected" entry stores the distinct list.
			if (selectedStatusItem != null)
			{
				if(selectedStatusItem.Value != null)
				{
					filter.Status = new[] {selectedStatusItem.Value.Value}; // Set to item
				}
				else
				{
					filter.Status = selectedStatus.Distinct().ToArray(); // Select from the list
				}
			}


			return filter;
		}

		private void CheckBrowseEnabled()
		{
			var securitySupported = SecurityManager.SecurityDataSource != null && SecurityManager.SecurityDataSource.IsUserSupported;
			EnableBrowse1 = selectedStatusItem != null && selectedStatusItem.Value == null && UseStatus;
			// The user browse button also needs security user support, which the status button
			// does not.
			EnableBrowse2 = securitySupported && selectedUser != null && selectedUser.Value == Guid.Empty && UseUserName;
		}

		private void FireDateFilterChanged()
        {
	        // When the date is custom, do not overwrite.
			if(selectedDateFilter == DateFilter.CustomDate) {
		        return;
	        }

	        // For a preset, BusinessHelper supplies each bound, and a missing bound falls back to
	        // the current time.
	        StartDateTime = (BusinessHelper.GetStartDate(selectedDateFilter) ?? DateTime.Now.ToLocalTime()).ToNSDate();
	        EndDateTime = (BusinessHelper.GetEndDate(selectedDateFilter) ?? DateTime.Now.ToLocalTime()).ToNSDate();

            ExportDatesChanged();
        }


        #endregion
        #region Classes

		/// <summary>
		/// Pop-up entry whose exported key is the displayed label; a null Value marks the "multiple
		/// selected" entry.
		/// </summary>
		private class StatusItem : NSObject
		{
			public StatusItem(string key, TodoStatus? value)
			{
				Key = key;
				Value = value;
			}

			[Export("key")]
			public string Key { get; private set; }

			public TodoStatus? Value { get; private set; }
		}

		/// <summary>
		/// Pop-up entry pairing a displayed label with a user ID; Guid.Empty marks the "multiple
		/// selected" entry.
		/// </summary>
		private class UserItem : NSObject
        {
            public UserItem(string key, Guid value)
            {
                Key = key;
                Value = value;
            }

            [Export("key")]
            public string Key { get; private set; }

            public Guid Value { get; private set; }
        }
        #endregion

        #endregion
    }
}
