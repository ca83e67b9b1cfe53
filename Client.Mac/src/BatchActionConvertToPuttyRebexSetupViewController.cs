/*
 * Lets the user pick the connection type for a batch conversion to PuTTY/Rebex, exposed through
 * Cocoa bindings. The enum's values are wrapped once as `EnumValueModel` items for the picker. The
 * bound `connectionType` key converts between the selected item and the enum field, which callers
 * read through `ConnectionType`.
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
    [Register("BatchActionConvertToPuttyRebexSetupView")]
    public class BatchActionConvertToPuttyRebexSetupView : BaseView
    {
        public BatchActionConvertToPuttyRebexSetupView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchActionConvertToPuttyRebexSetupView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("BatchActionConvertToPuttyRebexSetupViewController")]
    public class BatchActionConvertToPuttyRebexSetupViewController : BaseViewController
    {
        #region Fields

        NSArray availableConnections;
        /// <summary>
        /// Holds the enum's zero value until the binding sets it.
        /// </summary>
        BatchActionPuttyRebexConnectionType connectionType;

        #endregion

        #region Constructors

        public BatchActionConvertToPuttyRebexSetupViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public BatchActionConvertToPuttyRebexSetupViewController(NSCoder coder) 
            : base(coder)
        {

        }

        public BatchActionConvertToPuttyRebexSetupViewController() 
            : base("BatchActionConvertToPuttyRebexSetupViewController",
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

        public BatchActionPuttyRebexConnectionType ConnectionType => connectionType;

        public new BatchActionConvertToPuttyRebexSetupView View => (BatchActionConvertToPuttyRebexSetupView)base.View;

        /// <summary>
        /// Created on the first read and reused afterwards, so the picker always binds to the same
        /// array.
        /// </summary>
        [Export("availableConnectionTypes")]
        NSArray availableConnectionTypes
        {
            get
            {
                if (availableConnections == null)
                {
                    availableConnections = UIHelper.GetEnumValues<BatchActionPuttyRebexConnectionType>();
                }

                return availableConnections;
            }
        }

        /// <summary>
        /// The getter finds the list item whose integer `Value` matches the stored enum, returning
        /// null if none does.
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
                // Key-value notifications surround the change so observers of `connectionType` see
                // the new value.
                this.WillChangeValue("connectionType");
                // Null or undefined integers become `PuttySSH`. For example, an item with a value
                // not defined in the enum still leaves the field holding a valid member.
                if (value == null || !Enum.IsDefined(typeof(BatchActionPuttyRebexConnectionType), value.Value))
                {
                    connectionType = BatchActionPuttyRebexConnectionType.PuttySSH;
                }
                else
                {
                    connectionType = (BatchActionPuttyRebexConnectionType)value.Value;
                }
                this.DidChangeValue("connectionType");
            }
        }
        
        #endregion

        /// <summary>
        /// Runs after the nib's outlets are connected, which `headerView` needs before its title
        /// and image can be set.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = Properties.UIResources.FrmBatchActionConvertToPuttyRebexSetup_WizardTitle;
            headerView.Image = ImageResources.RibbonEditBatchActionLarge;
        }
    }
}
