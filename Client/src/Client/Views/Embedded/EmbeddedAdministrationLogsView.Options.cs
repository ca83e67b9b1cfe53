using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Utils;

namespace Client.Views.Embedded
{
    /// <summary>
    /// The filter lists of the administration log view: the date choices and the messages searched
    /// before, which the options keep (LogMessageFiltersArray).
    /// </summary>
    public partial class EmbeddedAdministrationLogsView
    {
        void LoadOptions()
        {
            storeDateFilter.Clear();
            WidgetUtils.PopulateLocalized(cbDateFilter, DateFilter.LastWeek);
            storeDateKind.Clear();
            WidgetUtils.PopulateLocalized(cbDateKind, ConnectionLogGridDateKind.Local);

            storeMessage.Clear();
            foreach (string message in OptionManager.Options.LogMessageFiltersArray ?? Array.Empty<string>())
                HintMessage(message);
        }

        /// <summary>
        /// The searched message goes first in the kept list, without repeating it.
        /// </summary>
        void AddLogMessageFilter()
        {
            if (Message == null)
                return;

            OptionManager.Options.LogMessageFiltersArray = (OptionManager.Options.LogMessageFiltersArray ?? Array.Empty<string>()).Where(m => m != Message).Prepend(Message).ToArray();
            storeMessage.Clear();
            foreach (string message in OptionManager.Options.LogMessageFiltersArray)
                HintMessage(message);
        }
    }
}
