/*
 * Certificate-failure prompt built on the actions dialog. It names the first certificate's DNS
 * name and offers Continue, Continue and Remember and Abort as stacked buttons. It also adds
 * Diagnose and View Certificate buttons to the action area. Diagnose runs a certificate diagnosis
 * on the stored collection and chain and shows the report in a long message dialog.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Security.Cryptography.X509Certificates;
using Button = Gtk.Button;

namespace Client.Windows.Messages
{
    public partial class ValidateCertificateWindow : ActionsMessageDialog
    {
        private readonly X509Certificate2Collection collection;
        private readonly X509Chain chain;
        private readonly Button butDiagnose;
        private readonly Button butViewCertificate;

        public ValidateCertificateWindow(X509Certificate2Collection certificate2Collection, X509Chain chain)
            : base(ImageResources.GetSvgLargeImage(SvgNames.Certificate),
                certificate2Collection.Count > 1
                    ? string.Format(MsgResources.TheCertificateForXAndXMoreCouldntBeVerifiedDoYouWantToContinue, certificate2Collection[0].GetNameInfo(X509NameType.DnsName, false), certificate2Collection.Count - 1)
                    : string.Format(UIResources.lblTheCertificateForXCouldntBeVerifiedDoYouWantToContinue, certificate2Collection[0].GetNameInfo(X509NameType.DnsName, false)),
                true,
                UIResources.lblContinue,
                UIResources.lblContinueAndRemember,
                UIResources.lblAbort,
                null)

        {

            this.collection = certificate2Collection;
            this.chain = chain;

            this.butDiagnose = new Button() { Label = UIResources.butDiagnose };
            this.butDiagnose.Clicked += OnDiagnose;
            // The label switches to the plural form when the collection holds more than one
            // certificate.
            this.butViewCertificate = new Button() { Label = certificate2Collection.Count > 1 ? UIResources.butViewCertificates : UIResources.butViewCertificate };
            this.butViewCertificate.Clicked += OnViewCertificate;

            this.horizontalButtonBox.Add(this.butDiagnose);
            this.horizontalButtonBox.Add(this.butViewCertificate);

            // Diagnosing needs a chain, so without one the button is hidden and disabled.
            this.butDiagnose.Visible = this.butDiagnose.Sensitive = this.chain != null;
            this.butViewCertificate.Visible = this.butViewCertificate.Sensitive = this.collection.Any();
        }

        private void OnDiagnose(object sender, EventArgs args)
        {
            if (this.chain == null)
            {
                return;
            }

            string detail = ApplicationManager.DiagnoseCertificate(collection, chain);

            LongMessageDialog longMessageDialog = new LongMessageDialog(ImageResources.GetSvgLargeImage(SvgNames.Certificate), UIResources.gbDiagnoseCertificate, detail);

            // Runs the report dialog modally and disposes it even if Run throws.
            try
            {
                longMessageDialog.Run();
            }
            finally
            {
                longMessageDialog?.Dispose();
            }
        }
    }
}
