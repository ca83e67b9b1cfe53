/*
 * Edits the settings of an XML connection file data source. A browse action opens a file panel to
 * choose the file, and OnBeforeOKClick checks the base rules, the name and the file name before
 * saving. The browse action works out a default file name from the current path; when a folder is
 * picked, it appends that name so the model always receives a full file path.
 */
using System;
using System.IO;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using Daldevel.UIGrid.Mac;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register (nameof (XmlConnectionTabViewController))]
    public class XmlConnectionTabViewController : BgalvoTecSourceViewController
    {
        #region Constructors
        
        public XmlConnectionTabViewController (IntPtr handle) : base (handle)
        {
        }

        
        [Export ("initWithCoder:")]
        public XmlConnectionTabViewController (NSCoder coder) : base (coder)
        {
        }
        
        
        public XmlConnectionTabViewController(XmlConnectionDataSource dataSource) : base (Strings.RDMFileConfigurationDialogTitle, NSBundle.MainBundle, dataSource)
        {
        }
        #endregion

        #region Actions

        [Action("butBrowseClick:")]
        void butBrowseClick(Foundation.NSObject sender)
        {
            // The panel accepts both XML connection files and the RTS filter's file types.
            var fileFilter = FilterConsts.XML_CONNECTION_FILTER.Union(FilterConsts.RTS_FILTER).ToArray();
            string defaultFile = Strings.rdConnectionsFilenameField;
            string fileName = ConnectionDataSource.FileName;
            // The index just past the last separator starts the name part. For
            // "/Users/me/conns.xml" it is 10, giving "conns.xml". With no separator, -1 + 1 = 0,
            // so the whole string is the name.
            int nameIndex = fileName.LastIndexOf(Path.DirectorySeparatorChar) + 1;
            try
            {
                // File.GetAttributes throws for a missing path, and the catch then keeps the
                // resource default name. A path that ends in a separator gives nameIndex equal to
                // Length, which also keeps the default.
                if ((File.GetAttributes(fileName) & FileAttributes.Directory) != FileAttributes.Directory)
                {
                    if(nameIndex < fileName.Length)
                        defaultFile = fileName.Substring(nameIndex); 
                }
            }
            catch { } //nothing to do

            DialogHelper.ShowOpenPanel(fileFilter, false, true, true, true, Path.GetDirectoryName(fileName), (files) =>
            {
                if (!ArrayUtils.IsNullOrEmpty(files))
                {
                    string s1 = files[0];
                    // If the user picks a folder, the default file name is appended, for example
                    // "/Users/me" becomes "/Users/me/conns.xml".
                    if ((File.GetAttributes(s1) & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        s1 = Path.Combine(s1, defaultFile);
                    }
                    ConnectionDataSource.FileName = s1;
                }
            }, true, true);
        }
        #endregion
        void ReleaseDesignerOutlets ()
        {
        }

        public XmlConnectionDataSourceModel ConnectionDataSource
        {
            get { return base.ConnectionDataSource as XmlConnectionDataSourceModel; }
            set { base.ConnectionDataSource = value; }
        }

        public new XmlConnectionTabView View
        {
            get { return (XmlConnectionTabView)base.View; }
        }

        #region Methods 
		public override bool OnBeforeOKClick()
		{
			// The base class checks run first, and any failure there stops the save before these
			// checks.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (string.IsNullOrWhiteSpace(ConnectionDataSource.Name))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceNameIsRequired);
				return false;
			}

			if (string.IsNullOrWhiteSpace(ConnectionDataSource.FileName))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceFilenameIsRequired);
				return false;
			}
            
            if (ConnectionDataSource.PromptForMasterKeyPassword)
            {
            	// When the user will be prompted for the master key password, the stored value is
            	// cleared so it is not saved.
            	ConnectionDataSource.MasterKeyPassword = string.Empty;
            }

			return true;
		}
		#endregion
    }
}
