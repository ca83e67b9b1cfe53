/*
 * Wraps a business RemoteTaskDefinition in an NSObject so Cocoa key-value observers can bind to
 * its data, actions, triggers, registration info and settings. The Data setter also raises a .NET
 * PropertyChanged event. Action and trigger edits copy the current list, change the copy and hand
 * it to SetActions or SetTriggers. Those two methods bracket the assignment with
 * WillChangeValue/DidChangeValue so observers see each change. The registration info and settings
 * wrappers are created on first read and then cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Client.Scaffolds
{
    public class RemoteTaskDefinitionModel : NSObject
    {
        /// <summary>
        /// Raised only by the Data setter, with the .NET property name "Data" rather than the KVC
        /// key.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The wrapped definition, which every property reads and writes. Only the Data getter
        /// tolerates it being null; the other members dereference it directly.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.RemoteTaskDefinition m_remoteTaskDefinition;

        /// <summary>
        /// Constructor taking a native handle; it starts with a new, empty definition.
        /// </summary>
        public RemoteTaskDefinitionModel(IntPtr handle) : base(handle)
        {
            m_remoteTaskDefinition = new Daldevel.RemoteDesktopManager.Business.RemoteTaskDefinition();
        }

        /// <summary>
        /// Stores the caller's instance itself, so changes made through this model are visible
        /// through that reference.
        /// </summary>
        public RemoteTaskDefinitionModel(Daldevel.RemoteDesktopManager.Business.RemoteTaskDefinition remoteTaskDefinition)
        {
            this.m_remoteTaskDefinition = remoteTaskDefinition;
        }

        [Export("data")]
        public string Data
        {
            get
            {
                // A missing definition yields null, while a definition with null Data yields an
                // empty string.
                if (m_remoteTaskDefinition == null)
                {
                    return null;
                }
                return m_remoteTaskDefinition.Data != null ? m_remoteTaskDefinition.Data : string.Empty;
            }
            set
            {
                // Notifies only when the value differs, and does so by hand because the "data" key
                // is excluded from automatic notification below.
                if (this.m_remoteTaskDefinition.Data != value)
                {
                    WillChangeValue("data");
                    m_remoteTaskDefinition.Data = value;
                    DidChangeValue("data");
                    OnPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// Tells the KVO runtime which keys get automatic change notifications: false for "data",
        /// true for every other key.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            string[] excluded = null;

            if (excluded != null)
            {
                if (excluded.Contains(key))
                {
                    return false;
                }
            }

            if (key == "data")
            {
                return false;
            }
            return true;
        }


        [Export("actions")]
        public RemoteTaskActionModel[] Actions
        {
            get
            {
                // Each read builds new wrapper objects, so compare elements by their
                // RemoteTaskAction, not by wrapper identity.
                if (m_remoteTaskDefinition.Actions != null)
                {
                    return m_remoteTaskDefinition.Actions.Select(c => new RemoteTaskActionModel(c)).ToArray();
                }
                return new RemoteTaskActionModel[] { };
            }
            set
            {
                // A null array clears the actions to an empty list rather than storing null.
                if (value != null)
                {
                    SetActions(value.Select(c => c.RemoteTaskAction).ToList());
                }
                else
                {
                    SetActions(new List<RemoteTaskAction>());
                }
            }
        }


        /// <summary>
        /// Built from the definition's RegistrationInfo at first access and not rebuilt afterwards.
        /// </summary>
        private RemoteTaskRegistrationInfoModel remoteTaskRegistrationInfoModel;

        [Export("registrationInfo")]
        public RemoteTaskRegistrationInfoModel RegistrationInfo
        {
            get
            {
                if (remoteTaskRegistrationInfoModel == null)
                {
                    remoteTaskRegistrationInfoModel = new RemoteTaskRegistrationInfoModel(m_remoteTaskDefinition.RegistrationInfo);
                }
                return remoteTaskRegistrationInfoModel;
            }
        }

        /// <summary>
        /// Exposes the wrapped definition itself to managed callers; it is not exported to KVC.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.RemoteTaskDefinition RemoteTaskDefinition
        {
            get
            {
                return m_remoteTaskDefinition;
            }
        }

        private RemoteTaskSettingsModel m_remoteTaskSettingsModel;

        [Export("settings")]
        public RemoteTaskSettingsModel Settings
        {
            get
            {
                if (m_remoteTaskSettingsModel == null)
                {
                    m_remoteTaskSettingsModel = new RemoteTaskSettingsModel(m_remoteTaskDefinition.Settings);
                }
                return m_remoteTaskSettingsModel;
            }
        }

        [Export("triggers")]
        public RemoteTaskTriggerModel[] Triggers
        {
            get
            {
                if (m_remoteTaskDefinition.Triggers != null)
                {
                    // Like Actions, each read returns fresh wrappers, and a null list reads as an
                    // empty array.
                    return m_remoteTaskDefinition.Triggers.Select(c => new RemoteTaskTriggerModel(c)).ToArray();
                }
                return new RemoteTaskTriggerModel[] { };
            }
            set
            {
                if (value != null)
                {
                    SetTriggers(value.Select(c => c.RemoteTaskTrigger).ToList());
                }
                else
                {
                    SetTriggers(new List<RemoteTaskTrigger>());
                }
            }
        }

        public void AddAction(RemoteTaskAction action)
        {
            if (action == null)
            {
                return;
            }

            // A fresh list is built and assigned, so two existing actions plus this one give a
            // three-item list that SetActions reports as one change.
            var actionList = this.Actions.Select(c => c.RemoteTaskAction).ToList();

            actionList.Add(action);
            SetActions(actionList);
        }

        public void AddTrigger(RemoteTaskTrigger trigger)
        {
            if (trigger == null)
            {
                return;
            }

            var triggerList = this.Triggers.Select(c => c.RemoteTaskTrigger).ToList();

            triggerList.Add(trigger);
            SetTriggers(triggerList);
        }

        /// <summary>
        /// Delegates to the settings wrapper, creating it on first use.
        /// </summary>
        public void LoadIntermediateValues()
        {
            Settings.LoadIntermediateValues();
        }

        public void RemoveActions(RemoteTaskAction[] actions)
        {
            // A null or empty array returns without sending any change notification.
            if (actions == null || actions.Length < 1)
            {
                return;
            }

            var existing = this.Actions.Select(c => c.RemoteTaskAction).ToList();

            // List.Remove drops only the first equal element per entry and ignores entries that
            // are absent. For example, removing [a] from [a,b,a] leaves [b,a].
            actions.ForEach(c => existing.Remove(c));
            SetActions(existing);
        }

        public void RemoveTriggers(RemoteTaskTrigger[] triggers)
        {
            if (triggers == null || triggers.Length < 1)
            {
                return;
            }

            var existing = this.Triggers.Select(c => c.RemoteTaskTrigger).ToList();

            triggers.ForEach(c => existing.Remove(c));
            SetTriggers(existing);
        }

        public void ReplaceAction(RemoteTaskAction oldAction, RemoteTaskAction newAction)
        {
            if (oldAction == null || newAction == null)
            {
                return;
            }

            var actions = this.Actions.Select(c => c.RemoteTaskAction).ToList();
            // Only the first match is replaced: replacing a with c in [a,b,a] gives [c,b,a]. If
            // oldAction is absent, the list is unchanged but observers are still notified.
            if (actions.Contains(oldAction))
            {
                int index = actions.IndexOf(oldAction);
                actions[index] = newAction;
            }
            SetActions(actions);
        }

        public void ReplaceTrigger(RemoteTaskTrigger oldTrigger, RemoteTaskTrigger newTrigger)
        {
            if (oldTrigger == null || newTrigger == null)
            {
                return;
            }

            var triggers = this.Triggers.Select(c => c.RemoteTaskTrigger).ToList();
            // Same rules as ReplaceAction: the first match only, and a notification even when
            // nothing matched.
            if (triggers.Contains(oldTrigger))
            {
                int index = triggers.IndexOf(oldTrigger);
                triggers[index] = newTrigger;
            }
            SetTriggers(triggers);
        }

        public void SaveIntermediateValues()
        {
            Settings.SaveIntermediateValues();
        }

        /// <summary>
        /// Stores the given list reference directly; later changes to that list bypass KVO.
        /// </summary>
        public void SetActions(List<RemoteTaskAction> actions)
        {
            WillChangeValue("actions");
            m_remoteTaskDefinition.Actions = actions;
            DidChangeValue("actions");
        }

        /// <summary>
        /// Like SetActions, it keeps the caller's list and notifies "triggers" observers around the
        /// assignment.
        /// </summary>
        public void SetTriggers(List<RemoteTaskTrigger> triggers)
        {
            WillChangeValue("triggers");
            m_remoteTaskDefinition.Triggers = triggers;
            DidChangeValue("triggers");
        }
    }
}
