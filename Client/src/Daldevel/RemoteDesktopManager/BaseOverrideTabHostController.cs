/*
 * Hosts connection-override editors as tabs in an NSTabView beneath a header that shows whether
 * the settings are user-specific or local-machine-specific. A subclass's LoadTabs calls the
 * Add*Tab helpers. Each helper registers the child controller, wires its bindings to the shared
 * override model or to this host, and widens the running maximum tab size. LoadView then uses that
 * maximum to place the tabs and header. On OK, every registered child is asked to validate.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Client;
using Client.Scaffolds;
using System.Collections.Generic;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public abstract class BaseOverrideTabHostController : BaseViewController
    {
        /// <summary>
        /// Type and subtype are copied from the connection so that CreateOverride can build an
        /// override later without holding the connection itself.
        /// </summary>
        private readonly ConnectionType connectionType;
        private readonly string connectionSubType;
        /// <summary>
        /// Every child added through an Add*Tab helper, in insertion order; OnBeforeOKClick
        /// validates them all.
        /// </summary>
        private readonly List<BaseViewController> controllers = new List<BaseViewController>();
        private readonly NSTabView tabs = new NSTabView();
        /// <summary>
        /// Null unless the main constructor was given one; otherwise it is filled on first read of
        /// ConnectionOverride.
        /// </summary>
        private BaseConnectionOverride connectionOverride;
        private BaseConnectionOverrideModel connectionOverrideModel;
        /// <summary>
        /// Largest preferred height and width among added tab views. They stay zero until a tab is
        /// added and must be final before LoadView computes frames.
        /// </summary>
        private nfloat maxHeight;
        private nfloat maxWidth;

        /// <summary>
        /// Header height is fixed at 92, matching the height LoadView gives it and part of the 122
        /// extra height in the preferred size.
        /// </summary>
        protected readonly HeaderView hvHeaderView = new HeaderView(new CGRect(0, 0, 100, 92));

        public BaseOverrideTabHostController(string nibName, BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode) : base(nibName, NSBundle.MainBundle)
        {
            this.connectionOverride = connectionOverride;
            connectionType = connection.ConnectionType;
            connectionSubType = connection.ConnectionSubType;

            this.overrideMode = overrideMode;
        }

        /// <summary>
        /// Selects the header image and title in LoadView. Only the main constructor sets it; the
        /// handle and coder constructors leave the enum default.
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
        /// Lazily created through CreateOverride when none was supplied, so subclasses can override
        /// creation.
        /// </summary>
        public BaseConnectionOverride ConnectionOverride => connectionOverride ?? (connectionOverride = CreateOverride());

        [Export("connectionOverrideModel")]
        public virtual BaseConnectionOverrideModel ConnectionOverrideModel => connectionOverrideModel ?? (connectionOverrideModel = new BaseConnectionOverrideModel(ConnectionOverride));

        protected ConnectionType ConnectionType => connectionType;

        public override void LoadView()
        {
            View = new BaseView();

            // Tabs must load before any frame is set, because the layout below depends on
            // maxHeight and maxWidth, which the Add*Tab calls accumulate.
            LoadTabs();

            hvHeaderView.Image = overrideMode == ConnectionOverrideMode.UserSpecific ? Managers.ImageResources.RibbonUserSpecificLarge : Managers.ImageResources.RibbonLocalSpecificLarge;
            hvHeaderView.Title = overrideMode == ConnectionOverrideMode.UserSpecific ? Properties.UIResources.gbUserSpecificSettings : Properties.UIResources.gbLocalMachineSpecificSettings;
            // The header sits directly above the tab view. With a largest tab of 400×300, the tabs
            // get frame (10, 0, 410, 330), the header gets (0, 331, 431, 92), and the preferred
            // view size is 430×422.
            hvHeaderView.Frame = new CGRect(0, maxHeight + 31, maxWidth + 31, 92);

            tabs.Frame = new CGRect(10, 0, (maxWidth + 10), (maxHeight + 30));

            View.PreferredSize = new CGSize(maxWidth + 30, maxHeight + 122);

            View.AddSubview(hvHeaderView);
            View.AddSubview(tabs);
        }

        abstract protected void LoadTabs();

        public override bool OnBeforeOKClick()
        {
            bool result = base.OnBeforeOKClick();
            // If the base check rejects, the children are not consulted at all.
            if (!result)
            {
                return false;
            }

            // `&=` does not short-circuit, so every child's OnBeforeOKClick still runs after an
            // earlier one fails. The result is true only when all of them pass.
            controllers.ForEach(c => result &= c.OnBeforeOKClick());
            
            return result;
        }

        /// <summary>
        /// Binds each credential key of the tab's data model to the same-named key on the shared
        /// override model. The last two bindings pass plain strings and null options instead of
        /// NSString keys and an empty dictionary.
        /// </summary>
        protected void AddCredentialTab(string label, CredentialOverrideTabViewController controller)
        {
            var tab = new NSTabViewItem();
            tab.Label = label;

            controllers.Add(controller);

            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("username"), ConnectionOverrideModel, "username", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("password"), ConnectionOverrideModel, "password", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("primaryCredential"), ConnectionOverrideModel, "primaryCredential", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("privateKey"), ConnectionOverrideModel, "privateKey", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("domain"), ConnectionOverrideModel, "domain", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("loadBalanceInfo"), ConnectionOverrideModel, "loadBalanceInfo", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("mediationPort"), ConnectionOverrideModel, "mediationPort", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("mediationPassword"), ConnectionOverrideModel, "mediationPassword", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("mediationUsername"), ConnectionOverrideModel, "mediationUsername", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("mediationExternalIdentifier"), ConnectionOverrideModel, "mediationExternalIdentifier", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("privateKeyPassphrase"), ConnectionOverrideModel, "privateKeyPassphrase", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("restrictedAdmin"), ConnectionOverrideModel, "restrictedAdmin", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind("promptCredentialOnRedirect", ConnectionOverrideModel, "promptCredentialOnRedirect", null);
            controller.CredentialOverrideDataModel.Bind("privateKeyFilePath", ConnectionOverrideModel, "privateKeyFilePath", null);

            tab.View = controller.View;

            // Keeps the running maximum so that the tab view fits the largest tab, not the last
            // one added.
            if (controller.View.PreferredSize.Height > maxHeight)
            {
                maxHeight = controller.View.PreferredSize.Height;
            }

            if (controller.View.PreferredSize.Width > maxWidth)
            {
                maxWidth = controller.View.PreferredSize.Width;
            }

            tabs.Add(tab);
        }

        protected void AddTab(string label, BaseOverrideController controller)
        {
            var tab = new NSTabViewItem();
            tab.Label = label;

            controllers.Add(controller);

            // Binds the child's OnOverrideModelChanged key to the same-named key on this host, so
            // the host and child are linked through key-value binding rather than through the
            // credential fields.
            controller.Bind(Extensions.ToNSString(nameof(this.OnOverrideModelChanged)), this, nameof(this.OnOverrideModelChanged), ObjectHelper.NSDictionaryEmpty);

            tab.View = controller.View;

            if (controller.View.PreferredSize.Height > maxHeight)
            {
                maxHeight = controller.View.PreferredSize.Height;
            }

            if (controller.View.PreferredSize.Width > maxWidth)
            {
                maxWidth = controller.View.PreferredSize.Width;
            }

            tabs.Add(tab);
        }

        /// <summary>
        /// Same wiring as AddCredentialTab, except that the fields map to "VPN."-prefixed key paths
        /// and primaryCredential maps to the top-level PrimaryCredential. The restrictedAdmin,
        /// promptCredentialOnRedirect and privateKeyFilePath bindings are omitted.
        /// </summary>
        protected void AddVPNCredentialTab(string label, CredentialOverrideTabViewController controller)
        {
            var tab = new NSTabViewItem();
            tab.Label = label;

            controllers.Add(controller);

            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("username"), ConnectionOverrideModel, "VPN.Username", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("password"), ConnectionOverrideModel, "VPN.Password", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("primaryCredential"), ConnectionOverrideModel, "PrimaryCredential", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("privateKey"), ConnectionOverrideModel, "VPN.PrivateKey", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("domain"), ConnectionOverrideModel, "VPN.Domain", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("loadBalanceInfo"), ConnectionOverrideModel, "VPN.LoadBalanceInfo", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("mediationPort"), ConnectionOverrideModel, "VPN.MediationPort", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("mediationPassword"), ConnectionOverrideModel, "VPN.MediationPassword", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("mediationUsername"), ConnectionOverrideModel, "VPN.MediationUsername", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("mediationExternalIdentifier"), ConnectionOverrideModel, "VPN.MediationExternalIdentifier", ObjectHelper.NSDictionaryEmpty);
            controller.CredentialOverrideDataModel.Bind(Extensions.ToNSString("privateKeyPassphrase"), ConnectionOverrideModel, "VPN.PrivateKeyPassphrase", ObjectHelper.NSDictionaryEmpty);

            tab.View = controller.View;

            if (controller.View.PreferredSize.Height > maxHeight)
            {
                maxHeight = controller.View.PreferredSize.Height;
            }

            if (controller.View.PreferredSize.Width > maxWidth)
            {
                maxWidth = controller.View.PreferredSize.Width;
            }

            tabs.Add(tab);
        }

        /// <summary>
        /// Default creation asks the connection type service using the type and subtype captured in
        /// the main constructor. It is reached only through ConnectionOverride when no override was
        /// supplied.
        /// </summary>
        protected virtual BaseConnectionOverride CreateOverride()
        {
            return Kernel.ConnectionTypeService.CreateConnectionOverride(connectionType, connectionSubType);
        }
    }
}
