/*
 * Hosts a tabbed editor for one connection override, headed by a banner for user-specific or
 * local-machine settings. A subclass fills the tabs in LoadTabs, using AddTab, AddCredentialTab or
 * AddVPNCredentialTab. Each of these records the child controller, binds it to the shared override
 * or its model, puts the child's view in a tab and widens the running maximum width and height.
 * LoadView then lays out the header and the tab view from those maxima. The override is built
 * lazily from the connection's type and subtype when none was passed in, and the OK check runs
 * through every child in turn.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using CoreGraphics;
using Core.Graphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public abstract class BaseOverrideTabHostController : BaseViewController
	{
		/// <summary>
		/// Picks the header image and title in LoadView; only the nib-name constructor sets it.
		/// </summary>
		protected ConnectionOverrideMode overrideMode;

		public BaseOverrideTabHostController(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public BaseOverrideTabHostController(NSCoder coder) : base(coder)
		{
		}
		
		/// <summary>
		/// The connection must be non-null, since its type and subtype are copied so that
		/// CreateOverride can build an override later if connectionOverride is null here.
		/// </summary>
		public BaseOverrideTabHostController(string nibName, BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode) : base(nibName, NSBundle.MainBundle)
		{
			this.connectionOverride = connectionOverride;
			this.connectionType = connection.ConnectionType;
			this.connectionSubType = connection.ConnectionSubType;
			this.overrideMode = overrideMode;
		}
		
		/// <summary>
		/// Exported for key-value binding: AddTab binds each child's "connectionOverride" to this
		/// property, so every child sees the same lazily created instance.
		/// </summary>
		[Export("connectionOverride")]
		public BaseConnectionOverride ConnectionOverride
		{
			get
			{
				if (connectionOverride == null)
				{
					connectionOverride = CreateOverride();
				}
				
				return connectionOverride;
			}
		}
		
		/// <summary>
		/// Built once around ConnectionOverride and then reused, so every credential tab bound to
		/// it reads and writes the same model.
		/// </summary>
		[Export("connectionOverrideModel")]
		public virtual Client.Scaffolds.BaseConnectionOverrideModel ConnectionOverrideModel
		{
			get
			{
				if (connectionOverrideModel == null)
				{
					connectionOverrideModel = new Client.Scaffolds.BaseConnectionOverrideModel(ConnectionOverride);
				}
				
				return connectionOverrideModel;
			}
		}
		
		protected ConnectionType ConnectionType { get { return connectionType; } }
		
		/// <summary>
		/// LoadTabs has to run before any frame is set, because the tab calls are what grow
		/// viewWidth and viewHeight.
		/// </summary>
		public override void LoadView()
		{
			View = new BaseView();
			
			LoadTabs();
			
			// Any mode other than UserSpecific falls back to the local-machine image and title.
			hvHeaderView.Image = overrideMode == ConnectionOverrideMode.UserSpecific ? Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonUserSpecificLarge : Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonLocalSpecificLarge;
			hvHeaderView.Title = overrideMode == ConnectionOverrideMode.UserSpecific ? Daldevel.RemoteDesktopManager.Properties.UIResources.gbUserSpecificSettings : Daldevel.RemoteDesktopManager.Properties.UIResources.gbLocalMachineSpecificSettings;
			
			// With tabs of at most 400 by 300, the header is placed at y 331, width 431, height
			// 92. The tab view becomes 410 by 330 at x 10, and the preferred size is 430 by 422.
			hvHeaderView.Frame = new CGRect(0, viewHeight + 31, viewWidth + 31, 92);
			tabViewShell.Frame = new CGRect(10, 0, viewWidth + 10, viewHeight + 30);
			View.PreferredSize = new CGSize(viewWidth + 30, viewHeight + 122);
			
			View.AddSubview(hvHeaderView);
			View.AddSubview(tabViewShell);
		}
		
		/// <summary>
		/// If the base check fails, the children are not asked at all. Otherwise every child is
		/// called, even after one has returned false, because &amp;= does not short-circuit. The
		/// result is false if any child refuses.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			bool result = base.OnBeforeOKClick();
			
			if (!result)
			{
				return false;
			}
			
			baseViewControllers.ForEach(x => result &= x.OnBeforeOKClick());
			
			return result;
		}
		
		/// <summary>
		/// Binds the child's credential data model to the non-VPN credential keys of
		/// ConnectionOverrideModel, then adds the child's view as a tab.
		/// </summary>
		protected void AddCredentialTab(string label, CredentialOverrideTabViewController controller)
		{
			NSTabViewItem tabViewItem = new NSTabViewItem();
			tabViewItem.Label = label;
			baseViewControllers.Add(controller);
			
			// Every key maps to the same name on the model, except credentialResolverId, which
			// maps to credentialOverrideConnectionId.
			controller.CredentialOverrideDataModel.Bind("credentialResolverId".ToNSString(), ConnectionOverrideModel, "credentialOverrideConnectionId", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("credentialResolverTypeOverridden".ToNSString(), ConnectionOverrideModel, "credentialResolverTypeOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("credentialResolverType".ToNSString(), ConnectionOverrideModel, "credentialResolverType", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("domainOverridden".ToNSString(), ConnectionOverrideModel, "domainOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("domain".ToNSString(), ConnectionOverrideModel, "domain", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("passwordOverridden".ToNSString(), ConnectionOverrideModel, "passwordOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("password".ToNSString(), ConnectionOverrideModel, "password", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("privateKeyOverridden".ToNSString(), ConnectionOverrideModel, "privateKeyOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("privateKey".ToNSString(), ConnectionOverrideModel, "privateKey", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("privateKeyPassphraseOverridden".ToNSString(), ConnectionOverrideModel, "privateKeyPassphraseOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("privateKeyPassphrase".ToNSString(), ConnectionOverrideModel, "privateKeyPassphrase", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("providerOverridden".ToNSString(), ConnectionOverrideModel, "providerOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("provider".ToNSString(), ConnectionOverrideModel, "provider", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("usernameOverridden".ToNSString(), ConnectionOverrideModel, "usernameOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("username".ToNSString(), ConnectionOverrideModel, "username", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("usernameDomainOverridden".ToNSString(), ConnectionOverrideModel, "usernameDomainOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("usernameDomain".ToNSString(), ConnectionOverrideModel, "usernameDomain", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("vaultIdOverridden".ToNSString(), ConnectionOverrideModel, "vaultIdOverridden", ObjectHelper.NSDictionaryEmpty);
			
			// Only this non-VPN variant binds custom properties and advanced variables, using
			// plain string keys and null options.
			controller.CredentialOverrideDataModel.Bind("customProperties", ConnectionOverrideModel, "customProperties", null);
			controller.CredentialOverrideDataModel.Bind("credentialAdvancedVariables", ConnectionOverrideModel, "credentialAdvancedVariables", null);
			
			// Reading controller.View loads the view, so the preferred size below is only measured
			// after this point.
			tabViewItem.View = controller.View;
			
			// Keeps the largest tab size so that LoadView can size the shell to fit every tab.
			if (controller.View.PreferredSize.Height > viewHeight)
			{
				viewHeight = controller.View.PreferredSize.Height;
			}
			
			if (controller.View.PreferredSize.Width > viewWidth)
			{
				viewWidth = controller.View.PreferredSize.Width;
			}
			
			tabViewShell.Add(tabViewItem);
		}
		
		/// <summary>
		/// Used for non-credential tabs. The child binds to this host's exported connectionOverride
		/// instead of to the model.
		/// </summary>
		protected void AddTab(string label, BaseOverrideController controller)
		{
			NSTabViewItem tabViewItem = new NSTabViewItem();
			tabViewItem.Label = label;
			baseViewControllers.Add(controller);
			
			controller.Bind("connectionOverride".ToNSString(), this, "connectionOverride", ObjectHelper.NSDictionaryEmpty);
			
			tabViewItem.View = controller.View;
			
			if (controller.View.PreferredSize.Height > viewHeight)
			{
				viewHeight = controller.View.PreferredSize.Height;
			}
			
			if (controller.View.PreferredSize.Width > viewWidth)
			{
				viewWidth = controller.View.PreferredSize.Width;
			}
			
			tabViewShell.Add(tabViewItem);
		}
		
		/// <summary>
		/// Uses the same data-model keys as AddCredentialTab but binds them to the vPN-prefixed
		/// keys of the model. Custom properties and advanced variables are not bound here.
		/// </summary>
		protected void AddVPNCredentialTab(string label, CredentialOverrideTabViewController controller)
		{
			NSTabViewItem tabViewItem = new NSTabViewItem();
			tabViewItem.Label = label;
			baseViewControllers.Add(controller);
			
			controller.CredentialOverrideDataModel.Bind("credentialResolverId".ToNSString(), ConnectionOverrideModel, "vPNCredentialOverrideConnectionId", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("credentialResolverTypeOverridden".ToNSString(), ConnectionOverrideModel, "vPNCredentialResolverTypeOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("credentialResolverType".ToNSString(), ConnectionOverrideModel, "vPNCredentialResolverType", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("domainOverridden".ToNSString(), ConnectionOverrideModel, "vPNDomainOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("domain".ToNSString(), ConnectionOverrideModel, "vPNDomain", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("passwordOverridden".ToNSString(), ConnectionOverrideModel, "vPNPasswordOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("password".ToNSString(), ConnectionOverrideModel, "vPNPassword", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("privateKeyOverridden".ToNSString(), ConnectionOverrideModel, "vPNPrivateKeyOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("privateKey".ToNSString(), ConnectionOverrideModel, "vPNPrivateKey", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("privateKeyPassphraseOverridden".ToNSString(), ConnectionOverrideModel, "vPNPrivateKeyPassphraseOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("privateKeyPassphrase".ToNSString(), ConnectionOverrideModel, "vPNPrivateKeyPassphrase", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("providerOverridden".ToNSString(), ConnectionOverrideModel, "vPNProviderOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("provider".ToNSString(), ConnectionOverrideModel, "vPNProvider", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("usernameOverridden".ToNSString(), ConnectionOverrideModel, "vPNUsernameOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("username".ToNSString(), ConnectionOverrideModel, "vPNUsername", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("usernameDomainOverridden".ToNSString(), ConnectionOverrideModel, "vPNUsernameDomainOverridden", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("usernameDomain".ToNSString(), ConnectionOverrideModel, "vPNUsernameDomain", ObjectHelper.NSDictionaryEmpty);
			controller.CredentialOverrideDataModel.Bind("vaultIdOverridden".ToNSString(), ConnectionOverrideModel, "vPNVaultIdOverridden", ObjectHelper.NSDictionaryEmpty);
			
			tabViewItem.View = controller.View;
			
			if (controller.View.PreferredSize.Height > viewHeight)
			{
				viewHeight = controller.View.PreferredSize.Height;
			}
			
			if (controller.View.PreferredSize.Width > viewWidth)
			{
				viewWidth = controller.View.PreferredSize.Width;
			}
			
			tabViewShell.Add(tabViewItem);
		}
		
		/// <summary>
		/// Builds the override from the type and subtype captured by the nib-name constructor.
		/// Subclasses may override this to build it differently.
		/// </summary>
		protected virtual BaseConnectionOverride CreateOverride()
		{
			return Kernel.ConnectionTypeService.CreateConnectionOverride(connectionType, connectionSubType);
		}
		
		/// <summary>
		/// Called from LoadView before layout. Implementations add their tabs here with the Add*Tab
		/// methods.
		/// </summary>
		protected abstract void LoadTabs();
		
		/// <summary>
		/// Its height of 92 matches the header height that LoadView uses.
		/// </summary>
		protected readonly HeaderView hvHeaderView = new HeaderView(new CGRect(0, 0, 100, 92));
		
		/// <summary>
		/// Holds the child controllers in the order they were added; OnBeforeOKClick asks each one.
		/// </summary>
		private readonly List<BaseViewController> baseViewControllers = new List<BaseViewController>();
		
		private readonly NSTabView tabViewShell = new NSTabView();
		
		/// <summary>
		/// Running maximum of the tabs' preferred heights. With no tabs it stays 0 and only the
		/// fixed offsets in LoadView apply.
		/// </summary>
		private nfloat viewHeight = 0;
		
		private nfloat viewWidth = 0;
		
		/// <summary>
		/// Set only by the nib-name constructor and read by CreateOverride.
		/// </summary>
		private readonly string connectionSubType;
		
		private readonly ConnectionType connectionType;
		
		private BaseConnectionOverride connectionOverride;
		
		private Client.Scaffolds.BaseConnectionOverrideModel connectionOverrideModel;
	}
}
