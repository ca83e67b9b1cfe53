/*
 * Backs the VPN tab of a data source editor through key-value-coded properties bound to the UI:
 * the VPN type list, the selected type, which is written straight into DataSource, and the
 * connect/disconnect button image. OnBeforeOKClick blanks the VPN file and credentials when the
 * type is None. ToggleVPN opens or closes a VPN connection loaded from an RDM file and records it
 * against the data source ID in VPNManager's shared list. SetupStatusButton reads that same list
 * to choose the button image after the nib loads and after each toggle.
 */
using AppKit;
using ObjCRuntime;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Business.DataSourceSettings;
using Daldevel.RemoteDesktopManager.Business.Logic;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DataSourceVPNInfoTabViewController")]
	public class DataSourceVPNInfoTabViewController : BgalvoTecSourceViewController
	{
	    /// <summary>
	    /// Filled on the first read of availableVPNTypes and reused afterwards, so the enum list is
	    /// built once per controller.
	    /// </summary>
	    private NSArray availableVPNTypes_Data;
	    [Export("availableVPNTypes")]
	    private NSArray availableVPNTypes
	    {
	        get
	        {
	            if (this.availableVPNTypes_Data == null)
	            {
	                this.availableVPNTypes_Data = Client.UIHelper.GetEnumValues<DataSourceVPNType>(null);
	            }
	            return this.availableVPNTypes_Data;
	        }
	    }

	    private NSImage toggleImage_Data;
	    [Export("toggleImage")]
	    private NSImage toggleImage
	    {
	        get { return this.toggleImage_Data; }
	        set
	        {
	            // The will/did change pair around the store lets bindings observing toggleImage
	            // redraw the button; a plain assignment would leave the old image showing.
	            this.WillChangeValue("toggleImage");
	            this.toggleImage_Data = value;
	            this.DidChangeValue("toggleImage");
	        }
	    }

	    /// <summary>
	    /// The property has no getter, so the selection is only pushed into DataSource, never read
	    /// back from this property.
	    /// </summary>
	    [Export("vpnType")]
	    private EnumValueModel vpnType
	    {
	        set
	        {
	            this.WillChangeValue("vpnType");

	            // A null selection or a number that is not a defined DataSourceVPNType is stored
	            // as None, so the data source never holds an undefined enum value.
	            if (value == null || !Enum.IsDefined(typeof(DataSourceVPNType), value.Value))
	            {
	                this.DataSource.BeforeConnectDataSourceVPNType = DataSourceVPNType.None;
	            }
	            else
	            {
	                this.DataSource.BeforeConnectDataSourceVPNType = (DataSourceVPNType)value.Value;
	            }
	            
	            this.DidChangeValue("vpnType");
	        }
	    }

	    private readonly NSImage connectImage = (NSImage)Daldevel.RemoteDesktopManager.Properties.Resources.ConnectTemplate;
	    private readonly NSImage disconnectImage = (NSImage)Daldevel.RemoteDesktopManager.Properties.Resources.DisconnectTemplate;

	    private void SetupStatusButton()
	    {
	        // The disconnect image shows only when the shared list holds an entry keyed by this
	        // data source's ID; with no data source, connect is shown.
	        if (this.DataSource != null && Daldevel.RemoteDesktopManager.Managers.VPNManager.OpenedVpnConnectionsWithLinkedDataSourceIDs.Any(a => a.Key == this.DataSource.ID))
	        {
	            this.toggleImage = this.disconnectImage;
	        }
	        else
	        {
	            this.toggleImage = this.connectImage;
	        }
	    }
	    
		public DataSourceVPNInfoTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceVPNInfoTabViewController (NSCoder coder) : base (coder)
		{
		}

		public DataSourceVPNInfoTabViewController(BaseConnectionDataSource dataSource)
            : base("DataSourceVPNInfoTabViewController", NSBundle.MainBundle, dataSource)
		{
		    
		}

		/// <summary>The page of a data source that an engine works on.</summary>
		public DataSourceVPNInfoTabViewController(ConnectionEngine engine, BaseConnectionDataSource dataSource)
			: this(dataSource)
		{
			Engine = engine;
		}
		public new DataSourceVPNInfoTabView View => (DataSourceVPNInfoTabView)base.View;

		public override void AwakeFromNib()
		{
		    base.AwakeFromNib();
            // Runs after the base has loaded the nib, so the bound button starts with the image
            // that matches the current VPN state.
            this.SetupStatusButton();
		}

	    public override bool OnBeforeOKClick()
	    {
	        // A veto from the base validation stops the OK click before any VPN fields are
	        // changed.
	        if (!base.OnBeforeOKClick())
	            return false;

	        // With the type set to None, the file, username, domain, password and override flag
	        // are cleared so old VPN settings are not kept on the data source.
	        if (this.DataSource.BeforeConnectDataSourceVPNType == DataSourceVPNType.None)
	        {
	            this.DataSource.BeforeConnectVPNFileName = String.Empty;
                this.DataSource.BeforeConnectVPNUsername = String.Empty;
                this.DataSource.BeforeConnectVPNDomain = String.Empty;
                this.DataSource.BeforeConnectVPNPassword = String.Empty;
                this.DataSource.BeforeConnectVPNOverrideCredentials = false;
	        }

	        return true;
	    }

        [Action("BrowseFiles:")]
	    private void Click_BrowseFiles(NSObject sender)
	    {
	        DialogHelper.ShowOpenPanel(FilterConsts.IMPORT_FILTER_RDM_ONLY, false, (filenames) =>
	        {
	            if (ArrayUtils.IsNullOrEmpty(filenames)) return;

	            // Only the first chosen file is used, and it is set through key-value coding so
	            // controls bound to BeforeConnectVPNFileName update.
	            this.ConnectionDataSource.SetValueForKey(new NSString(filenames[0]), (NSString)"BeforeConnectVPNFileName");
	        }, false, true);
	    }

        [Action("ToggleVPN:")]
	    private void ToggleVPN(NSObject sender)
	    {
	        // With no data source or no VPN type, there is nothing to open or close and the image
	        // stays as it is.
	        if (this.DataSource == null || this.DataSource.BeforeConnectDataSourceVPNType == DataSourceVPNType.None)
                return;

            Connection vpnConnection;

	        // disconnect VPN
            if (VPNManager.OpenedVpnConnectionsWithLinkedDataSourceIDs.Any(a => a.Key == this.DataSource.ID))
            {
                // The entry is removed from the shared list before the connection is closed, so
                // the image refresh at the end shows connect.
                var entry = VPNManager.OpenedVpnConnectionsWithLinkedDataSourceIDs.First(a => a.Key == this.DataSource.ID);
                vpnConnection = entry.Value;
                var result = VPNManager.OpenedVpnConnectionsWithLinkedDataSourceIDs.Remove(entry);

                OpenedConnectionManager.Close(vpnConnection);
            }
            // connect VPN
            else
            {
                // The ID is added only if absent, so repeated connects leave a single entry.
                if ( !VPNManager.VpnOpenedOnFirstConnectDataSourceIDs.Contains( this.DataSource.ID ) )
                    VPNManager.VpnOpenedOnFirstConnectDataSourceIDs.Add( this.DataSource.ID );

                // A null result means no connection is opened or recorded, although the ID above
                // stays in the first-connect list.
                vpnConnection = ImportExportManager.GetVPNConnectionFromRDMFile(this.DataSource.BeforeConnectVPNFileName);
                if (vpnConnection != null)
                {
                    var parameter = new OpenConnectionParameter(OpenConnectionMode.ExternalLink);
                    parameter.IsBeforeDataSourceLoad = true;

                    // The loaded entry is reset before opening: empty ID, just-connecting
                    // check-out with no comment, inherited offline access and blank status.
                    vpnConnection.ID = default(Guid);
                    vpnConnection.Security.CheckOutMode = CheckOutMode.JustConnecting;
                    vpnConnection.Security.CheckOutCommentMode = CheckOutCommentMode.NotUsed;
                    vpnConnection.Security.AllowOffline = AllowOffline.Inherit;
                    vpnConnection.Status = string.Empty;

                    // Only when override is set do the tab's username, domain and password replace
                    // the credentials stored in the RDM file.
                    if (this.DataSource.BeforeConnectVPNOverrideCredentials)
                    {
                        vpnConnection.HostUserName = this.DataSource.BeforeConnectVPNUsername;
                        vpnConnection.HostDomain = this.DataSource.BeforeConnectVPNDomain;
                        vpnConnection.HostPassword = this.DataSource.BeforeConnectVPNPassword;
                    }

                    var a = ConnectionManager.OpenConnection(vpnConnection, parameter, null);
                    // Recorded against the data source ID so the next toggle and SetupStatusButton
                    // treat this VPN as open.
                    VPNManager.OpenedVpnConnectionsWithLinkedDataSourceIDs.Add(new KeyValuePair<Guid, Connection>(this.DataSource.ID, vpnConnection));
                }
            }
            
            this.SetupStatusButton();
	    }
	}
}
