// Stand-in for the maker's gateway token library: the claims of session, tunnel and KDC tokens, signed as JWTs.
using System.Security.Cryptography;
using System.Text;
using Daldevel.Gateway.Client.Model;
using Daldevel.Picky;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldevel.Gateway.Utils
{
    /// <summary>A destination: scheme, host and optional port ("tcp://host:3389"), or a URL.</summary>
    public class TargetAddr
    {
        public TargetAddr(string scheme, string host, int? port)
        {
            Scheme = scheme;
            Host = host;
            Port = port is null or < 0 ? null : port;
        }

        public TargetAddr(Uri url) : this(url.Scheme, url.Host, url.IsDefaultPort ? null : url.Port)
        {
        }

        public string Scheme { get; }

        public string Host { get; }

        public int? Port { get; }

        /// <summary>"scheme://host:port" or "host:port" (tcp); throws FormatException otherwise.</summary>
        public static TargetAddr Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new FormatException("Empty target address.");

            var withScheme = text.Contains("://") ? text : "tcp://" + text;
            if (!Uri.TryCreate(withScheme, UriKind.Absolute, out var uri) || string.IsNullOrEmpty(uri.Host))
                throw new FormatException($"Invalid target address: {text}");

            return new TargetAddr(uri.Scheme, uri.Host, uri.Port > 0 ? uri.Port : null);
        }

        public override string ToString() => Port.HasValue ? $"{Scheme}://{Host}:{Port}" : $"{Scheme}://{Host}";
    }

    /// <summary>The claims every gateway token carries: the gateway it is for and its validity.</summary>
    public abstract class GatewayClaims
    {
        protected GatewayClaims(Guid scopeGatewayId) => ScopeGatewayId = scopeGatewayId;

        public Guid ScopeGatewayId { get; }

        public TimeSpan Lifetime { get; set; } = TimeSpan.FromMinutes(15);

        /// <summary>The token's content type header.</summary>
        public abstract string ContentType { get; }

        internal virtual JObject ToJson()
        {
            var now = DateTimeOffset.UtcNow;
            return new JObject
            {
                ["jet_gw_id"] = ScopeGatewayId.ToString(),
                ["jti"] = Guid.NewGuid().ToString(),
                ["iat"] = now.ToUnixTimeSeconds(),
                ["nbf"] = now.ToUnixTimeSeconds(),
                ["exp"] = (now + Lifetime).ToUnixTimeSeconds(),
            };
        }
    }

    /// <summary>A session forwarded to one destination (and its alternates) with an application protocol.</summary>
    public class AssociationClaims : GatewayClaims
    {
        public AssociationClaims(Guid scopeGatewayId, TargetAddr destinationHost, ApplicationProtocol? applicationProtocol, Guid associationId) : base(scopeGatewayId)
        {
            DestinationHost = destinationHost;
            ApplicationProtocol = applicationProtocol;
            AssociationId = associationId;
        }

        public TargetAddr DestinationHost { get; }

        public ApplicationProtocol? ApplicationProtocol { get; }

        public Guid AssociationId { get; }

        public List<TargetAddr> AlternateDestinations { get; set; }

        public override string ContentType => "ASSOCIATION";

        internal override JObject ToJson()
        {
            var json = base.ToJson();
            json["jet_aid"] = AssociationId.ToString();
            json["jet_ap"] = ApplicationProtocol?.ToString().ToLowerInvariant();
            json["jet_cm"] = "fwd";
            json["dst_hst"] = DestinationHost.ToString();
            if (AlternateDestinations is { Count: > 0 })
                json["dst_alt"] = new JArray(AlternateDestinations.Select(d => d.ToString()));
            return json;
        }
    }

    /// <summary>A tunnel (JMUX) session: one destination and additional ones, possibly any for HTTP.</summary>
    public class JmuxClaims : GatewayClaims
    {
        private bool httpAllowAnyAdditional;
        private bool httpExpandAdditionals;

        public JmuxClaims(Guid scopeGatewayId, TargetAddr destination, ApplicationProtocol? applicationProtocol, Guid associationId) : base(scopeGatewayId)
        {
            Destination = destination;
            ApplicationProtocol = applicationProtocol;
            AssociationId = associationId;
        }

        public TargetAddr Destination { get; }

        public ApplicationProtocol? ApplicationProtocol { get; }

        public Guid AssociationId { get; }

        public List<TargetAddr> AdditionalDestinations { get; set; }

        public override string ContentType => "JMUX";

        /// <summary>Lets an HTTP session reach any additional host.</summary>
        public void HttpAllowAnyAdditional() => httpAllowAnyAdditional = true;

        /// <summary>Lets an HTTP session reach the other ports and schemes of its destinations.</summary>
        public void HttpExpandAdditionals() => httpExpandAdditionals = true;

        internal override JObject ToJson()
        {
            var json = base.ToJson();
            json["jet_aid"] = AssociationId.ToString();
            json["jet_ap"] = ApplicationProtocol?.ToString().ToLowerInvariant();
            json["dst_hst"] = Destination.ToString();
            if (AdditionalDestinations is { Count: > 0 })
                json["dst_addl"] = new JArray(AdditionalDestinations.Select(d => d.ToString()));
            json["jet_http_any"] = httpAllowAnyAdditional;
            json["jet_http_expand"] = httpExpandAdditionals;
            return json;
        }
    }

    /// <summary>Access to the gateway's Kerberos KDC proxy for one realm.</summary>
    public class KdcClaims : GatewayClaims
    {
        public KdcClaims(Guid scopeGatewayId, string kdcServerUrl, string realm) : base(scopeGatewayId)
        {
            KdcServerUrl = kdcServerUrl;
            Realm = realm;
        }

        public string KdcServerUrl { get; }

        public string Realm { get; }

        public override string ContentType => "KDC";

        internal override JObject ToJson()
        {
            var json = base.ToJson();
            json["krb_kdc"] = KdcServerUrl;
            json["krb_realm"] = Realm;
            return json;
        }
    }

    public class SignedToken
    {
        public SignedToken(string token) => Token = token;

        public string Token { get; }
    }

    public static class TokenUtils
    {
        /// <summary>The claims as a JWT signed with the key (RS256, or ES256 for an EC key); kid names the gateway's public key.</summary>
        public static SignedToken Sign(GatewayClaims claims, PrivateKey key, string kid)
        {
            var alg = key.Key is ECDsa ? "ES256" : "RS256";
            var header = new JObject { ["alg"] = alg, ["typ"] = "JWT", ["cty"] = claims.ContentType, ["kid"] = kid };
            var input = Encode(Encoding.UTF8.GetBytes(header.ToString(Formatting.None))) + "." + Encode(Encoding.UTF8.GetBytes(claims.ToJson().ToString(Formatting.None)));
            var data = Encoding.ASCII.GetBytes(input);
            var signature = key.Key switch
            {
                RSA rsa => rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1),
                ECDsa ec => ec.SignData(data, HashAlgorithmName.SHA256),
                _ => throw new CryptographicException("Unsupported key."),
            };
            return new SignedToken(input + "." + Encode(signature));
        }

        private static string Encode(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
