// Stand-in for the maker's one-time-password library: time-based codes over the served Otp.NET package.
namespace Daldevel.Otp
{
    public enum OtpHashMode
    {
        Sha1,
        Sha256,
        Sha512,
    }

    /// <summary>A time-based one-time password generator (RFC 6238) for a shared key.</summary>
    public class Totp
    {
        private readonly OtpNet.Totp totp;

        public Totp(byte[] secretKey, int step = 30, OtpHashMode mode = OtpHashMode.Sha1, int totpSize = 6)
        {
            totp = new OtpNet.Totp(secretKey, step, (OtpNet.OtpHashMode)mode, totpSize);
        }

        /// <summary>The code for the current time.</summary>
        public string ComputeTotp() => totp.ComputeTotp();

        /// <summary>The code for the given UTC time.</summary>
        public string ComputeTotp(DateTime timestamp) => totp.ComputeTotp(timestamp);

        /// <summary>Seconds until the current code changes.</summary>
        public int RemainingSeconds() => totp.RemainingSeconds();
    }

    /// <summary>Base32 (RFC 4648) keys, as authenticator applications show them.</summary>
    public static class Base32Encoder
    {
        public static byte[] Decode(string input) => OtpNet.Base32Encoding.ToBytes(input);

        public static string Encode(byte[] data) => OtpNet.Base32Encoding.ToString(data);
    }
}
