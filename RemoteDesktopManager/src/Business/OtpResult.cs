namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A generated (or typed) one-time password, the seconds it stays valid and how its generation went.</summary>
    public class OtpResult
    {
        public string Code { get; set; } = string.Empty;

        public int RemainingSeconds { get; set; }

        public OTPResultStatus Status { get; set; }

        public OTPInfo OTPInfo { get; set; }
    }
}
