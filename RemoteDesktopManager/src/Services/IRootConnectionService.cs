/*
 * Declares an IService holding a root Connection. It offers permission and presence flags, Clear,
 * and Save.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRootConnectionService : IService
    {
        void Clear();
        bool CanAddInRoot { get; }
        bool CanEditRoot { get; }
        bool HasCredentialRoot { get; }
        bool HasRootConnection { get; }
        /// <summary>
        /// Unlike the other members, RootConnection can also be assigned directly through its
        /// setter.
        /// </summary>
        Connection RootConnection { get; set; }
        void Save(Connection connection);
    }
}
