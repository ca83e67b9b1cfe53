using System.Security.Cryptography.X509Certificates;
using Client.Helpers;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lists the certificates of one store. In select mode the thumbprint of the selected row is
    /// read from Thumbprint after an Ok response; otherwise the list is only shown.
    /// </summary>
    public class SelectCertificateThumbprintWindow : BaseModalDialog
    {
        private const int THUMBPRINT_COLUMN = 2;

        [Builder.Object] private readonly Button butOk = null;
        [Builder.Object] private readonly TreeView tvCertificates = null;

        private readonly ListStore certificates = new ListStore(typeof(string), typeof(string), typeof(string), typeof(string));

        public SelectCertificateThumbprintWindow(StoreName storeName, StoreLocation storeLocation, bool selectMode = true) : this(storeName, storeLocation, selectMode, BuilderHelper.CreateBuilder())
        {
        }

        private SelectCertificateThumbprintWindow(StoreName storeName, StoreLocation storeLocation, bool selectMode, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectCertificateThumbprintWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.tvCertificates.AppendColumn("Subject", new CellRendererText(), "text", 0);
            this.tvCertificates.AppendColumn("Issuer", new CellRendererText(), "text", 1);
            this.tvCertificates.AppendColumn("Thumbprint", new CellRendererText(), "text", THUMBPRINT_COLUMN);
            this.tvCertificates.AppendColumn("Expiration", new CellRendererText(), "text", 3);
            this.tvCertificates.Model = this.certificates;

            using (var store = new X509Store(storeName, storeLocation))
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (var certificate in store.Certificates)
                {
                    this.certificates.AppendValues(certificate.Subject, certificate.Issuer, certificate.Thumbprint, certificate.NotAfter.ToString("d"));
                }
            }

            // Without select mode there is nothing to choose: the window only lists the store.
            this.butOk.Visible = selectMode;
        }

        /// <summary>The selected certificate's thumbprint, or an empty string when no row is selected.</summary>
        public string Thumbprint => this.tvCertificates.Selection.GetSelected(out var model, out var iter)
            ? (string)model.GetValue(iter, THUMBPRINT_COLUMN)
            : string.Empty;
    }
}
