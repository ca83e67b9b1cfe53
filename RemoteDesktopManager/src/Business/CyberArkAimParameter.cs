namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a CyberArk AIM password request asks for: the web service (AimUrl, ApplicationName), the
    /// application ID and its client certificate, and the account (Safe, Folder, Object).
    /// </summary>
    public class CyberArkAimParameter
    {
        public string AimUrl { get; set; }

        public string AppID { get; set; }

        public string ApplicationName { get; set; }

        public CyberArkAimCertificateMode CertificateMode { get; set; }

        public string CertificateThumbprint { get; set; }

        public string Folder { get; set; }

        public string Object { get; set; }

        public bool PromptForReason { get; set; }

        public string Safe { get; set; }
    }
}
