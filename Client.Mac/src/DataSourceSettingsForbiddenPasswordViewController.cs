/*
 * Edits the data source's forbidden-password list in an AppKit settings pane. AwakeFromNib copies
 * the model's ForbiddenPasswords array into the private _passwords list and then calls OnLoadText.
 * When OK is clicked, the base validation runs first, then OnSaveText, and then the sorted list is
 * written back to the model as an array. The export and import buttons move the same list to and
 * from a text file that holds one password per line. Failures in either button are logged and
 * shown to the user instead of being thrown.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;
using System.Linq;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using IO = System.IO;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsForbiddenPasswordViewController")]
    public partial class DataSourceSettingsForbiddenPasswordViewController : BgalvoTecSourceSettingsViewController
    {
        private string forbiddenPasswordsText;
        /// <summary>
        /// Starts as an empty list, so it is never null before AwakeFromNib replaces it with a copy
        /// of the model's array.
        /// </summary>
        private List<string> _passwords = new List<string>();
        
        public DataSourceSettingsForbiddenPasswordViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsForbiddenPasswordViewController(NSCoder coder) : base(coder)
        {
        }

        public DataSourceSettingsForbiddenPasswordViewController() : base("DataSourceSettingsForbiddenPasswordViewController", NSBundle.MainBundle)
        {
        }
        
        /// <summary>
        /// Hides base.View behind a cast, so it throws InvalidCastException if the loaded view is
        /// of another class.
        /// </summary>
        public new DataSourceSettingsForbiddenPasswordView View => (DataSourceSettingsForbiddenPasswordView)base.View;

        /// <summary>
        /// Bindings use the key "forbiddenPasswordsText". The setter is wrapped in WillChangeValue
        /// and DidChangeValue so that observers are told about changes made through this property,
        /// while direct writes to the field go unseen.
        /// </summary>
        [Export("forbiddenPasswordsText")]
        private string forbiddenPasswordsText_KVO_Getter
        {
            get => forbiddenPasswordsText;
            set
            {
                WillChangeValue("forbiddenPasswordsText");
                forbiddenPasswordsText = value;
                DidChangeValue("forbiddenPasswordsText");
            }
        }

        [Outlet]
        private NSClipView txtVForbiddenPassword { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            _passwords = DataSourceSettingsModel.DataSourceSettings.ForbiddenPasswords.ToList();
            OnLoadText();
        }

        public override bool OnBeforeOKClick()
        {
            // If the base validation fails, OK is refused and the model keeps its old list.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            OnSaveText();
            
            // The default string sort is applied, so a list of "b" and "a" is stored as "a", "b".
            _passwords.Sort();
            DataSourceSettingsModel.DataSourceSettings.ForbiddenPasswords = _passwords.ToArray();
            
            return true;
        }
        
	    [Action("butExport_Click:")]
	    private void butExport_Click(NSObject sender)
	    {
		    // OnSaveText runs before the list is written, in the same order OnBeforeOKClick uses.
		    OnSaveText();
            DialogHelper.ShowSavePanel(FilterConsts.PASSWORD_FILTER, string.Empty, true, true, (filePath) =>
            {
                // A null or empty path skips writing entirely. WriteAllLines overwrites any
                // existing file.
                if (!string.IsNullOrEmpty(filePath))
                {
                    try
                    {
                        IO.File.WriteAllLines(filePath, _passwords.ToArray());
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogSilentError(ex);
                        Kernel.UIService.ShowErrorMessage(ex.Message, false);
                    }
                }
            }, true, null);
	    }
	    
        [Action("butImport_Click:")]
        private void butImport_Click(NSObject sender)
        {
            // Only the first selected path is read. A null or empty selection, or an empty first
            // path, returns without any change.
            DialogHelper.ShowOpenPanel(FilterConsts.PASSWORD_FILTER, false, (filePaths) => { 	
				if(ArrayUtils.IsNullOrEmpty(filePaths)) 
					return;

				if(string.IsNullOrEmpty(filePaths[0])) 
					return;
                    
				try
				{
					// Each line of the file becomes one entry passed to ImportPasswords.
					this.ImportPasswords(IO.File.ReadAllLines(filePaths[0]).ToList());
				}
				catch (Exception ex)
				{
					LogManager.LogSilentError(ex);
					Kernel.UIService.ShowErrorMessage($"{MsgResources.UnableToLoadTheData} : {ex.Message}", false);
				}
			}, true, true);
        }
        
        private void ReleaseDesignerOutlets()
        {
	        // The outlet is nulled after disposal, so a second call does nothing.
	        if (txtVForbiddenPassword != null)
	        {
		        txtVForbiddenPassword.Dispose();
		        txtVForbiddenPassword = null;
	        }
        }
    }
}
