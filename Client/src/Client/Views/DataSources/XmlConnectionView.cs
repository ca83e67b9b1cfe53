/*
 * Edits the settings of an XML-file data source on a Gtk page whose widgets come from a builder
 * layout, plus a backup tab added in code. The constructor inserts that tab, translates, applies
 * read-only mode, and wraps the master key entry. It then loads the source's values into the
 * widgets, or fills defaults when the source is not an XmlConnectionDataSource. Save writes the
 * widgets back onto the same source object and passes it to the backup view. SetControlStates ties
 * the master key field to the always-ask checkbox.
 */
using System;
using System.IO;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using Extensions = Daldevel.RemoteDesktopManager.Services.Extensions;

namespace Client.Views.DataSources
{
    public class XmlConnectionView : BgalvoTecSourceView
    {
        
        /// <summary>
        /// These widgets are filled from the builder layout through the Builder.Object attribute,
        /// which matches on field name.
        /// </summary>
        [Builder.Object] private readonly Image imgGeneral;
        [Builder.Object] private readonly Image imgAdvanced;
        [Builder.Object] private readonly Label lblMasterKey;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtFilename; 
        [Builder.Object] private readonly CheckButton ckbAlwaysAskMasterKey;
        [Builder.Object] private readonly CheckButton ckbAutoRefresh;
        [Builder.Object] private readonly CheckButton ckbReadOnly;
        [Builder.Object] private readonly CheckButton ckbDisableRevealPassword;
        [Builder.Object] private readonly CheckButton ckbAllowCustomImages;
        [Builder.Object] private readonly Notebook notebook;
       
        /// <summary>
        /// This wraps the builder's raw txtMasterKey object. It is created in the constructor
        /// rather than bound by the attribute.
        /// </summary>
        private readonly PasswordEntry txtMasterKey;
        private readonly BackupDataSourceView backupView;


        public XmlConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly) : base(dataSource)
        {
            // With no data source nothing below runs, so backupView and txtMasterKey stay null and
            // no values are loaded.
            if (ConnectionDataSource == null) { return; }

            backupView = new BackupDataSourceView();
            // The backup page is inserted at index 1, so it becomes the second tab.
            // ValidateDataSource switches back to this index when backup validation fails.
            notebook.InsertPage(backupView, new Label {Text = "[Backup]", Name = "gbBackup"}, 1);
            
            this.Translate();
            
            if (isReadOnly) { this.SetReadOnly(); }

            txtMasterKey = new PasswordEntry(this.Builder.GetRawOwnedObject("txtMasterKey"));
            
            LoadDataSource(ConnectionDataSource);
        }

        public override DataSourceType DataSourceType => DataSourceType.Xml;
        
        public override void Save()
        {
            base.Save();

            // For any other source type only the base save runs, and none of the fields below are
            // written.
            if (!(ConnectionDataSource is XmlConnectionDataSource dataSource)) { return; }

            dataSource.Name = txtName.Text;
            dataSource.FileName = txtFilename.Text;
            dataSource.AutoRefresh = ckbAutoRefresh.Active;
            dataSource.IsReadOnly = ckbReadOnly.Active;
            dataSource.PromptForMasterKeyPassword = ckbAlwaysAskMasterKey.Active;
            // With always-ask on, any stored password is replaced by an empty string rather than
            // kept.
            dataSource.MasterKeyPassword = ckbAlwaysAskMasterKey.Active ? string.Empty : txtMasterKey.Password;
            dataSource.DisableRevealPassword = ckbDisableRevealPassword.Active;
            // The checkbox never yields Default. A source loaded with Default shows unchecked and
            // is saved back as False.
            dataSource.AllowCustomImage = ckbAllowCustomImages.Active ? DefaultBoolean.True : DefaultBoolean.False;
            
            backupView.SaveDataSource(dataSource);
        }

        public override bool ValidateDataSource()
        {
            // The checks run in the order name, filename, backup. The first failure returns false,
            // so the later checks are skipped.
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }
            
            // Unlike the name, a filename made only of spaces passes this check.
            if (string.IsNullOrEmpty(txtFilename.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheDataSourceFilenameIsRequired);
                return false;
            }
            
            if (!backupView.ValidateDataSource()) 
            {
                notebook.Page = 1;
                return false;
            }
            
            return true;
        }

        private void LoadDataSource(BaseConnectionDataSource dataSource)
        {
            ConnectionDataSource = dataSource;

            LoadEngine(dataSource.Engine);
            
            imgGeneral.Pixbuf = ImageResources.GetSectionImage(SvgNames.XML).ToPixbuf(); 
            imgAdvanced.Pixbuf = ImageResources.GetSectionImage(SvgNames.XML).ToPixbuf();
            
            backupView.LoadDataSource(ConnectionDataSource, false);
            
            if (ConnectionDataSource is XmlConnectionDataSource xmlDataSource)
            {
                txtName.Text = xmlDataSource.Name;
                txtFilename.Text = xmlDataSource.FileName;
                ckbAutoRefresh.Active = xmlDataSource.AutoRefresh;
                ckbReadOnly.Active = xmlDataSource.IsReadOnly;
                ckbAlwaysAskMasterKey.Active = xmlDataSource.PromptForMasterKeyPassword;
                ckbDisableRevealPassword.Active = xmlDataSource.DisableRevealPassword;
                txtMasterKey.Password = xmlDataSource.MasterKeyPassword;
          
                // Default maps to unchecked, the same as False. A value outside these three leaves
                // the checkbox as it was.
                switch (xmlDataSource.AllowCustomImage)
                {
                    case DefaultBoolean.False:
                        ckbAllowCustomImages.Active = false;
                        break;
                    case DefaultBoolean.True:
                        ckbAllowCustomImages.Active = true;
                        break;
                    case DefaultBoolean.Default:
                        ckbAllowCustomImages.Active = false;
                        break;
                }
            }
            else
            {
                // These are the defaults for a non-XML source: always-ask and disable-reveal start
                // checked, and everything else is empty or off.
                txtName.Text = string.Empty;
                txtFilename.Text = string.Empty;
                ckbAutoRefresh.Active = false;
                ckbReadOnly.Active = false;
                ckbAlwaysAskMasterKey.Active = true;
                ckbDisableRevealPassword.Active = true;
                txtMasterKey.Password = string.Empty;
                ckbAllowCustomImages.Active = false;
            }
            
            SetControlStates();
        }

        private void SetControlStates()
        {
            txtMasterKey.Sensitive = !ckbAlwaysAskMasterKey.Active;
            lblMasterKey.Sensitive = !ckbAlwaysAskMasterKey.Active;
            backupView.SetControlStates();
        }

        private void OnAlwaysAskMasterKeyCheck(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnBrowseFile(object sender, EventArgs args)
        {
            // This name is used when the dialog returns a folder. It is replaced by the current
            // file's name when one can be read.
            string filename = "Connections.xml";
            string original = txtFilename.Text;
            // pos is the index just after the last '/', or 0 when there is none. For example,
            // '/home/u/data/my.xml' gives 13, so the name part is 'my.xml'.
            int pos = original.LastIndexOf("/", StringComparison.Ordinal) + 1;

            try
            {
                // The name part is taken only for an existing non-directory path that does not end
                // in '/'. For a missing or empty path GetAttributes throws, and the catch keeps
                // 'Connections.xml'.
                if ((File.GetAttributes(original) & FileAttributes.Directory) != FileAttributes.Directory && pos < original.Length)
                {
                    filename = original.Substring(pos);
                }
            }
            catch
            {
                //incase the path does not exist
            }

            UIManager.ShowOpenPanel(FilterConsts.XML_CONNECTION_FILTER.Union(FilterConsts.RTS_FILTER).ToArray(), false, filenames =>
            {
                if (filenames.IsNullOrEmpty()) { return; }

                FileAttributes attr = File.GetAttributes(filenames[0]);
                // Only the first selection is used. A chosen folder gets the remembered name
                // appended, so '/srv/share' gives '/srv/share/my.xml', while a chosen file is
                // taken as is.
                txtFilename.Text = (attr & FileAttributes.Directory) == FileAttributes.Directory ? Path.Combine(filenames[0], filename) : filenames[0];
            });
        }
    }
}
