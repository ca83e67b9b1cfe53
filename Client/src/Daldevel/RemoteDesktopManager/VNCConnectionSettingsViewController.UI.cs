/*
 * Edits the VNC settings of a connection through three tabs (general, settings, advanced), each a
 * child settings controller sharing this editor's ConnectionModel. LoadConnectionInControls hands
 * the model to the tabs. LoadView builds the tab view and sizes it to the largest tab, and
 * ConnectionEditMode is bound and pushed down to every tab. On OK the tabs validate the model, and
 * SaveConnectionFromControls copies the VNC fields from the model onto the target connection, or
 * resets them when the type is not VNC.
 */
namespace Daldevel.RemoteDesktopManager
{
    using AppKit;
    using Client;
    using CoreGraphics;
    using Foundation;
    using Business;
    using Managers;
    using System;
    using System.Linq;
    using System.Net.Sockets;
    using Utils;
    using Daldevel.Utils;

    [EditorForTypeDescriptor(typeof(VNCConnectionTypeDescriptor))]
    public class VNCConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Fields

        /// <summary>
        /// Kept apart from tabs because SaveConnectionFromControls asks it whether credentials may
        /// be copied.
        /// </summary>
        readonly VNCSettingsTabViewController vncSettingsTabViewController;
        readonly TabPage<BaseSettingsViewController>[] tabs;

        #endregion

        #region Contructors
        public VNCConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VNCConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Only this constructor creates tabs and vncSettingsTabViewController; LoadView,
        /// OnBeforeOKClick, SaveConnectionFromControls and HandleTabResize all read them.
        /// </summary>
        public VNCConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, string.Empty, NSBundle.MainBundle)
        {
            vncSettingsTabViewController = new VNCSettingsTabViewController(ConnectionTypeDescriptor);

            // Tab labels must be unique, because HandleTabResize finds the selected page by label
            // with Single.
            tabs = new[]
            {
                new TabPage<BaseSettingsViewController>(Properties.UIResources.gbGeneral, new VNCGeneralTabViewController(ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(Properties.UIResources.gbSettings, vncSettingsTabViewController),
                new TabPage<BaseSettingsViewController>(Properties.UIResources.gbAdvanced, new VNCAdvancedTabViewController(ConnectionTypeDescriptor)),
            };
        }

        #endregion

        public override void LoadConnectionInControls(Connection connection)
        {
            base.LoadConnectionInControls(connection);

            // The tabs edit the same ConnectionModel as this editor.
            tabs.ForEach(p => p.ViewController.ConnectionModel = ConnectionModel);

            // In batch edit the model's host is blanked, and SaveConnectionFromControls skips Host
            // in that mode, so each edited connection keeps its own host.
            if (BatchEdit)
            {
                ConnectionModel.VNC.Host = string.Empty;
            }
        }

        #region Methods
        /// <summary>
        /// Created with the controller and filled by LoadView; HandleTabResize reads its selected
        /// item.
        /// </summary>
        readonly NSTabView tabView = new NSTabView();

        public override void LoadView()
        {
            View = new BaseView();

            tabView.Frame = View.Frame;
            tabView.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable;

            // Every selection change recomputes the view's preferred size from the newly shown
            // tab.
            tabView.DidSelect += (sender, e) => HandleTabResize();

            nfloat maxHeightElement = 0;
            nfloat maxWidthElement = 0;

            tabs.ForEach(tab =>
            {
                var item = new NSTabViewItem
                {
                    Label = tab.Label
                };

                // A page with no controller still gets a tab but adds nothing to the computed
                // size.
                if (tab.ViewController != null)
                {

                    // Binding ConnectionEditMode to this controller keeps each tab's mode in step
                    // with the editor; ConnectionEditModeChanged also sets it directly.
                    tab.ViewController.Bind(nameof(ConnectionEditMode).ToNSString(), this, nameof(ConnectionEditMode), ObjectHelper.NSDictionaryEmpty);
                    item.View = tab.ViewController.View;

                    // Width and height are maximised separately, so tabs of 300x200, 350x180 and
                    // 320x250 give a preferred size of 350x250, although no single tab has that
                    // size.
                    if (item.View.Frame.Height > maxHeightElement)
                    {
                        maxHeightElement = item.View.Frame.Height;
                    }

                    if (item.View.Frame.Width > maxWidthElement)
                    {
                        maxWidthElement = item.View.Frame.Width;
                    }
                }
                tabView.Add(item);
            });

            View.PreferredSize = new CGSize(maxWidthElement, maxHeightElement);

            View.AddSubview(tabView);
        }


        public override bool OnBeforeOKClick()
        {
            // The base check runs first, and its result is kept whatever the connection type.
            bool result = base.OnBeforeOKClick();

            // For a non-VNC type the VNC fields are cleared and the base result is returned without
            // running the tabs' validation.
            if (ConnectionModel.Connection.ConnectionType != ConnectionType.VNC)
            {
                ConnectionModel.Connection.VNC.Host = string.Empty;
                ConnectionModel.Connection.VNC.Options = string.Empty;
                ConnectionModel.Connection.VNC.VNCType = VNCType.RealVNC;
                ConnectionModel.Connection.VNC.ConfigFileName = string.Empty;

                return result;
            }
            
            // &= evaluates every tab's OnBeforeOKClick even after one fails, so each tab runs its
            // validation; the result is true only if the base and all tabs pass.
            tabs.ForEach(p => result &= p.ViewController.OnBeforeOKClick());

            if (!result)
            {
                return false;
            }

            return result;
        }

        public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
        {
            if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
                return false;

            // The empty case and unlisted types fall through to the shared reset below; VNC
            // returns early, so the VNCType it copies and its Options and ConfigFileName are not
            // overwritten.
            switch (connectionType)
            {
                // This type keeps Host and Port and only gets the reset of Options, VNC type and
                // config file.
                case ConnectionType.Wayk:
                    {
                        break;
                    }
                case ConnectionType.VNC:
                    {
                        connection.VNC.VNCType = ConnectionModel.Connection.VNC.VNCType;
                        connection.VNC.VNCEmbeddedType = ConnectionModel.Connection.VNC.VNCEmbeddedType;
                        connection.VNC.Port = ConnectionModel.Connection.VNC.Port;

                        if (!BatchEdit)
                        {
                            connection.VNC.Host = ConnectionModel.Connection.VNC.Host;
                        }

						// The password and the Ms user, password and domain are copied only when
						// the settings tab allows credential editing; otherwise the connection
						// keeps its stored values.
						if (vncSettingsTabViewController.CanEditCredential)
						{
							connection.VNC.Password = ConnectionModel.Connection.VNC.Password;

							connection.VNC.MsUser = ConnectionModel.Connection.VNC.MsUser;
							connection.VNC.MsPassword = ConnectionModel.Connection.VNC.MsPassword;
							connection.VNC.MsDomain = ConnectionModel.Connection.VNC.MsDomain;
						}

						connection.VNC.ScreenColorDepth = ConnectionModel.Connection.VNC.ScreenColorDepth;
                        connection.VNC.Scaled = ConnectionModel.Connection.VNC.Scaled;
                        connection.VNC.ViewOnly = ConnectionModel.Connection.VNC.ViewOnly;
                        connection.VNC.DisableClipboard = ConnectionModel.Connection.VNC.DisableClipboard;

                        //advanced tab
                        connection.VNC.MouseCursorMode = ConnectionModel.Connection.VNC.MouseCursorMode;
                        connection.VNC.EmulateThreeButton = ConnectionModel.Connection.VNC.EmulateThreeButton;
                        connection.VNC.SwapMouseButtons = ConnectionModel.Connection.VNC.SwapMouseButtons;
                        connection.VNC.TrackMouseMovement = ConnectionModel.Connection.VNC.TrackMouseMovement;

                        connection.VNC.PreferredEncoding = ConnectionModel.Connection.VNC.PreferredEncoding;

                        connection.VNC.CustomCompressionLevel = ConnectionModel.Connection.VNC.CustomCompressionLevel;
                        connection.VNC.JPEGCompressionLevel = ConnectionModel.Connection.VNC.JPEGCompressionLevel;

                        connection.VNC.AltKeySymbol = ConnectionModel.Connection.VNC.AltKeySymbol;
                        connection.VNC.CtrlKeySymbol = ConnectionModel.Connection.VNC.CtrlKeySymbol;
                        connection.VNC.ShiftKeySymbol = ConnectionModel.Connection.VNC.ShiftKeySymbol;
                        connection.VNC.WindowskeySymbol = ConnectionModel.Connection.VNC.WindowskeySymbol;
                        connection.VNC.CommandKeySymbol = ConnectionModel.Connection.VNC.CommandKeySymbol;

						connection.VNC.RenderingEngineMac = ConnectionModel.Connection.VNC.RenderingEngineMac;

						return true;
                    }
                default:
                    {
                        // Other types also lose host and port, so a connection saved under another
                        // type ends with an empty host and port 0.
                        connection.VNC.Host = string.Empty;
                        connection.VNC.Port = 0;
                        break;
                    }
            }

            connection.VNC.Options = string.Empty;
            connection.VNC.VNCType = VNCType.RealVNC;
            connection.VNC.ConfigFileName = string.Empty;
            return true;
        }

        protected override void ConnectionEditModeChanged()
        {
            base.ConnectionEditModeChanged();

            tabs.ForEach(o => o.ViewController.ConnectionEditMode = ConnectionEditMode);
        }

		private void HandleTabResize()
		{
			// Single throws if no tab, or more than one tab, carries the selected label.
			TabPage<BaseSettingsViewController> selectedTab = tabs.Single(o => o.Label == tabView.Selected.Label);

			// The chosen tab's preferred size is padded by fixed amounts: a tab of 400x300 gives
			// 420x346.
			View.PreferredSize = new CGSize(selectedTab.ViewController.View.PreferredSize.Width + 20, selectedTab.ViewController.View.PreferredSize.Height + 46);
		}
		#endregion
	}
}
