/*
 * Defines event argument classes for a macOS remote desktop client that carry connection results,
 * certificate details and credentials. The two certificate classes start with IsValid false and
 * the authentication class starts with Authenticate false, so a handler that does not set them
 * leaves them at false. The authentication arguments expose settable credential properties, so a
 * handler can fill in or replace them on the same object.
 */
using AppKit;
using Foundation;
using System;
using Security;
using RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    public class OnConnectedEventArgs : System.EventArgs
    {
        public OnConnectedEventArgs(bool connected)
        {
            this.Connected = connected;
        }

        /// <summary>
        /// Chains to the one-argument constructor, which already sets Connected, so the assignment
        /// below writes the same value a second time.
        /// </summary>
        public OnConnectedEventArgs(long result, string message, bool connected) : this(connected)
        {
            this.Connected = connected;
            this.Message = message;
            this.Result = result;
        }

        public bool Connected { get; private set; }
        public string Message { get; private set; }
        public long Result { get; private set; }
    }

    public class OnCertificateValidateEventArgs : System.EventArgs
    {
        public OnCertificateValidateEventArgs(string certSubject, string certIssuer, string certFingerprint)
        {
            this.CertificateSubject = certSubject;
            this.CertificateIssuer = certIssuer;
            this.CertificateFingerprint = certFingerprint;
            // Defaults to rejecting the certificate; a handler must set IsValid to true to accept
            // it.
            this.IsValid = false;
        }

        public string CertificateSubject { get; private set; }
        public string CertificateIssuer { get; private set; }
        public string CertificateFingerprint { get; private set; }
        public bool IsValid { get; set; }
    }

    public class OnX509CertificateValidateEventArgs : System.EventArgs
    {
        public OnX509CertificateValidateEventArgs(SecTrust certificateTrust, string hostname, int port, bool certValid, string sessionHost)
        {
            this.CertificateTrust = certificateTrust;
            this.Hostname = hostname;
            this.Port = port;
            // CertificateTrusted keeps the certValid flag passed in by the caller, while IsValid
            // starts false and is left for a handler to set.
            this.CertificateTrusted = certValid;
            this.SessionHost = sessionHost;
            this.IsValid = false;
        }

        public SecTrust CertificateTrust { get; private set; }
        public string Hostname { get; private set; }
        public int Port { get; private set; }
        public bool CertificateTrusted { get; private set; }
        public string SessionHost { get; private set; }
        public bool IsValid { get; set; }
    }

    public class OnAuthenticateEventArgs : System.EventArgs
    {
        public OnAuthenticateEventArgs(string serverHostname, string domain, string username, string password, bool authenticateGateway)
        {
            this.ServerHostname = serverHostname;
            this.Domain = domain;
            this.Username = username;
            this.Password = password;
            // Starts false and stays false unless a handler sets it to true.
            this.Authenticate = false;
            this.AuthenticateGateway = authenticateGateway;
        }

        public bool Authenticate { get; set; }
        public bool AuthenticateGateway { get; set; }
        /// <summary>
        /// Domain, Password and Username are settable so a handler can supply new credentials,
        /// while ServerHostname can only be set by the constructor.
        /// </summary>
        public string Domain { get; set; }
        public string Password { get; set; }
        public string ServerHostname { get; private set; }
        public string Username { get; set; }
    }
}
