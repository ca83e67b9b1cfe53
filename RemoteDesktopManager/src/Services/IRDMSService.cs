/*
 * Declares an IService that sends two-factor codes, either by mail through host, port and SSL
 * settings or by SMS through a Twilio account. It also creates an IRDMSConnectionDataSource.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRDMSService : IService
    {
        bool SendTwoFactorSmsCode(string host, int port, bool emailEnableSSL, string userName, string password, string twoFactorValidationCode, string specificEmail, string fromEmail);
        Message SendTwoFactorSmsTwilio(string twilioAccountSid, string twilioAuthToken, string twilioFrom, TwoFactorInfo twoFactorInfo);
        /// <summary>
        /// Takes the same mail parameters as SendTwoFactorSmsCode, plus an isPlainText flag.
        /// </summary>
        bool SendTwoFactorValidationCode(string host, int port, bool emailEnableSSL, string userName, string password, string twoFactorValidationCode, string specificEmail, string fromEmail, bool isPlainText);
        IRDMSConnectionDataSource CreateRDMSConnectionDataSource();
    }
}
