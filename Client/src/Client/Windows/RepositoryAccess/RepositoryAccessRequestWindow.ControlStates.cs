using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.RepositoryAccess
{
    public partial class RepositoryAccessRequestWindow
    {
        /// <summary>
        /// The owner row needs a Hub with owners to choose from; a duration is asked only for a
        /// temporary access request: the preset duration, or the start and end times once the custom
        /// time frame is checked.
        /// </summary>
        private void SetControlStates()
        {
            var temporary = accessRequestType == RepositoryAccessRequestType.TemporaryAccess;
            sgOwner.Widgets.ForEach(widget => widget.Visible = cbOwner.Model != null && cbOwner.Model.IterNChildren() > 0);
            sgDuration.Widgets.ForEach(widget => widget.Visible = temporary);
            sgCustomTime.Widgets.ForEach(widget => widget.Visible = temporary && chkSetCustomTimeFrame.Active);
            cbDuration.Sensitive = !chkSetCustomTimeFrame.Active;
        }
    }
}
