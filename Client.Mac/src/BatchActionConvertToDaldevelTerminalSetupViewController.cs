/*
 * Lets the user pick the connection type for a batch conversion to the Daldevel terminal, with the
 * choice exposed to Cocoa bindings. The `availableConnectionTypes` list is built from the enum on
 * first use, and `connectionType` maps the chosen list item to and from the enum value. Callers
 * read the result through `ConnectionType`. `AwakeFromNib` fills in the header once the nib's
 * outlets are connected.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchActionConvertToDaldevelTerminalSetupView")]
    public class BatchActionConvertToDaldevelTerminalSetupView : BaseView
    {
        public BatchActionConvertToDaldevelTerminalSetupView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchActionConvertToDaldevelTerminalSetupView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("BatchActionConvertToDaldevelTerminalSetupViewController")]
    public class BatchActionConvertToDaldevelTerminalSetupViewController : BaseViewController
    {
        #region Fields

        NSArray availableConnections;
        /// <summary>
        /// Starts as Telnet, but an invalid or null value from the binding falls back to SSH
        /// instead of this default.
        /// </summary>
        BatchActionDaldevelTerminalConnectionType connectionType = BatchActionDaldevelTerminalConnectionType.Telnet;

        #endregion

        #region Constructors

        public BatchActionConvertToDaldevelTerminalSetupViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public BatchActionConvertToDaldevelTerminalSetupViewController(NSCoder coder) 
            : base(coder)
        {

        }

        public BatchActionConvertToDaldevelTerminalSetupViewController() 
            : base("BatchActionConvertToDaldevelTerminalSetupViewController",
                  NSBundle.MainBundle)
        {

        }

        #endregion

        #region Properties

        #region Outlets

        [Outlet]
        HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        #endregion

        public BatchActionDaldevelTerminalConnectionType ConnectionType => connectionType;

        public new BatchActionConvertToDaldevelTerminalSetupView View => (BatchActionConvertToDaldevelTerminalSetupView)base.View;

        /// <summary>
        /// Built on the first read and then cached, so every binding reads the same `NSArray`
        /// instance.
        /// </summary>
        [Export("availableConnectionTypes")]
        NSArray availableConnectionTypes
        {
            get
            {
                if (availableConnections == null)
                {
                    availableConnections = UIHelper.GetEnumValues<BatchActionDaldevelTerminalConnectionType>();
                }

                return availableConnections;
            }
        }

        /// <summary>
        /// The getter returns the list item whose `Value` equals the current enum value, or null if
        /// no item matches.
        /// </summary>
        [Export("connectionType")]
        EnumValueModel connectionTypeObjC
        {
            get
            {
                return availableConnectionTypes.ToManagedArray<EnumValueModel>()
                    .FirstOrDefault(i => i.Value == (int)connectionType);
            }
            set
            {
                // The `WillChangeValue`/`DidChangeValue` pair tells key-value observers that
                // `connectionType` changed, so bound controls refresh.
                this.WillChangeValue("connectionType");
                // A null item, or an integer outside the enum's defined members, is stored as SSH
                // rather than cast blindly.
                if (value == null || !Enum.IsDefined(typeof(BatchActionDaldevelTerminalConnectionType), value.Value))
                {
                    connectionType = BatchActionDaldevelTerminalConnectionType.SSH;
                }
                else
                {
                    connectionType = (BatchActionDaldevelTerminalConnectionType)value.Value;
                }
                this.DidChangeValue("connectionType");
            }
        }
        
        #endregion

        /// <summary>
        /// `headerView` is a nib outlet and is only connected once the nib is loaded, so the header
        /// is set up here and not in a constructor.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = Properties.UIResources.FrmBatchActionConvertToDaldevelTerminalSetup_WizardTitle;
            headerView.Image = ImageResources.RibbonEditBatchActionLarge;
        }
    }
}
