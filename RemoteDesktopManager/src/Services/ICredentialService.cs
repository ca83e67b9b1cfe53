/*
 * Declares reading, writing, deleting and listing credentials by target name, with
 * ICredentialEntry exposing each listed entry's name.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ICredentialService : IService
    {
        void Delete(string targetName);
        ICredentialEntry[] GetAvailableEntries();
        /// <summary>
        /// user and password are out parameters, so they are assigned even when false is returned;
        /// check the result before using them.
        /// </summary>
        bool Read(string target, out string user, out string password);
        bool TargetNameExists(string targetName);
        bool Write(string target, string user, string password, string comment);
    }
}

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ICredentialEntry
    {
        string Name { get; }
    }
}
