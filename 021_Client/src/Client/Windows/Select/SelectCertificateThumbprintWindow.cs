using System;
using System.Security.Cryptography.X509Certificates;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lists the certificates of a store (subject, issuer, expiry, thumbprint). With selection
    /// allowed, OK returns the chosen certificate's thumbprint; otherwise the list is only shown.
    /// </summary>
    public class SelectCertificateThumbprintWindow : BaseModalDialog
    {
        private const int MODEL_COLUMN_THUMBPRINT = 3;

        [Builder.Object] private readonly TreeView tvCertificates;
        [Builder.Object] private readonly ListStore storeCertificates;
        [Builder.Object] private readonly Button butOk;

        private readonly bool allowSelect;

        public SelectCertificateThumbprintWindow(StoreName storeName, StoreLocation storeLocation, bool allowSelect = true)
        {
            this.allowSelect = allowSelect;

            using (var store = new X509Store(storeName, storeLocation))
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                foreach (var certificate in store.Certificates)
                {
                    this.storeCertificates.AppendValues(certificate.Subject, certificate.Issuer, certificate.NotAfter.ToString(), certificate.Thumbprint);
                }
            }

            this.butOk.Visible = allowSelect;
            this.butOk.Sensitive = false;
        }

        /// <summary>The chosen certificate's thumbprint; empty until OK.</summary>
        public string Thumbprint { get; private set; } = string.Empty;

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.butOk.Sensitive = this.allowSelect && this.tvCertificates.Selection.GetSelected(out _, out _);
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (!this.tvCertificates.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
            {
                return;
            }

            this.Thumbprint = (string)model.GetValue(iter, MODEL_COLUMN_THUMBPRINT);
            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }
    }
}
