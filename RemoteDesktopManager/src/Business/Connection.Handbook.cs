using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class Connection
    {
        /// <summary>The documentation type this entry inherits from its groups (see HandbookManager).</summary>
        public DocumentationType GetInheritedDocumentationType(ConnectionEngine engine = null) => HandbookManager.GetInheritedDocumentationType(this, engine);
    }
}
