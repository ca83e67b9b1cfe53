/*
 * Wraps a RemoteTask for Cocoa bindings, exposing its enabled flag, name and path as observed
 * properties that also raise PropertyChanged. It also offers read-only views such as the next run
 * time and the folder part of the path. Location is an editing copy of the folder:
 * LoadIntermediateValues fills it from Path and Name, and SaveIntermediateValues joins it with
 * Name back into Path. Both calls pass on to the task definition model, which is created lazily
 * and cached. Notifications for these keys are sent only by hand, because
 * AutomaticallyNotifiesObserversForKey disables the automatic ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Foundation;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
    public class RemoteTaskModel : NSObject
    {
        private RemoteTask _ds;
        private NSArray _availableStates;
        /// <summary>
        /// Built on first access to Definition and then reused, so it keeps wrapping the definition
        /// the task had at that time.
        /// </summary>
        private RemoteTaskDefinitionModel _definition;
        /// <summary>
        /// Holds the folder being edited; it is written to the task only when
        /// SaveIntermediateValues runs.
        /// </summary>
        private string _location;

        public RemoteTaskModel(IntPtr handle) : base(handle)
        {
            _ds = new RemoteTask();
        }

        public RemoteTaskModel(RemoteTask remoteTask)
        {
            _ds = remoteTask;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        [Export("enabled")]
        public bool Enabled 
        {
            get
            {
                return _ds?.Enabled == true;
            }
            set
            {
                if (_ds.Enabled != value)
                {
                    WillChangeValue("enabled");
                    _ds.Enabled = value;
                    DidChangeValue("enabled");
                    OnPropertyChanged(nameof(this.Enabled));
                }
            }
        }

        [Export("name")]
        public string Name 
        {
            get
            {
                return _ds == null ? null : (_ds.Name ?? string.Empty);
            }
            set
            {
                if (_ds.Name != value)
                {
                    WillChangeValue("name");
                    _ds.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged(nameof(this.Name));
                }
            }
        }

        [Export("path")]
        public string Path 
        {
            get
            {
                return _ds == null ? null : (_ds.Path ?? string.Empty);
            }
            set
            {
                if (_ds.Path != value)
                {
                    WillChangeValue("path");
                    _ds.Path = value;
                    DidChangeValue("path");
                    OnPropertyChanged(nameof(this.Path));
                }
            }
        }

        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey (string key)
        {
            List<string> dynamic_properties = null;

            if (dynamic_properties != null && dynamic_properties.Contains (key)) {
                return false;
            }

            switch (key) {
                case "enabled":
                case "name":
                case "path":
                // location has no backing task field but is listed too, because its setter
                // notifies by hand.
                case "location":
                    return false;
            }

            return true;
        }

        [Export("availableStates")]
        public NSArray AvailableStates
        {
            get
            {
                // The list of state values is built once and cached for later calls.
                if (_availableStates == null)
                {
                    _availableStates = UIHelper.GetEnumValues<RemoteTaskState>();
                }
                return _availableStates;
            }
        }

        [Export("definition")]
        public RemoteTaskDefinitionModel Definition
        {
            get
            {
                if (_definition == null)
                {
                    _definition = new RemoteTaskDefinitionModel(_ds.Definition);
                }

                return _definition;
            }
        }

        [Export("folder")]
        public string Folder
        {
            get
            {
                // Strips the name's length from the end of the path: path \Tasks\Backup with name
                // Backup gives \Tasks\. The text itself is not compared, so Path must be at least
                // as long as Name or Substring throws.
                return _ds.Path.Substring(0, _ds.Path.Length - _ds.Name.Length);
            }
        }
            
        [Export("location")]
        public string Location
        {
            get
            {
                return _location;
            }
            // Unlike the other setters it neither compares values nor raises PropertyChanged, so
            // every assignment notifies Cocoa observers.
            set
            {
                WillChangeValue("location");
                _location = value;
                DidChangeValue("location");
            }
        }

        [Export("nextRunTime")]
        public string NextRunTime
        {
            get
            {
                var time = _ds.NextRunTime;
                // Formats the next run time with the date-time pattern that FormatManager
                // supplies.
                return time.ToString(FormatManager.GetDateTimeFormat(false, true));
            }
        }

        public RemoteTask RemoteTask
        {
            get { return _ds; }
        }

        [Export("state")]
        public EnumValueModel State
        {
            set
            {
                WillChangeValue(nameof(this.State));
                // A null model or a number that is not a RemoteTaskState member falls back to the
                // default state. For example, 99 gives default(RemoteTaskState) rather than an
                // undefined enum value.
                if (value != null && Enum.IsDefined(typeof(RemoteTaskState), value.Value))
                {
                    _ds.State = (RemoteTaskState)value.Value;
                }
                else
                {
                    _ds.State = default(RemoteTaskState);
                }
                DidChangeValue(nameof(this.State));
            }
        }

        public void LoadIntermediateValues()
        {
            // Must run before editing so Location reflects the stored path; it uses the same split
            // as Folder.
            Location = Path.Substring(0, Path.Length - Name.Length);
            Definition.LoadIntermediateValues();
        }

        public void SaveIntermediateValues()
        {
            // An empty location stands for the root, so Backup becomes \Backup. A backslash is
            // inserted only when the folder lacks a trailing one: both \Tasks and \Tasks\ plus
            // Backup give \Tasks\Backup.
            var tail = string.IsNullOrEmpty(Location) ? "\\" : Location;
            Path = string.Format(tail[tail.Length - 1] == '\\' ? "{0}{1}" : "{0}\\{1}", tail, Name);
            Definition.SaveIntermediateValues();
        }

        /// <summary>
        /// An option counts as selected when its numeric value equals the task's current state.
        /// </summary>
        bool IsStateSelected(EnumValueModel model)
        {
            return model.Value == (int)_ds.State;
        }
    }
}
