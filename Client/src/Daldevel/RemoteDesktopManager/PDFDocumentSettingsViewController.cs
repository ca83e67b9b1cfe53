/*
 * Settings editor for PDF document entries, picked through its EditorForTypeDescriptor attribute.
 * After the nib loads, it creates a general document settings controller and binds that
 * controller's IsNew to this one. It also copies the current value across directly, then puts the
 * general settings view into the first tab.
 */
using System;

using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PDFDocumentSettingsViewController")]
    [EditorForTypeDescriptor(typeof(PDFDocumentTypeDescriptor))]
    public class PDFDocumentSettingsViewController : BaseSettingsViewController
    {
        public PDFDocumentSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PDFDocumentSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public PDFDocumentSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "PDFDocumentSettingsViewController", NSBundle.MainBundle)
        {
        }

        #pragma warning disable 0169
        #pragma warning disable 0649

        [Outlet]
        private NSTabView tvTabs { get; set; }

        #pragma warning restore 0169
        #pragma warning restore 0649

        public PDFDocumentSettingsView View
        {
            get { return (PDFDocumentSettingsView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            var generalSettings = new GeneralDocumentSettingsViewController(ConnectionTypeDescriptor);
            // Besides the binding, the next line copies the current value across directly.
            generalSettings.Bind(@"IsNew".ToNSString(), this, @"IsNew", ObjectHelper.NSDictionaryEmpty);
            generalSettings.IsNew = IsNew;

            // Indexes tab 0, so the nib must define at least one tab; the general settings view
            // becomes that tab's content.
            this.tvTabs.Items[0].View = generalSettings.View;
        }
    }
}
