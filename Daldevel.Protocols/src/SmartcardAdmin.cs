/*
 * Lists certificates from smartcard providers and converts a certificate's public key into the
 * core's public-key text format. Core log messages arrive through the Upper callback and collect
 * in logText. Each public method clears that text first, so LogText reflects only the latest
 * operation.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Daldevel.Protocols.Core;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.X509;

namespace Daldevel.Protocols;

public class SmartcardAdmin
{
    private readonly Upper upper;
    public string LogText => logText.ToString();

    private readonly StringBuilder logText = new StringBuilder();

    public SmartcardAdmin()
    {
        upper = new Upper(OnCallback);
    }

    public X509Certificate2[] GetCertificates()
    {
        logText.Clear();
        var smartcard = new Smartcard(upper);

        // Each configured PKCS#11 module path is registered under a "PKCS11:" prefix; CAPI is
        // added on Windows only. On other systems with no paths configured, no provider is
        // registered.
        if (DaldevelProtocols.Pkcs11ProviderPaths is { } paths)
        {
            foreach (var path in paths)
            {
                smartcard.AddProvider("PKCS11:" + path);
            }
        }

        if (OperatingSystem.IsWindows())
            smartcard.AddProvider("CAPI");

        return smartcard.GetCertificates();
    }

    public string GetPublicKeyFromCertificate(X509Certificate2 certificate)
    {
        logText.Clear();
        var parser = new X509CertificateParser();
        // The DER bytes are re-parsed with BouncyCastle to get typed key parameters that RsaKey
        // and EcdsaKey accept.
        var parsed = parser.ReadCertificate(certificate.RawData);
        var instance = parsed.GetPublicKey();

        Core.PublicKey key;

        if (instance is RsaKeyParameters rsaKeyParameters)
        {
            key = RsaKey.From(rsaKeyParameters);
        }
        else if (instance is ECPublicKeyParameters ecPublicKeyParameters)
        {
            key = EcdsaKey.From(ecPublicKeyParameters);
        }
        else
        {
            // Key types other than RSA and EC are logged and yield an empty string instead of an
            // exception.
            upper.LogMessage($"The certificate has an unsupported key type {instance.GetType()}");
            return string.Empty;
        }
        
        return Core.PublicKey.SavePublic(key, upper);
    }

    private void OnCallback(Callback args)
    {
        // Only log callbacks are handled; all other callback methods are ignored.
        switch ((Callback.Method)args.MethodId)
        {
            case Callback.Method.LOG when args is CallbackLog log:
                logText.Append(log.Text);
                break;
        }
    }
}
