/*
 * Builds on ActionsMessageDialog to ask whether to continue with a server certificate that could
 * not be verified. It offers Continue, Continue and Remember, and Abort, plus Diagnose and View
 * certificate buttons in the horizontal button box. Diagnose shows the report from
 * ApplicationManager in a LongMessageDialog. View certificate writes the certificate as PEM to a
 * temporary file, opens it in gcr-viewer, waits for the viewer to exit, then deletes the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Client.Helpers;
using Client.Utils;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters.Widgets;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;

namespace Client.Windows.Messages
{
    public class ValidateCertificateWindow : ActionsMessageDialog
    {
        readonly X509Certificate2 cert;
        readonly X509Chain chain;

        readonly Button butDiagnose;
        readonly Button butViewCertificate;

        /// <summary>
        /// The trailing null label is skipped but makes the array four long, so Abort at index 2 is
        /// not last and also gets a vertical button. The three choices therefore respond 0, 1 and
        /// 2.
        /// </summary>
        public ValidateCertificateWindow(X509Certificate2 cert, X509Chain chain) : base(
            ImageResources.RibbonCertificateLarge, 
            string.Format(UIResources.lblTheCertificateForXCouldntBeVerifiedDoYouWantToContinue, cert.GetNameInfo(X509NameType.DnsName, false)),
            true,
            UIResources.butContinue, UIResources.butContinueAndRemember, UIResources.butAbort, null)
        {
            this.cert = cert;
            this.chain = chain;

            butDiagnose = new Button
            {
                Label = UIResources.butDiagnose
            };
            butDiagnose.Clicked += OnDiagnose;
            butViewCertificate = new Button
            {
                Label = UIResources.butViewCertificate
            };
            butViewCertificate.Clicked += OnViewCertificate;
            // The extra buttons are added after the base constructor has built the answer buttons.
            // Each is shown and enabled only when the certificate or chain it needs is present.
            horizontalButtonBox.Add(butDiagnose);
            horizontalButtonBox.Add(butViewCertificate);

            butDiagnose.Visible = butDiagnose.Sensitive = this.chain != null;
            butViewCertificate.Visible = butViewCertificate.Sensitive = this.cert != null;
        }

        void OnDiagnose(object sender, EventArgs args)
        {
            if (chain is null)
            {
                return;
            }

            var message = ApplicationManager.DiagnoseCertificate(this.cert, this.chain);

            // The nested dialog runs modally and is disposed as soon as Run returns.
            using var messageBox = new LongMessageDialog(ImageResources.RibbonCertificateLarge, UIResources.gbDiagnoseCertificate, message);
            messageBox.Run();
        }

        void OnViewCertificate(object sender, EventArgs args)
        {
            if (cert is null)
            {
                return;
            }

            // Without a friendly name, the text between the first and second '=' of the issuer
            // name is used, so "CN=Example CA" gives "Example CA".
            var name = string.IsNullOrWhiteSpace(cert.FriendlyName) ? cert.IssuerName.Name.Split('=')[1] : cert.FriendlyName;
            // Splitting on invalid file-name characters and joining with underscores replaces each
            // one, so "a/b" becomes "a_b".
            name = string.Join("_", name.Split(System.IO.Path.GetInvalidFileNameChars()));
            var tmpPath = System.IO.Path.Combine(FileManager.TempDirectory, $"{name}.pem");

            var contents = PemEncoding.Write("CERTIFICATE", cert.RawData);
            // PEM text is ASCII, so casting each char to a byte gives the file's bytes.
            File.WriteAllBytes(tmpPath, contents.Select(c => (byte)c).ToArray());
        
            using var process = new System.Diagnostics.Process();

            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = "gcr-viewer";
            process.StartInfo.ArgumentList.Add(tmpPath);
            process.Start();
            // Waiting for the viewer to exit keeps the temporary file in place while it is open.
            // The file is deleted only after the viewer closes.
            process.WaitForExit();

            File.Delete(tmpPath);
        }
    }
}
