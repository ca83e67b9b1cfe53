/*
 * Delivers option changes to every registered dispatcher, or queues them while the dispatchers are
 * not all ready. All state is static and shared by every caller. While queued, only the latest
 * change per option name is kept. Once SignalDispatcherReady finds every dispatcher ready, it
 * flushes the queue. Later changes are sent at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class OptionChangeManager
    {
        private static readonly List<IOptionChangeDispatcher> dispatchers = new List<IOptionChangeDispatcher>();
        private static readonly List<OptionChange> changes = new List<OptionChange>();
        /// <summary>
        /// Starts false, and only SignalDispatcherReady can set it true, so changes queue until
        /// some dispatcher signals ready.
        /// </summary>
        private static bool allDispatchersReady = false;

        public static void SignalChanges(object sender, string optionName, object option)
        {
            var change = new OptionChange(sender, optionName, option);

            if (!allDispatchersReady)
            {
                // A snapshot lets the loop remove entries; signalling "Theme" twice before
                // readiness leaves one queued change holding the second value.
                foreach (var old in changes.ToArray())
                {
                    if (old.OptionName != optionName) continue;
                    changes.Remove(old);
                }

                changes.Add(change);
                return;
            }
            
            SendChange(change);
            changes.Remove(change);
        }

        public static void SignalDispatcherReady(IOptionChangeDispatcher sender)
        {
            RegisterDispatcher(sender, true);
            // Recomputed over all dispatchers because RegisterDispatcher with ready true never
            // raises the flag from false.
            allDispatchersReady = dispatchers.All(d => d.IsReady);

            if (allDispatchersReady)
                SendAllChanges();
        }

        public static void RegisterDispatcher(IOptionChangeDispatcher dispatcher, bool ready = true)
        {
            dispatcher.IsReady = ready;
            // Registering a dispatcher that is not ready pauses delivery; ready true leaves the
            // flag unchanged.
            allDispatchersReady &= ready;

            if (!dispatchers.Contains(dispatcher))
                dispatchers.Add(dispatcher);
        }

        public static void UnregisterDispatcher(IOptionChangeDispatcher dispatcher)
        {
            dispatchers.Remove(dispatcher);

            if (dispatchers.Count != 0) 
                return;

            // Removing the last dispatcher resets readiness and discards pending changes.
            allDispatchersReady = false;
            changes.Clear();
        }

        private static void SendChange(OptionChange change)
        {
            foreach (IOptionChangeDispatcher dispatcher in dispatchers)
                dispatcher.DispatchSignal(change.Sender, change.OptionName, change.Option);
        }

        private static void SendAllChanges()
        {
            // Changes go out in the order of their latest signal; the snapshot allows removal
            // during iteration.
            foreach (var change in changes.ToArray())
            {
                SendChange(change);
                changes.Remove(change);
            }
        }
    }

    internal class OptionChange
    {
        public object Sender { get; private set; }
        public string OptionName { get; private set; }
        public object Option { get; private set; }
        public OptionChange(object sender, string optionName, object option)
        {
            Sender = sender;
            OptionName = optionName;
            Option = option;
        }
    }
}
