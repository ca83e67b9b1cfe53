/*
 * Controller for an FTP connection's advanced tab. It exposes the shared data source, model and
 * view under their FTP-specific types. Before the OK step, it clears the master key password when
 * the user is to be prompted for it. It also lets the user pick a log file, whose path is written
 * into the FTP connection.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager
{
	[Register("FTPAdvancedTabViewController")]
	public class FTPAdvancedTabViewController : BgalvoTecSourceViewController
	{
		#region Constructors

		public FTPAdvancedTabViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FTPAdvancedTabViewController(NSCoder coder)
			: base(coder)
		{
		}

		public FTPAdvancedTabViewController(FtpConnectionDataSource model)
			: base(ResourcesLiteIos.NibName_FTPAdvancedTabViewController, NSBundle.MainBundle, model)
		{

		}

		#endregion

		#region Properties

		public new FtpConnectionDataSourceModel ConnectionDataSource
		{
			get
			{
				return base.ConnectionDataSource as FtpConnectionDataSourceModel;
			}
			set
			{
				base.ConnectionDataSource = value;
			}
		}
		public new FtpConnectionDataSource DataSource
		{
			get
			{
				return (FtpConnectionDataSource)base.DataSource;
			}
		}

		public new FTPAdvancedTabView View
		{
			get
			{
				return (FTPAdvancedTabView)base.View;
			}
		}

		#endregion

		/// <summary>
		/// Clearing happens before base.OnBeforeOKClick runs, so the base check sees the emptied
		/// password; the result is whatever the base returns.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (this.DataSource.PromptForMasterKeyPassword)
			{
				this.DataSource.MasterKeyPassword = String.Empty;
			}
			return base.OnBeforeOKClick();
		}

		#region Event Handlers

		[Action("butBrowseLogClick:")]
		void ButBrowseLogClick(NSObject sender)
		{
			DialogHelper.ShowOpenPanel(new string[0], false, false, false, true, String.Empty, 
				delegate(string[] filenames)
			{
				// A null or empty result leaves LogPath unchanged; if several files come back,
				// only the first is kept.
				if (filenames != null && filenames.Length > 0)
					ConnectionDataSource.FtpConnection.LogPath = filenames[0];
			}, false, true);
		}

		void ReleaseDesignerOutlets()
		{

		}

		#endregion
	}
}
