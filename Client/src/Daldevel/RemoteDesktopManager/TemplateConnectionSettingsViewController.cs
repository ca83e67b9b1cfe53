/*
 * Edits the template choice for the template session tool connection type. Its view loads from the
 * main bundle, and the browse action writes the chosen template's ID and name into the connection
 * model.
 */
using System;

using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TemplateConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(TemplateSessionToolConnectionTypeDescriptor))]
    public class TemplateConnectionSettingsViewController : BaseSettingsViewController
    {
        public TemplateConnectionSettingsViewController(IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public TemplateConnectionSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }
		
        /// <summary>
        /// Passes the descriptor, the nib name returned by the call on A with 75466, and the main
        /// bundle.
        /// </summary>
        public TemplateConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(75466), NSBundle.MainBundle)
        {
        }
        
        /// <summary>
        /// The cast throws if the loaded view is not a TemplateConnectionSettingsView.
        /// </summary>
        public new TemplateConnectionSettingsView View
        {
            get { return (TemplateConnectionSettingsView)base.View; }
        }

        [Action("butBrowseClick:")]
        private void OnbutBrowseClick(NSObject sender)
        {
            var template = Kernel.TemplateService.SelectTemplate(true);
            // A null result leaves the model's template ID and name unchanged. Otherwise both are
            // set together, with the ID stored as a string.
            if (template != null)
            {   
                ConnectionModel.Tools.TemplateID = template.ID.ToString();
                ConnectionModel.Tools.TemplateName = template.TemplateName;
            }
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
