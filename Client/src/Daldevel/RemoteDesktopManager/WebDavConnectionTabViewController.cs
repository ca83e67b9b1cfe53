/*
 * Edits the settings of a WebDAV connection data source and checks them before they are saved.
 * AwakeFromNib joins the model's Directory and FileName into one path, which the view edits
 * through the KVO-observable "fileName" key. It also wires the port and password controls to model
 * and controller properties through Cocoa bindings. OnBeforeOKClick validates the name, host and
 * path, then splits the edited path back into Directory and FileName on the model.
 */
using System;
using System.IO;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using Client.Scaffolds;
using Client;
using Client.Controls;


namespace Daldevel.RemoteDesktopManager
{
    [Register (nameof (WebDavConnectionTabViewController))]
    public class WebDavConnectionTabViewController : BgalvoTecSourceViewController
    {
        
        #region Constructors
        
        public WebDavConnectionTabViewController (IntPtr handle) : base (handle)
        {
        }

        
        [Export ("initWithCoder:")]
        public WebDavConnectionTabViewController (NSCoder coder) : base (coder)
        {
        }
        
        
        public WebDavConnectionTabViewController(WebDavConnectionDataSource model) : base (Strings.WebDavConfigurationDialogTitle, NSBundle.MainBundle, model)
        {

		}
        #endregion
        
        #region Fields
        [Outlet]
        PortSelectorView psPort {get; set;}
        
        [Outlet]
        RDMPasswordView pvPassword {get; set;}
        
        #endregion

        void ReleaseDesignerOutlets ()
        {
            if (psPort != null) {
                psPort.Dispose ();
                psPort = null;
            }

			if (pvPassword != null) {
				pvPassword.Dispose();
				pvPassword = null;
			}
        }
        /// <summary>
        /// Narrows the base data source to the WebDAV model; the cast yields null if the base holds
        /// a different model type.
        /// </summary>
        public WebDavConnectionDataSourceModel ConnectionDataSource {
            get { return base.ConnectionDataSource as WebDavConnectionDataSourceModel; }
            set { base.ConnectionDataSource = value; }
        }
        public new WebDavConnectionTabView View {
			get { return (WebDavConnectionTabView)base.View; }
        }

        string fileName;

        /// <summary>
        /// Exposed to Objective-C as "fileName" so nib bindings can read and write the combined
        /// path.
        /// </summary>
        [Export("fileName")]
        string _fileName
        {
            get { return fileName; }
            set
            {
                // The Will/Did pair tells KVO observers, such as bound text fields, that the value
                // changed; assigning the field directly would leave the UI stale.
                WillChangeValue("fileName");
                fileName = value;
                DidChangeValue("fileName");
            }
        }
        #region Methods 
		public override void AwakeFromNib()
		{
            base.AwakeFromNib();

            // WebDAV uses HTTP, so the port selector shows 80 as its default.
            psPort.DefaultPortLabel = 80;
			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = false;

            // Empty strings stand in for null parts because Path.Combine throws on null; for
            // example, Directory "/dav" and FileName "conns.xml" give "/dav/conns.xml".
            string path = Path.Combine(StringUtils.NullToEmpty(ConnectionDataSource.Directory), StringUtils.NullToEmpty(ConnectionDataSource.FileName));
            _fileName = path;

			psPort.Bind(new NSString("PortHasValue"), ConnectionDataSource, "PortHasValue", ObjectHelper.NSDictionaryEmpty);
			pvPassword.TextField.Bind(new NSString("IsPasswordHidden"), ConnectionDataSource, "Hidden", ObjectHelper.NSDictionaryEmpty);

			// With the negate transformer, the control is hidden whenever the bound value is
			// false.
			psPort.Bind(new NSString("Hidden"), this, "PromptForMasterKeyPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			pvPassword.Bind(new NSString("Hidden"), this, "PromptForMasterKeyPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			// This binds the same "Hidden" binding of pvPassword again, this time to the model's
			// UseMasterKeyPassword.
			pvPassword.Bind(new NSString("Hidden"), ConnectionDataSource, "UseMasterKeyPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
		}


		public override bool OnBeforeOKClick()
		{
			if (string.IsNullOrWhiteSpace(ConnectionDataSource.Name))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceNameIsRequired);
				return false;
			}

			if (string.IsNullOrWhiteSpace(ConnectionDataSource.Host))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
				return false;
			}

			// The checks run in order and stop at the first failure, so the user sees one message
			// at a time.
			if (string.IsNullOrWhiteSpace(_fileName))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheFilenameIsRequired);
				return false;
			}

			// A missing extension is only a warning: answering Yes lets the save go on.
			if (!Path.HasExtension(_fileName))
			{
				if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.TheFileHasNoExtensionWeRecommendAddingAnExtensionToAvoidProblems) == System.Windows.Forms.DialogResult.No)
				{
					return false;
				}
			}

			if (ConnectionDataSource.PromptForMasterKeyPassword)
			{
				// When the user will be prompted for the master key password, any stored copy is
				// cleared so it is not kept with the data source.
				ConnectionDataSource.MasterKeyPassword = string.Empty;
			}

			// The path is passed through EnsureLeadingString with the '/' separator before it is
			// split.
			_fileName = StringUtils.EnsureLeadingString(_fileName, Path.AltDirectorySeparatorChar.ToString());

			// For example, "/dav/conns.xml" splits into Directory "/dav" and FileName "conns.xml".
			ConnectionDataSource.Directory = Path.GetDirectoryName(_fileName);
			ConnectionDataSource.FileName = Path.GetFileName(_fileName);

			return true;
		}
		#endregion
    }
}
