/*
 * Backs a macOS settings screen through Cocoa key-value coding: exported properties expose a
 * lazily built time zone list, the selected zone, and two flags that decide whether the custom day
 * and hour controls show. The selected zone is read from and written to
 * DataSourceSettingsModel.DataSourceSettings.SelectedTimeZone. AwakeFromNib watches the model's
 * day and hour usage selections and recomputes the flags whenever they change. Every setter wraps
 * its change in WillChangeValue/DidChangeValue so observers of that key are notified.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using RemoteDesktopManager.Business.Shared;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("DataSourceSettingsSecurityViewController")]
    public class DataSourceSettingsSecurityViewController : BgalvoTecSourceSettingsViewController
    {
        /// <summary>
        /// Filled on the first read of availableTimeZones and only rebuilt while still null, so
        /// later changes to the custom zone list are not picked up.
        /// </summary>
        private available_time_zone[] _availableTimeZones;
        
        private bool _showDays;
        private bool _showHours;
        
        public DataSourceSettingsSecurityViewController (nint handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public DataSourceSettingsSecurityViewController (NSCoder coder) : base (coder)
        {
        }

        public DataSourceSettingsSecurityViewController () : base ("DataSourceSettingsSecurityViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The cast throws if the loaded view is not a DataSourceSettingsSecurityView.
        /// </summary>
        public new DataSourceSettingsSecurityView View {
            get {
                return (DataSourceSettingsSecurityView) base.View;
            }
        }

        [Export("availableTimeZones")]
        private available_time_zone[] availableTimeZones {
            get {
                if (_availableTimeZones == null) {
                    
                    // Each TimeZoneInfo is wrapped in an NSObject so the exported array holds
                    // Objective-C objects that key-value coding can reach.
                    List<available_time_zone> list = new List<available_time_zone>();
                    foreach (TimeZoneInfo info in CustomTimeZoneManager.GetCustomTimeZones()) {
                        list.Add(new available_time_zone(info));
                    }
                    _availableTimeZones = (available_time_zone[]) list.ToArray();
                }
                return _availableTimeZones;
            }
        }

        [Export("selectedTimeZone")]
        private available_time_zone selectedTimeZone
        {
            get
            {
                if (DataSourceSettingsModel.DataSourceSettings.SelectedTimeZone == null) {
                    // With no stored zone, the first list entry is shown; an empty list makes this
                    // index throw.
                    return availableTimeZones [0];
                }
                // Matches by Id because the list holds its own wrappers, not the model's instance;
                // yields null if the stored zone is absent from the list.
                return availableTimeZones.FirstOrDefault (f => f.info.Id == DataSourceSettingsModel.DataSourceSettings.SelectedTimeZone.Id);
            }
            set {
                WillChangeValue ("selectedTimeZone");
                // A null selection falls back to the first list entry, so this setter never stores
                // null in the model.
                if (value == null || value == null) {
                    DataSourceSettingsModel.DataSourceSettings.SelectedTimeZone = availableTimeZones [0].info;
                } else {
                    DataSourceSettingsModel.DataSourceSettings.SelectedTimeZone = value.info;
                }
                DidChangeValue ("selectedTimeZone");
            }
        }

        [Export("showDays")]
        private bool showDays
        {
            get
            {
                return _showDays;
            }
            set
            {
                WillChangeValue ("showDays");
                _showDays = value;
                DidChangeValue ("showDays");
            }
        }

        [Export("showHours")]
        private bool showHours {
            get {
                return _showHours;
            }
            set {
                WillChangeValue ("showHours");
                _showHours = value;
                DidChangeValue ("showHours");
            }
        }
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // The Initial option runs the callback once right away, so both flags are correct
            // before the user changes anything.
            ObservingHandler.StartObserving(DataSourceSettingsModel, nameof(DataSourceSettingsModel.SelectedTimeBasedUsageDays), NSKeyValueObservingOptions.Initial, (observedObj, observedKeyPath, arguments) =>
            {
                UpdateShowDays();
            });
            ObservingHandler.StartObserving(DataSourceSettingsModel, nameof(DataSourceSettingsModel.SelectedTimeBasedUsageHours), NSKeyValueObservingOptions.Initial, (observedObj, observedKeyPath, arguments) =>
            {
                UpdateShowHours();
            });
        }

        private void UpdateShowDays()
        {
            // Only the CustomDate choice shows the day controls; every other value hides them.
            if (DataSourceSettingsModel.DataSourceSettings.TimeBasedUsageDays == TimeBasedConnectionUsageDays.CustomDate)
            {
                showDays = true;
            }
            else
            {
                showDays = false;
            }
        }

        private void UpdateShowHours()
        {
            // Only the CustomHours choice shows the hour controls.
            if (DataSourceSettingsModel.DataSourceSettings.TimeBasedUsageHours == TimeBasedConnectionUsageHours.CustomHours)
            {
                showHours = true;
            }
            else
            {
                showHours = false;
            }
        }

        private class available_time_zone : NSObject {
            public available_time_zone(TimeZoneInfo info) {
                this.info = info;
            }

            public TimeZoneInfo info { get; private set; }

            [Export ("text")]
            private string text {
                get
                {
                    // The TimeSpan offset formats as, for example, "-05:00:00" for five hours
                    // behind UTC, followed by a space and the display name.
                    return this.info.BaseUtcOffset + " " + this.info.DisplayName;
                }
            }
        }
    }
}
