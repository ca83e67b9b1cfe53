/*
 * Forwards option change signals to every registered dispatcher that is ready. Changes are
 * buffered while any dispatcher is not ready. A dispatcher registered with ready set to false must
 * later call SignalDispatcherReady to mark itself ready and replay the buffered changes.
 * Dispatchers, the buffer and its clear flag are shared static state.
 */
using System.Collections.Generic;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Interfaces;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class OptionChangeManager
	{
		#region Static Members

		private static readonly List<IOptionChangeDispatcher> dispatchers = new List<IOptionChangeDispatcher>();
		private static readonly List<OptionChange> changes = new List<OptionChange>();
		/// <summary>
		/// Set to false while some dispatcher is not ready, so replaying to one dispatcher keeps
		/// the buffer for the others.
		/// </summary>
		static bool canClearChangesBuffer = true;
            #endregion

            #region Static Methods

            /// <summary>
            /// Ready dispatchers get the change at once. If all are ready, or none are registered,
            /// the whole buffer is dropped; otherwise this change is appended.
            /// </summary>
            public static void SignalChanges(object sender, string optionName, object option)
		{
			var change = new OptionChange(sender, optionName, option);

            if (!SendChange(change))
			{
                canClearChangesBuffer = false;
                changes.Add(change);

			}
			else
			{
                canClearChangesBuffer = true;
                changes.Clear();
            }
		}

		public static void SignalDispatcherReady(IOptionChangeDispatcher sender)
		{
			sender.IsReady = true;
			SendAllChanges(sender);
		}

		public static void RegisterDispatcher(IOptionChangeDispatcher dispatcher, bool ready = true)
		{
			dispatcher.IsReady = ready;
            dispatchers.Add(dispatcher);
		}

		public static void UnregisterDispatcher(IOptionChangeDispatcher dispatcher)
		{
            dispatchers.Remove(dispatcher);
        }

		/// <summary>
		/// Ready dispatchers are still signalled even when the result is false because another one
		/// was not ready.
		/// </summary>
		private static bool SendChange(OptionChange change)
		{
		    var globalReady = true;
			foreach (var dispatcher in dispatchers)
			{
                if (!dispatcher.IsReady)
			    {
			        globalReady = false;
                }
                else
			    {
                    dispatcher.DispatchSignal(change.Sender, change.OptionName, change.Option);
                }
			}

		    return globalReady;
        }

		private static void SendAllChanges(IOptionChangeDispatcher dispatcher)
		{
			foreach (var change in changes)
			{
				dispatcher.DispatchSignal(change.Sender, change.OptionName, change.Option);
			}

			if(canClearChangesBuffer)
			    changes.Clear();
		}

            #endregion
        }
}
