/*
 * Makes a random shared secret, turns it into six-digit time-based codes with HMAC-SHA1 over
 * 30-second steps, checks a typed code against those steps, and draws an enrollment QR code. The
 * secret string's ASCII bytes are the HMAC key, and those same bytes are Base32-encoded for the QR
 * payload, so callers must pass the same string to GetPassword, IsValid and GetQRCodeImage.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Utils;
using QRCoder;

namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// Google Authenticator (TOTP)
/// </summary>
public static class GoogleAuthenticatorManager
{
    private const int IN_BYTE_SIZE = 8;
    private const int OUT_BYTE_SIZE = 5;
    private static readonly char[] alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".ToCharArray();

    public static byte[] ConvertSecret(string secret)
    {
        return Encoding.ASCII.GetBytes(secret);
    }

    public static string GenerateSecret()
    {
        var secret = new byte[18];
        new RNGCryptoServiceProvider().GetBytes(secret);
        // 18 random bytes give 24 Base64 characters; the first 20 are kept, and '/' and '+' become
        // '0' and '1' so the secret holds only letters and digits.
        return Convert.ToBase64String(secret).Substring(0, 20).Replace('/', '0').Replace('+', '1');
    }

    public static string GetBase32Secret(string secret) => FromBase32(ConvertSecret(secret));

    public static string GetPassword(string secret, int interval)
    {
        return GetPassword(ConvertSecret(secret), interval);
    }

    public static string GetPassword(byte[] secret, int interval)
    {
        // The counter is Unix seconds divided by 30, shifted by interval steps; on little-endian
        // machines the reversal gives the big-endian bytes the HMAC input uses.
        var convB64 = BitConverter.GetBytes(Convert.ToInt64(DateUtils.GetUnixTimestampNow() / 30) + interval).Reverse().ToArray();

        using var hmac = new HMACSHA1(secret);
        var hash = hmac.ComputeHash(convB64);

        // The low nibble of the last hash byte (0 to 15) picks four bytes; the top bit is masked,
        // and the value modulo 1,000,000 is zero-padded, so 123 becomes "000123".
        var offset = hash.Last() & 0x0f;
        return
            ((((((hash[offset] & 0x7f) << 24) | ((hash[offset + 1] & 0xff) << 16) | ((hash[offset + 2] & 0xff) << 8) | (hash[offset + 3] & 0xff)) %
               1000000) % (int)Math.Pow(10, 6))).ToString(new string('0', 6));
    }

    public static bool IsValid(string secret, string password, int checkAdjacentIntervals = 1)
    {
        if (password == GetPassword(secret, 0))
        {
            return true;
        }

        // Match with adjacent intervals
        for (int i = 1; i <= checkAdjacentIntervals; i++)
        {
            if (password == GetPassword(secret, -i))
            {
                return true;
            }
        }

        return false;
    }

    public static string ScrubAccountName(string identity)
    {
        int index = identity.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase);
        if (index >= 0 && index < identity.Length)
        {
            identity = identity.Substring(index + 1);
        }

        return identity;
    }

    /// <summary>
    /// Emits one alphabet character per 5 bits, without '=' padding; remainder counts the bits of
    /// the current byte already used.
    /// </summary>
    private static string FromBase32(byte[] data)
    {
        var remainder = 0;
        var dataIndex = 0;

        //inbit 8, outbit 5, + padding
        var result = new StringBuilder(((data.Length + 7) * IN_BYTE_SIZE) / OUT_BYTE_SIZE);
        while (dataIndex < data.Length)
        {
            var currentByte = (data[dataIndex] >= 0) ? data[dataIndex] : (data[dataIndex] + 256);

            int digit;
            // Fewer than 5 bits are left, so the digit borrows from the next byte, or zeros after
            // the last one: with remainder 5, the low 3 bits are shifted left 2, the next byte's
            // top 2 bits fill them, and remainder becomes 2.
            if (remainder > 3)
            {
                int nextByte;
                if ((dataIndex + 1) < data.Length)
                {
                    nextByte = (data[dataIndex + 1] >= 0) ? data[dataIndex + 1] : (data[dataIndex + 1] + 256);
                }
                else
                {
                    nextByte = 0;
                }

                digit = currentByte & (0xff >> remainder);
                remainder = (remainder + OUT_BYTE_SIZE) % 8;
                digit <<= remainder;
                digit |= nextByte >> (8 - remainder);
                dataIndex++;
            }
            else
            {
                digit = (currentByte >> (8 - (remainder + OUT_BYTE_SIZE))) & 0x1F;
                remainder = (remainder + OUT_BYTE_SIZE) % 8;
                if (remainder == 0)
                {
                    dataIndex++;
                }
            }

            result.Append(alphabet[digit]);
        }

        return result.ToString();
    }

    public static byte[] GetQRCodeImage(string applicationName, string identity, string secret)
    {
        var secretBase32 = GetBase32Secret(secret);
        identity = ScrubAccountName(identity);

        var qrGenerator = new QRCodeGenerator();

        //Secret and identity must be base32.
        var oneTimePassword = new PayloadGenerator.OneTimePassword()
        {
            Secret = secretBase32,
            Issuer = applicationName,
            Label = identity
        };

        var qrCodeData = qrGenerator.CreateQrCode(oneTimePassword.ToString(), QRCodeGenerator.ECCLevel.M);
        var qrCode = new BitmapByteQRCode(qrCodeData);
        // Returns bitmap bytes at 4 pixels per QR module.
        var byteData = qrCode.GetGraphic(4);

        return byteData;
    }
}
