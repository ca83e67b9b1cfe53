/*
 * View controller for a connection log list. It has a date filter whose choice is saved in
 * OptionManager options, and a loading flag exposed through KVO for bindings. The selected filter
 * is read from options on first use and written back when it changes. Choosing Custom switches on
 * UseCustomDate through a key-path dependency. RefreshData raises LoadingLogs and runs LoadLogs on
 * a background task. The connection overload caches its argument so that later refreshes,
 * including the Refresh action, reuse it. LogItem wraps a LogDto for the table's date, message and
 * username columns.
 */
using System;
using System.Threading.Tasks;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PamConnectionLogListViewController")]
    public partial class PamConnectionLogListViewController : BaseViewController
    {
        /// <summary>
        /// Kept so that the parameterless RefreshData, called from the Refresh action, reloads for
        /// the last connection given.
        /// </summary>
        private Connection cachedConnection;
        private DateFilter? selectedDateFilter;
        private NSArray dateFilters;
        private DateTime startDateTime;
        private DateTime endDateTime;
        
        private bool loadingLogs;

        public PamConnectionLogListViewController(NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public PamConnectionLogListViewController(NSCoder coder) : base(coder)
        { }

        public PamConnectionLogListViewController(ConnectionEngine engine) : base(engine, "PamConnectionLogListView", NSBundle.MainBundle)
        {
        }
         
        [Export("dateFilters")]
        public NSArray DateFilters  
        {
            get
            {
                // Built on first access and cached for later reads.
                if (dateFilters == null)
                {
                    dateFilters = Client.UIHelper.GetEnumValues(
                        new[]
                        {
                            default(DateFilter)
                        });
                }
                return dateFilters;
            }
        }

        [Export("loadingLogs")]
        public bool LoadingLogs
        {
            get => loadingLogs;
            set
            {
                this.WillChangeValue("loadingLogs");
                loadingLogs = value;
                this.DidChangeValue("loadingLogs");
            }
        }

        [Export("selectedDateFilter")]
        public Client.Scaffolds.EnumValueModel SelectedDateFilter
        {
            set
            {
                // A null value or one that is not a defined DateFilter falls back to
                // DateFilter.All. Notifications and SetDateFilterValues run only when the filter
                // actually changes.
                var newDateFilter = value is {} && Enum.IsDefined(typeof(DateFilter), value.Value) ? (DateFilter)value.Value : DateFilter.All; 
                if (newDateFilter != SelectedDateFilterValue)
                {
                    this.WillChangeValue("selectedDateFilter");
                    SelectedDateFilterValue = newDateFilter;
                    this.DidChangeValue("selectedDateFilter");
                    SetDateFilterValues();
                }
            }
        }

        [Export("useCustomDate")]
        public bool UseCustomDate => SelectedDateFilterValue == DateFilter.Custom;

        public new PamConnectionLogListView View => (PamConnectionLogListView)base.View;

        /// <summary>
        /// Reads the saved filter from options on first access. The setter saves options only when
        /// the new value differs from the stored one.
        /// </summary>
        private DateFilter SelectedDateFilterValue
        {
            get
            {
                if (selectedDateFilter == null)
                {
                    selectedDateFilter = OptionManager.Options.LogConnectionDateFilter;
                }

                return selectedDateFilter.Value;
            }
            set
            {
                selectedDateFilter = value;
                if (OptionManager.Options.LogConnectionDateFilter != selectedDateFilter)
                {
                    OptionManager.Options.LogConnectionDateFilter = selectedDateFilter.Value;
                    OptionManager.SaveOptions();
                }

            }

        }

        #region Methods
        /// <summary>
        /// Follows the keyPathsForValuesAffecting&lt;Key&gt; convention, so KVO re-evaluates
        /// useCustomDate whenever selectedDateFilter changes.
        /// </summary>
        [Export("keyPathsForValuesAffectingUseCustomDate")]
        public static NSSet GetKeyValuePathsForValuesAffectingUseCustomDate()
        {
            return new NSSet("selectedDateFilter");
        }

        /// <summary>
        /// LoadingLogs is set on the calling thread before LoadLogs moves to the thread pool; this
        /// method does not reset the flag itself.
        /// </summary>
        public async void RefreshData()
        {
            LoadingLogs = true;

            await Task.Run(LoadLogs);
        }

        public void RefreshData(Connection connection)
        {
            cachedConnection = connection;
            RefreshData();
        }
        #endregion


        #region Actions

        [Outlet]
        private NSArrayController arrayController { get; set; }

        [Action("Refresh:")]
        private void Refresh(NSObject sender)
        {
            RefreshData();
        }


        #endregion

        #region OutLet Form Controls

        private void ReleaseDesignerOutlets()
        {
            if (this.arrayController != null)
            {
                this.arrayController.Dispose();
                this.arrayController = null;
            }

        }
        #endregion

        #region Bindings

        private class LogItem : NSObject
        {
            private readonly LogDto log;
            private NSDate logDate = null;
            private string logDateText = null;

            public LogItem(LogDto log)
            {
                this.log = log;
            }

            /// <summary>
            /// Computed once and then cached, with an empty string cached too. A null log or date
            /// gives an empty string. Otherwise the UTC time is converted to local time and
            /// formatted with the original culture's date-time format.
            /// </summary>
            [Export("logDateText")]
            public string LogDateText => logDateText ??= (log?.DateTime).ConvertUtcToLocalTime()?.ToString(LocalizationManager.OriginalCultureInfo.DateTimeFormat) ?? string.Empty;

            /// <summary>
            /// A null log or unknown message text becomes an empty string, so bindings never
            /// receive null.
            /// </summary>
            [Export("message")]
            public string Message => LocalizationManager.GetEnumText(log?.MessageType) ?? string.Empty;

            [Export("username")]
            public string Username => log?.Username ?? string.Empty;
        }

        #endregion
    }
}
