/*
 * Edits an XML connections data source in a GTK settings panel. The constructor binds widgets from
 * a builder and inserts a backup tab. It then copies the source into the widgets through
 * LoadDataSource. ValidateDataSource checks the name, the filename and the backup tab. Save writes
 * the widgets back and passes the source to the backup view. The always-ask checkbox drives
 * SetControlStates, and OnBrowseFile fills in the filename from an open panel.
 */
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.Utils;
using Action=Gtk.Action;
using Button=Gtk.Button;
using EventArgs=System.EventArgs;
using File=System.IO.File;
using FileAttributes=System.IO.FileAttributes;
using Path = System.IO.Path;
using StringComparison=System.StringComparison;

namespace Client.Views.DataSources
{
    public class XmlConnectionView : BgalvoTecSourceView
	{
		#pragma warning disable 649
			/// <summary>
			/// These fields are filled by builder.Autoconnect through their Builder.Object
			/// attributes and are null before that call.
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
		#pragma warning restore 649

		/// <summary>
		/// txtMasterKey and backupView exist only when a data source is supplied; with null, the
		/// constructor returns before creating either.
		/// </summary>
		private readonly PasswordEntry txtMasterKey;
		private readonly BackupDataSourceView backupView;
			
		public XmlConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly)
                : this(dataSource, isReadOnly, BuilderHelper.CreateBuilder()) { }
        private XmlConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly, Builder builder)
            : base(builder.GetRawOwnedObject("XmlConnectionView"))
        {
            // Binds the Builder.Object fields and connects signal handlers by name. Every later
            // step reads those fields.
            builder.Autoconnect(this);
            
            this.ConnectionDataSource = dataSource;

            if (this.ConnectionDataSource == null)
            {
                return;
            }

			// create the backup tab page
			backupView = new BackupDataSourceView();
			// Inserted at page index 1; ValidateDataSource switches to that same index when the
			// backup settings fail.
			notebook.InsertPage(backupView, new Label() { Text = "[Backup]", Name = "gbBackup" }, 1);

            BuilderHelper.Translate(this);

            if (isReadOnly)
            {
                BuilderHelper.SetReadOnly(this);
            }

            // Must exist before LoadDataSource, which sets its Password and, through
            // SetControlStates, its Sensitive flag.
            txtMasterKey = new PasswordEntry(builder.GetRawOwnedObject("txtMasterKey"));
			this.LoadDataSource(this.ConnectionDataSource);
        }


        public override DataSourceType DataSourceType => DataSourceType.XMLConnections;

        /// <summary>
        /// Runs the base Save first. Then, only for an XmlConnectionDataSource, it copies the
        /// widget values onto the source and lets the backup tab store its own settings.
        /// </summary>
        public override void Save()
		{
			base.Save();

            if (!(base.ConnectionDataSource is XmlConnectionDataSource dataSource))
            {
				return;
            }

            dataSource.Name = this.txtName.Text;
            dataSource.FileName = this.txtFilename.Text;
            dataSource.AutoRefresh = this.ckbAutoRefresh.Active;
            dataSource.IsReadOnly = this.ckbReadOnly.Active;
			dataSource.PromptForMasterKeyPassword = this.ckbAlwaysAskMasterKey.Active;
			// When the key is prompted for each time, the stored key is cleared to empty, so a
			// later reload shows an empty field.
			dataSource.MasterKeyPassword = this.ckbAlwaysAskMasterKey.Active ? string.Empty : this.txtMasterKey.Password;
            dataSource.DisableRevealPassword = this.ckbDisableRevealPassword.Active;

            // Only Yes or No is written. A source loaded as DataSource shows unchecked and is
            // saved back as No.
            dataSource.AllowCustomImage = this.ckbAllowCustomImages.Active ? DefaultBoolean.Yes : DefaultBoolean.No;

            backupView.SaveDataSource(dataSource);
        }
        /// <summary>
        /// Stops at the first failing check and shows one error. A name of only whitespace is
        /// rejected, while the filename only has to be non-empty.
        /// </summary>
        public override bool ValidateDataSource()
        {
            if (string.IsNullOrWhiteSpace(this.txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtFilename.Text))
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


		/// <summary>
		/// Reads ConnectionDataSource cast to XmlConnectionDataSource. If the cast fails, the
		/// backup view receives null and the widgets get defaults with both the master key prompt
		/// and reveal blocking turned on.
		/// </summary>
		private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
		{
            this.imgGeneral.Pixbuf = ImageResources.GetSectionImage(SvgNames.XML).ToPixbuf();
            this.imgAdvanced.Pixbuf = ImageResources.GetSectionImage(SvgNames.XML).ToPixbuf();

            XmlConnectionDataSource dataSource = this.ConnectionDataSource as XmlConnectionDataSource;

            this.backupView.LoadDataSource(dataSource, false);

            if (dataSource != null)
            {
                this.txtName.Text = dataSource.Name;
                this.txtFilename.Text = dataSource.FileName;
                this.ckbAutoRefresh.Active = dataSource.AutoRefresh;
                this.ckbReadOnly.Active = dataSource.IsReadOnly;
                this.ckbAlwaysAskMasterKey.Active = dataSource.PromptForMasterKeyPassword;
                this.ckbDisableRevealPassword.Active = dataSource.DisableRevealPassword;
                this.txtMasterKey.Password = dataSource.MasterKeyPassword;

                switch (dataSource.AllowCustomImage)
                {
                    case DefaultBoolean.No:
                        this.ckbAllowCustomImages.Active = false;
                        break;
                    case DefaultBoolean.Yes:
                        this.ckbAllowCustomImages.Active = true;
                        break;
                    case DefaultBoolean.DataSource:
                        this.ckbAllowCustomImages.Active = false;
                        break;
                }
            }
            else
            {
                this.txtName.Text = string.Empty;
                this.txtFilename.Text = string.Empty;
                this.ckbAutoRefresh.Active = false;
                this.ckbReadOnly.Active = false;
                this.ckbAlwaysAskMasterKey.Active = true;
                this.ckbDisableRevealPassword.Active = true;
                this.txtMasterKey.Password = string.Empty;
                this.ckbAllowCustomImages.Active = false;
            }

			// Runs last so the master key widgets match the checkbox value just loaded.
			this.SetControlStates();
		}

        /// <summary>
        /// The master key entry and label are enabled only while the key is not prompted for each
        /// time.
        /// </summary>
        private void SetControlStates()
        {
            this.txtMasterKey.Sensitive = !this.ckbAlwaysAskMasterKey.Active;
            this.lblMasterKey.Sensitive = !this.ckbAlwaysAskMasterKey.Active;

            backupView.SetControlStates();
        }

        private void OnAlwaysAskMasterKeyCheck(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnBrowseFile(object sender, EventArgs args)
        {
            string defaultName = "Connections.xml";
            string filename = this.txtFilename.Text;
            // Index just past the last '/', or 0 when there is none. For "/home/u/conn.xml" it
            // points at "conn.xml".
            int pos = filename.LastIndexOf("/", StringComparison.Ordinal) + 1;
            try
            {
                // Takes the last segment only for an existing non-directory path with text after
                // the final '/'. Empty or missing paths make GetAttributes throw, and the catch
                // keeps "Connections.xml".
                if (((File.GetAttributes(filename) & FileAttributes.Directory) != FileAttributes.Directory) && pos < filename.Length)
                {
                    defaultName = filename.Substring(pos);
                }
            }
            catch
            {
                // ignored
            }

            UIManager.ShowOpenPanel(FilterConsts.XML_CONNECTION_FILTER.Union(FilterConsts.RTS_FILTER).ToArray(), false,
                (filenames) =>
                {
                    // A cancelled or empty selection leaves the filename unchanged.
                    if (ArrayUtils.IsNullOrEmpty(filenames))
                    {
                        return;
                    }

					var attr = File.GetAttributes(filenames[0]);

					// Picking a folder appends the default name: choosing "/backup" while the
					// field holds "/home/u/conn.xml" gives "/backup/conn.xml".
					if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
					{
						this.txtFilename.Text = System.IO.Path.Combine(filenames[0], defaultName);
					}
					else
					{
						this.txtFilename.Text = filenames[0];
					}
                }
            );
        }
	}
}
