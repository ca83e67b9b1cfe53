using System;
using System.Linq;

using Client;
using Client.Controls;
using Daldevel.Mac.UI;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Windows;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(AppleRemoteDesktopConnectionTypeDescriptor))]
	public class AppleRemoteDesktopConnectionSettingsViewController : BaseSettingsViewController
	{
		readonly AppleRemoteDesktopSettingsTabViewController settingsTabController;

		readonly TabPage<BaseSettingsViewController>[] allTabItem;

		#region Ctor

		public AppleRemoteDesktopConnectionSettingsViewController(IntPtr handle) : base(handle)
		{

		}

		#if XAMMAC2
		[Export("initWithCoder:")]
		#else
        [Export("initWithCoder:"), CompilerGenerated]
        #endif
        public AppleRemoteDesktopConnectionSettingsViewController(NSCoder coder) : base(coder)
		{

		}

		public AppleRemoteDesktopConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) 
			: base(descriptor, String.Empty, NSBundle.MainBundle)
		{
			this.settingsTabController = new AppleRemoteDesktopSettingsTabViewController(this.ConnectionTypeDescriptor);
			this.allTabItem = new TabPage<BaseSettingsViewController>[] {
				new TabPage<BaseSettingsViewController>(UIResources.gbGeneral, new AppleRemoteDesktopGeneralTabViewController(this.ConnectionTypeDescriptor)),
				new TabPage<BaseSettingsViewController>(UIResources.gbSettings, this.settingsTabController),
				new TabPage<BaseSettingsViewController>(UIResources.gbAdvanced, new AppleRemoteDesktopAdvancedTabViewController(this.ConnectionTypeDescriptor)),
			};
		}

		#endregion

		#region Methods

		bool IsDynamicCredential
		{
			get
			{
				if (!this.BatchEdit)
				{
					if (this.ConnectionModel.CredentialSourceModeValue != null)
					{
						return (CredentialSourceMode)this.ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.Credential;
					}
				}

				return false;
			}
		}

		#endregion

		public override void LoadConnectionInControls(Business.Connection connection)
		{
			base.LoadConnectionInControls(connection);

			if (BatchEdit)
			{
				this.ConnectionModel.VNC.Host = string.Empty;
				this.ConnectionModel.VNC.MsUser = String.Empty;
				this.ConnectionModel.VNC.MsPassword = String.Empty;
			}
		}

		NSTabView tabView;

		public override void LoadView()
		{
            base.View = new BaseView();

            this.tabView = new NSTabView
            {
                Frame = this.View.Frame,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
            };
            this.tabView.DidSelect += (sender, e) => this.ResizeToSelectedTab();

            nfloat maxHeight = 0;
            nfloat maxWidth = 0;

            allTabItem.ForEach(t =>
            {
                NSTabViewItem tabViewItem = new NSTabViewItem()
                {
                    Label = t.Label,
                };

                if (t.ViewController != null)
                {
                    t.ViewController.Bind(nameof(BaseSettingsViewController.ConnectionModel), this, "connectionModel", null);
                    t.ViewController.IsNew = this.IsNew;

                    tabViewItem.View = t.ViewController.View;

                    if (tabViewItem.View.Frame.Height > maxHeight)
                    {
                        maxHeight = tabViewItem.View.Frame.Height;
                    }

                    if (tabViewItem.View.Frame.Width > maxWidth)
                    {
                        maxWidth = tabViewItem.View.Frame.Width;
                    }
                }

                this.tabView.Add(tabViewItem);
            });

            CGSize preferredSize = new CGSize(maxWidth, maxHeight);
            this.tabView.SetFrameSize(preferredSize);
            this.View.PreferredSize = preferredSize;
            this.View.SetFrameSize(preferredSize);
            this.View.AddSubview(this.tabView);
        }

		/// <summary>
		/// Executed before the new connection is accepted.
		/// </summary>
		/// <returns>True if we accept the new connections, otherwise false.</returns>
		public override bool OnBeforeOKClick()
		{
			bool result = base.OnBeforeOKClick();

			if (this.ConnectionModel.Connection.ConnectionType != ConnectionType.AppleRemoteDesktop)
			{
				this.ConnectionModel.Connection.VNC.Host = string.Empty;
				this.ConnectionModel.Connection.VNC.Port = 0;
				this.ConnectionModel.Connection.VNC.Options = string.Empty;
				this.ConnectionModel.Connection.VNC.VNCType = VNCType.RealVNC;
				this.ConnectionModel.Connection.VNC.ConfigFileName = string.Empty;
				return true;
			}

			this.allTabItem.ForEach(t =>
			{
				result &= t.ViewController.OnBeforeOKClick();
			});

			if (!result) return false;

			return result;
		}

		public override bool Release()
		{
			if (!base.Release()) return false;

			allTabItem.ForEach(c => c.ViewController?.Release());

			return true;
		}

		public override bool SaveConnectionFromControls(Business.Connection connection, ConnectionType connectionType, string connectionSubType)
		{
			if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType)) return false;

			if (connectionType != ConnectionType.AppleRemoteDesktop) return true;

			if (ConnectionEditMode == ConnectionEditMode.Add)
			{
				if (string.IsNullOrEmpty(this.ConnectionModel.Connection.VNC.Host))
				{
					if (!this.BatchEdit)
					{
						bool won = Kernel.UIService.ShowErrorMessage(MsgResources.TheVNCHostUrlIsEmpty, false);
						return false;
					}
				}
			}

			if (!this.BatchEdit)
			{
				connection.VNC.Host = this.ConnectionModel.Connection.VNC.Host;
			}

			connection.VNC.Port = this.ConnectionModel.Connection.VNC.Port;



			if (!this.BatchEdit)
			{
				if (this.IsDynamicCredential)
				{
					connection.VNC.MsUser = this.ConnectionModel.Connection.VNC.MsUser;
					connection.VNC.MsPassword = this.ConnectionModel.Connection.VNC.MsPassword;
				}
				else
				{
					connection.VNC.MsUser = string.Empty;
					connection.VNC.MsPassword = string.Empty;
				}
			}

			connection.VNC.Scaled = this.ConnectionModel.Connection.VNC.Scaled;
			connection.VNC.SelectDisplayMode = this.ConnectionModel.Connection.VNC.SelectDisplayMode;
			connection.VNC.FullScreen = this.ConnectionModel.Connection.VNC.FullScreen;
			connection.VNC.SelectDisplayIndex = this.settingsTabController.DisplayValue - 1;
			connection.VNC.ViewOnly = this.ConnectionModel.Connection.VNC.ViewOnly;
			connection.VNC.RequestSharedSession = this.ConnectionModel.Connection.VNC.RequestSharedSession;
			connection.VNC.DisableClipboard = this.ConnectionModel.Connection.VNC.DisableClipboard;

			connection.VNC.AuthentificationType = this.ConnectionModel.Connection.VNC.AuthentificationType;
			connection.VNC.ARDSessionSelectRequestType = this.ConnectionModel.Connection.VNC.ARDSessionSelectRequestType;
			connection.VNC.MouseCursorMode = this.ConnectionModel.Connection.VNC.MouseCursorMode;
			connection.VNC.EmulateThreeButton = this.ConnectionModel.Connection.VNC.EmulateThreeButton;
			connection.VNC.SwapMouseButtons = this.ConnectionModel.Connection.VNC.SwapMouseButtons;
			connection.VNC.PreferredEncoding = this.ConnectionModel.Connection.VNC.PreferredEncoding;
			connection.VNC.CustomCompressionLevel = this.ConnectionModel.Connection.VNC.CustomCompressionLevel;
			connection.VNC.JPEGCompressionLevel = this.ConnectionModel.Connection.VNC.JPEGCompressionLevel;
			connection.VNC.RenderingEngineMac = this.ConnectionModel.Connection.VNC.RenderingEngineMac;
			connection.VNC.ARDAltKeySymbol = this.ConnectionModel.Connection.VNC.ARDAltKeySymbol;
			connection.VNC.CtrlKeySymbol = this.ConnectionModel.Connection.VNC.CtrlKeySymbol;
			connection.VNC.ShiftKeySymbol = this.ConnectionModel.Connection.VNC.ShiftKeySymbol;
			connection.VNC.WindowskeySymbol = this.ConnectionModel.Connection.VNC.WindowskeySymbol;
			connection.VNC.CommandKeySymbol = this.ConnectionModel.Connection.VNC.CommandKeySymbol;
			
			return true;
		}


		/// <summary>
		/// This method will be called by base <see cref="BaseSettingsViewController"/> when the <see cref="ConnectionEditMode"/> is update.
		/// You need to override this method if you need to process the base update.
		/// </summary>
		protected override void ConnectionEditModeChanged()
		{
			base.ConnectionEditModeChanged();

			foreach (var tab in this.allTabItem)
			{
				tab.ViewController.ConnectionEditMode = this.ConnectionEditMode;
			}
		}

		void ResizeToSelectedTab()
		{
			TabPage<BaseSettingsViewController> selectedTabViewController = this.allTabItem.Single(tc => tc.Label == this.tabView.Selected.Label);

			this.View.PreferredSize = new CGSize(selectedTabViewController.ViewController.View.PreferredSize.Width + 20, selectedTabViewController.ViewController.View.PreferredSize.Height + 46);
		}
	}
}
