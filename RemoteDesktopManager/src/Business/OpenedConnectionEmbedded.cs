namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using Daldevel.RemoteDesktopManager.Forms;
    using Daldevel.RemoteDesktopManager.Managers;

    /// <summary>
    /// Represent an opened connection hosted in an embedded container (a tab of the main window or an undocked window).
    /// </summary>
    public class OpenedConnectionEmbedded : OpenedConnection
    {
        /// <summary>
        /// The container must not be null: its hash code is the id.
        /// </summary>
        public OpenedConnectionEmbedded(Guid connectionId, ConnectionType connectionType, string connectionSubType,
                                        string title, DateTime startTime, IForm embeddedContainer)
            : base(embeddedContainer.GetHashCode().ToString(), connectionId, connectionType, connectionSubType, title, OpenedMode.Embedded, startTime)
        {
            EmbeddedContainer = embeddedContainer;
        }

        /// <summary>
        /// Gets the container that hosts the session.
        /// </summary>
        public IForm EmbeddedContainer { get; private set; }

        public override void Close()
        {
            Kernel.EmbeddedViewService.Close(EmbeddedContainer);
        }

        public override void Focus()
        {
            if (EmbeddedContainer is IBaseEmbeddedView view)
            {
                Kernel.EmbeddedViewService.FocusEmbeddedView(view);
            }
        }
    }
}
