/*
 * Single password result: a Response flag, a Message and the Password text.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalPasswordResult
    {

        public PassPortalPasswordResult(bool response, string message, string password)
        {
            this.Response = response;
            this.Message = message;
            this.Password = password;
        }

        /// <summary>
        /// Leaves Password and Message null and Response false, for code or deserializers that set
        /// the fields afterwards.
        /// </summary>
        public PassPortalPasswordResult()
        {

        }
        public string Message { get; set; }
        public string Password { get; set; }
        public bool Response { get; set; }
    }
}
