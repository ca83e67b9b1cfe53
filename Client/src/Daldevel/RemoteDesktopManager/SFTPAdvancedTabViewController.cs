/*
 * Edits the advanced settings of an SFTP data source in a Cocoa tab loaded from a nib. A browse
 * action stores a chosen log file path in the model. Typed properties recast the base controller's
 * model and view, and the OK hook clears the master key password before the base check runs.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.ConnectionProviders;
using Foundation;
using System;
using System.Dynamic;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SFTPAdvancedTabViewController")]
    public class SFTPAdvancedTabViewController : BgalvoTecSourceViewController
    {
        #region Constructors

        public SFTPAdvancedTabViewController (IntPtr handle) : base(handle)
        {
        }

		[Export("initWithCoder:")]
		public SFTPAdvancedTabViewController (NSCoder coder) : base(coder)
		{
		}

        public SFTPAdvancedTabViewController (Daldevel.RemoteDesktopManager.Business.DataSources.SFTPConnectionDataSource model) 
            : base(SFTPAdvancedTabView.DefaultNibName, NSBundle.MainBundle, model)
        {

        }

		#endregion



        /// <summary>
        /// The callback ignores a null or empty selection and keeps only the first path, so an
        /// empty result leaves LogPath unchanged.
        /// </summary>
        [Action("butBrowseLogClick:")]
        private void ButtonOnClick(NSObject sender)
		{
			DialogHelper.ShowOpenPanel(new string[] { }, false, false, false, true, string.Empty,
			filenames =>
			{
				if (filenames != null && filenames.Length > 0)
				{
					this.ConnectionDataSource.LogPath = filenames[0];
				}
			}, false, true);
		}


		#region Properties

		/// <summary>
		/// Uses as, so this yields null when the base holds a model of another type.
		/// </summary>
		public new Client.Scaffolds.SFTPConnectionDataSourceModel ConnectionDataSource
		{
			get
			{
				return base.ConnectionDataSource as Client.Scaffolds.SFTPConnectionDataSourceModel;
			}
			set { base.ConnectionDataSource = value; }
		}
		
		/// <summary>
		/// A direct cast, which throws InvalidCastException rather than returning null for another
		/// data source type.
		/// </summary>
		public new Daldevel.RemoteDesktopManager.Business.DataSources.SFTPConnectionDataSource DataSource
		{
			get
			{
				return (Daldevel.RemoteDesktopManager.Business.DataSources.SFTPConnectionDataSource)base.DataSource;
			}
		}

		
		public new SFTPAdvancedTabView View
		{
			get
			{
				return (SFTPAdvancedTabView)base.View;
			}
		}

		#endregion

        /// <summary>
        /// When the password is to be prompted for, the stored MasterKeyPassword is emptied; the
        /// base result alone then decides whether OK proceeds.
        /// </summary>
        public override bool OnBeforeOKClick()
		{
            if (DataSource.PromptForMasterKeyPassword)
            {
                DataSource.MasterKeyPassword = string.Empty;
			}

			return base.OnBeforeOKClick();
        }
    }
}
