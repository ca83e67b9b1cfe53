/*
 * Edits a hub connection's name, user name and host, then checks them before the dialog's OK is
 * accepted. Each text field writes to the controller on every keystroke and is disabled while
 * IsNew is true. The action button beside the host field logs the user in, fetches the hubs they
 * can reach and opens SelectHubDataSourceHostViewController, whose chosen URL replaces the host.
 * Release unhooks that button's handler after the base release succeeds.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using AppKit;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	public class HubConnectionTabViewController : BgalvoTecSourceViewController
	{
		UIButtonCell bStore;

		public HubConnectionTabViewController (IntPtr handle) : base (handle)
		{
		}

		public HubConnectionTabViewController(NSCoder coder) : base (coder)
		{
		}

		public HubConnectionTabViewController (BaseConnectionDataSource dataSource) : base (dataSource)
		{
		}

		public HubConnectionTabViewController (string nibName, NSBundle bundle, BaseConnectionDataSource dataSource) : base (nibName, bundle, dataSource)
		{
		}

        /// <summary>
        /// Yields null when the connection data source is not a HubConnectionDataSourceModel, so
        /// validation and the button handler depend on the editor being given that type.
        /// </summary>
        Client.Scaffolds.HubConnectionDataSourceModel HubDataSource { get { return ConnectionDataSource as Client.Scaffolds.HubConnectionDataSourceModel; } }

		public override void LoadView()
		{
			var grid = new UIGrid.UIGrid(Class.Name);
            var topBox = grid.CreateBox();

			var topRow = topBox.CreateRow(32, null);
			var secondRow = topBox.CreateRow(32, null);
			var fourthRow = topBox.CreateRow(32, null);

			var labelId = new UILabelCell(UIResources.lblName, 160, true);
			var fieldId = new UITextFieldCell(300);
			fieldId.NativeControl.Bind("Value", this, "Name", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			fieldId.NativeControl.Bind("Enabled", this,"IsNew", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			topRow.AddCells(labelId, fieldId);


			var labelDescription = new UILabelCell(UIResources.lblUserName, 160, true);
			var fieldDescription = new UITextFieldCell(300);
			fieldDescription.NativeControl.Bind("Value", this, "UserName", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			fieldDescription.NativeControl.Bind("Enabled", this, "IsNew", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			secondRow.AddCells(labelDescription, fieldDescription);

			var labelHost = new UILabelCell(UIResources.lblHost, 160, true);
			var fieldHost = new UITextFieldCell(300) { RightPadding = 1 };
			fieldHost.NativeControl.Bind("Value", this, "HubHost", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			fieldHost.NativeControl.Bind("Enabled", this, "IsNew", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

			// Kept in a field rather than a local so Release can detach the same handler that
			// LoadView attached.
			bStore = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
			bStore.NativeControl.Bind("Enabled", this, "IsNew", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			bStore.Activated += BStore_Activated;

			fourthRow.AddCells(labelHost, fieldHost, bStore);

			View = new BaseView(new CGRect(0, 0, 700, 300));
			grid.EmbedUnder(View);
		}

		/// <summary>
		/// The base checks run first and any failure stops here. The fields are then checked in the
		/// order name, user name, host, and only the first empty one is reported. For example, a
		/// blank name and a blank host show only the name message.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			if (string.IsNullOrWhiteSpace(HubDataSource.Name))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheNameIsRequired);
				return false;
			}

			if (string.IsNullOrWhiteSpace(HubDataSource.UserName))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
				return false;
			}

			if (string.IsNullOrWhiteSpace(HubDataSource.HubHost))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
				return false;
			}
			else
			{
				// The host is trimmed only after it passes validation, so "  hub.local " is saved
				// as "hub.local" while the other fields stay as typed.
				HubDataSource.HubHost = HubDataSource.HubHost.Trim();
			}

			return true;
		}

        public override bool Release()
        {
            // If the base release fails, the handler stays attached and false is passed up.
            if (!base.Release())
                return false;

            bStore.Activated -= BStore_Activated;

            return true;
        }

		void BStore_Activated(object sender, EventArgs e)
		{
			// This check uses IsNullOrEmpty, so an empty user name stops here before any network
			// call is made.
			if (string.IsNullOrEmpty(HubDataSource.UserName))
			{
                var bRes = Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired, false);
                return;
			}

			// The wait indicator is hidden in the finally block, so a failed login or hub fetch
			// never leaves it showing. That exception is then shown as an error and no dialog opens.
			Kernel.UIService.ShowWaitProgress(MsgResources.LoadingDataSourceList);

			Daldevel.Cloud.ApiWrapper.Models.UserService[] userServices;
			Exception loadError = null;

			try
			{
				// A new client is built for each click, so no login state carries over between
				// clicks.
				var client = new Daldevel.RemoteDesktopManager.RDMOProxy.RDMOWebApiClient(new Daldevel.RemoteDesktopManager.Managers.CloudManager.CloudManagerWrapper());

				client.Login(HubDataSource.UserName, true, UIResources.lblApplication, "");

				// When GetHubs returns null, the null-conditional leaves userServices null without
				// an exception, and the dialog is still opened with that null list.
				userServices = client.WebClient.GetHubs()?.Data;
			}
			catch (Exception ex)
			{
				loadError = ex;
				userServices = null;
			}
			finally
			{
                Kernel.UIService.HideWaitProgress();
			}

			if (loadError != null)
			{
				Kernel.UIService.ShowErrorMessage(loadError.Message, false);
				return;
			}

			// The dialog is shown only when loading raised no error.
			var h = new SelectHubDataSourceHostViewController(userServices);

			try
			{
                // The host changes only when the dialog closes with OK. A cancel leaves the
                // current value in place.
                if (h.ShowDialog(null) == System.Windows.Forms.DialogResult.OK)
				{
					HubDataSource.HubHost = h.SelectedUrl;
				}
			}
			finally
			{
				// Release runs in finally so the dialog is freed even if ShowDialog or the
				// assignment throws.
				h.Release();
			}
		}
	}
}
