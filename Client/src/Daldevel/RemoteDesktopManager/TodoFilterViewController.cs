using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;


namespace Daldevel.RemoteDesktopManager
{
	public partial class TodoFilterViewController : BaseViewController
	{
		public 

			TodoFilterViewController(nint handle) : base (handle)
		{

		}

		[Export("initWithCoder:")]
		public TodoFilterViewController(NSCoder coder) : base(coder)
		{
		}

		public TodoFilterViewController() : base(Constants.TodoFilterViewController, NSBundle.MainBundle)
		{
		}

		[Action("butBrowse1_Click:")]
		void butBrowse1_Click(NSObject sender)
		{
			// The sheet is seeded with the current selection, and the list is replaced only when
			// the sheet returns OK, so cancelling keeps the earlier picks.
			var controller = new MultiSelectTodoStatusViewController(selectedStatus);

			if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK)
			{
				// Clearing first makes the sheet's result replace the list instead of being
				// appended to it.
				selectedStatus.Clear();
				selectedStatus.AddRange(controller.Selected);
			}
		}

		[Action("butBrowse2_Click:")]
		void butBrowse2_Click(NSObject sender)
		{
			var controller = new MultiSelectUsersViewController(selectedUsers);

			if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK)
			{
				selectedUsers.Clear();
				selectedUsers.AddRange(controller.Selected);
			}
		}

        /// <summary>
        /// These lists are read only when the matching combo shows its "multiple selected" entry;
        /// otherwise the single chosen value wins.
        /// </summary>
        readonly List<TodoStatus> selectedStatus = new List<TodoStatus>();
		readonly List<Guid> selectedUsers = new List<Guid>();


        public override bool OnBeforeOKClick()
		{
			TodoFilter = GetFilter();
			TodoFilterOption = GetFilterOption();

			return base.OnBeforeOKClick();
		}

		void UpdateEnableDatePickers()
		{
			// Date pickers are usable only while the due-date box is checked and the custom-date
			// filter is selected.
			EnableDatePickers = UseCustomDate && UseDueDate;
		}

		private TodoFilter GetFilter()
		{
			return GetFilterOption().AsTodoFilter();
		}

		private TodoFilterOption GetFilterOption()
		{
			TodoFilterOption option = new TodoFilterOption();

			option.DueDateFilter = DueDateFilterValue;
			option.DueDateChecked = DueDateChecked;

			// Start and end dates are copied only for CustomDate; for any other filter they keep
			// the option's defaults.
			if (option.DueDateFilter == DateFilter.CustomDate)
			{
				option.DueStartDateTime = DueDateStartDate;
				option.DueEndDateTime = DueDateEndDate;
			}

			option.UserInfoIDChecked = _useUserName;

            // With no user entry chosen, UserInfoID is left unset; Guid.Empty marks the "multiple
            // selected" entry, whose users are deduplicated, e.g. [A, A, B] becomes [A, B].
            if (UserFilterValue != null)
			{
				if (UserFilterValue.Value != Guid.Empty)
				{
				    option.UserInfoID = new[] {UserFilterValue.Value};
				}
				else
				{
				    option.UserInfoID = selectedUsers.Distinct().ToArray();
				}
			}

			option.StatusChecked = _useStatus;

            if (StatusFilterValue != null)
			{
                // A null status marks the "multiple selected" entry, so the sheet's deduplicated
                // statuses are used instead of a single one.
                if (StatusFilterValue.Value != null)
			    {
                    option.Status = new[] {StatusFilterValue.Value.Value};
			    }
                else
			    {
                    option.Status = selectedStatus.Distinct().ToArray();
			    }
			}

			return option;
		}

		private void enabledUI()
		{
            // User filtering needs a security data source that supports users; without one Browse2
            // stays disabled.
            bool isUser = SecurityManager.SecurityDataSource != null && SecurityManager.SecurityDataSource.IsUserSupported;

            // Browse1 is enabled only when the "multiple selected" status entry is chosen and the
            // status checkbox is on.
            EnableBrowse1 = StatusFilterValue != null && StatusFilterValue.Value == null && UseStatus;

			EnableBrowse2 = isUser && UserFilterValue != null && UserFilterValue.Value == Guid.Empty && UseUserName;
        }

		[Outlet]
		Client.HeaderView headerView { get; set; }

		[Export("dateFilters")]
		public NSArray DateFilters
		{
			get
			{
				// The list of date filters is built on first access and cached for later calls.
				if (_dateFilters == null)
				{
					_dateFilters = UIHelper.GetEnumValues<DateFilter>(null);
				}

				return _dateFilters;
			}
		}

		[Export("selectedDateFilter")]
		public Client.Scaffolds.EnumValueModel SelectedDateFilter
		{
			// Returns the list entry whose integer Value equals the current DateFilter, or null if
			// none matches.
			get => NSArray.FromArray<Client.Scaffolds.EnumValueModel>(DateFilters).FirstOrDefault(IsDateFilterValue);

			set
			{
				WillChangeValue("selectedDateFilter");

                // A null or undefined value falls back to AllRecords, e.g. an integer that is not
                // a DateFilter member.
                if (value == null || !Enum.IsDefined(typeof(DateFilter), value.Value))
				    DueDateFilterValue = DateFilter.AllRecords;
                else
                    DueDateFilterValue = (DateFilter)value.Value;

				DidChangeValue("selectedDateFilter");

				// The picker state is recomputed after the change notification, because
				// EnableDatePickers depends on the new filter value.
				OnDateFilterChanged();
				UpdateEnableDatePickers();
            }
		}

		bool IsDateFilterValue(Client.Scaffolds.EnumValueModel d)
		{
			return d.Value == (int)this.DueDateFilterValue;
		}

		NSArray _dateFilters;

		[Export("useCustomDate")] public bool UseCustomDate => DueDateFilterValue == DateFilter.CustomDate;

		[Export("enableDatePickers")]
		public bool EnableDatePickers
		{
			get => _enableDatePickers;

			set
			{
				WillChangeValue("enableDatePickers");
				_enableDatePickers = value;
				DidChangeValue("enableDatePickers");
			}
		}

		//selecte user
		[Export("useUserName")]
		public bool UseUserName
		{
			get => _useUserName;

			set
			{
				WillChangeValue("useUserName");
				_useUserName = value;
				DidChangeValue("useUserName");
				// Toggling the checkbox can enable or disable Browse2, so the button state is
				// recomputed.
				enabledUI();
			}
		}

		[Export("useDueDate")]
		public bool UseDueDate
		{
			get => DueDateChecked;

			set
			{
				WillChangeValue("useDueDate");
				DueDateChecked = value;
				DidChangeValue("useDueDate");
				UpdateEnableDatePickers();
            }
		}

		//selecte status
		[Export("useStatus")]
		public bool UseStatus
		{
			get => _useStatus;

			set
			{
				WillChangeValue("useStatus");
				_useStatus = value;
				DidChangeValue("useStatus");
				// The status checkbox gates Browse1, so its state is recomputed here.
				enabledUI();
            }
		}

        [Export("enableBrowse1")]
        bool EnableBrowse1
        {
            get => _enableBrowse1;

            set
            {
                WillChangeValue("enableBrowse1");
                _enableBrowse1 = value;
                DidChangeValue("enableBrowse1");
            }
        }

        [Export("enableBrowse2")]
        bool EnableBrowse2
        {
            get => _enableBrowse2;

            set
            {
                WillChangeValue("enableBrowse2");
                _enableBrowse2 = value;
                DidChangeValue("enableBrowse2");
            }
        }

        [Export("selectedStatusItem")]
        StatusItemValue StatusFilterValue
        {
            get => _statusFilterValue;

            set
            {
                WillChangeValue("selectedStatusItem");
                _statusFilterValue = value;
                DidChangeValue("selectedStatusItem");

                enabledUI();

                // Choosing "multiple selected" opens the status sheet at once; PerformSelector
                // with a zero delay defers the call to the run loop instead of running it inside
                // the setter.
                if (EnableBrowse1 && canShowSheet)
                {
                    PerformSelector(new ObjCRuntime.Selector("butBrowse1_Click:"), null, 0);
                }
            }
        }

	    [Export("selectedUserItem")]
        UserItemValue UserFilterValue
        {
            get => _userFilterValue;

            set
            {
                WillChangeValue("selectedUserItem");
                _userFilterValue = value;
                DidChangeValue("selectedUserItem");

                enabledUI();

                if (EnableBrowse2)
                {
                    if (canShowSheet)
                    {
					    PerformSelector(new ObjCRuntime.Selector("butBrowse2_Click:"), null, 0);
                    }
                }
            }
        }

        [Export("statuses")]
        StatusItemValue[] StatusItemValues
        {
            get
            {
                if (_statusItemValues == null)
                {
                    // Statuses are sorted by enum name, not by translated text, and the "multiple
                    // selected" sentinel with a null value is appended last.
                    var items = Enum.GetValues(typeof(TodoStatus)).Cast<TodoStatus>().OrderBy(k => k.ToString()).Select(v => new StatusItemValue(LocalizationManager.TranslateEnum(v), v)).ToList();
                    items.Add(new StatusItemValue(UIResources.lblMultipleSelected, null));
                    _statusItemValues = items.ToArray();
                }

                return _statusItemValues;
            }
        }

		[Export("userNames")]
        UserItemValue[] UserItemValues
        {
			get
			{
				if (_userItemValues == null)
				{
                    // Users are sorted by display name, then "current user" is put first and the
                    // Guid.Empty "multiple selected" entry last.
                    var items = UserManager.GetUserNamesForComboBox().OrderBy(k => k.Key).Select(v => new UserItemValue(v.Key, v.Value)).ToList();
			        items.Insert(0, new UserItemValue(UIResources.Currentuser, TodoManager.CurrentUserVariableGuid));
			        items.Add(new UserItemValue(UIResources.lblMultipleSelected, Guid.Empty));
                    _userItemValues = items.ToArray();
                }

				return _userItemValues;
			}
		}

		/// <summary>
		/// Backing state for the due-date part of the filter, set by the bound properties and read
		/// by GetFilterOption.
		/// </summary>
		DateFilter DueDateFilterValue;
		bool DueDateChecked;
		DateTime DueDateStartDate;
		DateTime DueDateEndDate;

		[Export("isUserSupported")]
		public bool IsUserSupported
		{
			get
			{
				// Reports false when no security data source is present.
				if (SecurityManager.SecurityDataSource != null)
				{
					return SecurityManager.SecurityDataSource.IsUserSupported;
				}

				return false;
			}
		}

		/// <summary>
		/// Results read by the caller after OK, filled in by OnBeforeOKClick.
		/// </summary>
		public Daldevel.RemoteDesktopManager.Business.DataSources.TodoFilter TodoFilter { get; set; } = new Business.DataSources.TodoFilter();
		public Daldevel.RemoteDesktopManager.Business.DataSources.TodoFilterOption TodoFilterOption { get; set; } = new Daldevel.RemoteDesktopManager.Business.DataSources.TodoFilterOption();


		bool canShowSheet;
		bool _useUserName;
		bool _useStatus;
		bool _enableBrowse1;
		bool _enableBrowse2;
		bool _enableDatePickers;
		StatusItemValue _statusFilterValue;
        UserItemValue _userFilterValue;
		StatusItemValue[] _statusItemValues;
        UserItemValue[] _userItemValues;

		/// <summary>
		/// Combo entry for a status: Key is the exported display text, and a null Value stands for
		/// "multiple selected".
		/// </summary>
		class StatusItemValue : NSObject
		{
			public StatusItemValue(string key, TodoStatus? value)
			{
				Key = key;
				Value = value;
			}

			[Export("key")]
			public string Key { get; private set; }

			public TodoStatus? Value { get; private set; }
		}

		/// <summary>
		/// Combo entry for a user: Key is the exported display text, and Guid.Empty as Value stands
		/// for "multiple selected".
		/// </summary>
		class UserItemValue : NSObject
		{
			public UserItemValue(string key, Guid value)
			{
				Key = key;
				Value = value;
			}

			[Export("key")]
			public string Key { get; private set; }

			public Guid Value { get; private set; }
		}
	}
}
