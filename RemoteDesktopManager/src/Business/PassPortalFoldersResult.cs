/*
 * Folder list result: a Response flag, a Message and the Folders array.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalFoldersResult
    {
        public PassPortalFolder[] Folders { get; set; }
        public string Message { get; set; }
        public bool Response { get; set; }
        public PassPortalFoldersResult(bool response, string message, PassPortalFolder[] folders)
        {
            this.Response = response;
            this.Message = message;
            this.Folders = folders;
        }

        /// <summary>
        /// Leaves Folders null, Message null and Response false, for code or deserializers that set
        /// the fields afterwards.
        /// </summary>
        public PassPortalFoldersResult()
        {

        }
    }
}
