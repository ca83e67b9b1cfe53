/*
 * Runs the batch-edit dialog for an array of connections, taking type, subtype and displayed
 * values from the first one. The constructor stores the array and picks the header image.
 * AwakeFromNib walks the connection type descriptors in reverse and, for each one matching the
 * first connection's type (and subtype for groups), creates a settings controller, loads the first
 * connection into it and shows its view in the settings box. On OK, every stored settings
 * controller writes its controls into every connection in turn, stopping at the first failure.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Client;
using CoreGraphics;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;
using Daldevel.Utils;
using MinimumSizeViewWrapper = Client.ResizableViewWrapper<NSView, Client.MinimumCalculatorViewWrapper>;
using Status = Daldevel.RemoteDesktopManager.Business.ConnectionValidationResult.ValidationStatus;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditViewController")]
    public class BatchEditViewController: BaseViewController
    {

        [Outlet] private NSBox gbSettings { get; set; }
        [Outlet] private HeaderView headerView { get; set; }

        /// <summary>
        /// Holds every settings controller passed to SetConnection, in the order they were added;
        /// SaveConnection asks each of them to write into each connection.
        /// </summary>
        private readonly List<BaseSettingsViewController> connectionEditControls = new List<BaseSettingsViewController>();

        private Connection[] Connections { get; set; }

        private ConnectionType ConnectionType
        {
            // Indexes the first connection, so Connections must hold at least one element when
            // this is read.
            get { return Connections[0].ConnectionType; }
        }

        private BaseSettingsViewController SettingController
        {
            // Returns the first stored controller whose descriptor matches the first connection's
            // type and subtype, or null when none does.
            get
            {
                foreach (var connectionControl in connectionEditControls)
                {
                    var c = connectionControl;
                    if (c.ConnectionTypeDescriptor.IsOfType(ConnectionType, ConnectionSubType))
                        return c;
                }

                return null;
            }
        }

        [Export("headerImage")]
        private NSImage HeaderImage { get; set; }

        private string ConnectionSubType
        {
            get { return Connections[0].ConnectionSubType; }
        }

    #region Mac Member



    // Called when created from unmanaged code
    public BatchEditViewController(IntPtr handle)
     : base(handle)
        {
        }

    // Called when created directly from a XIB file
    [Export("initWithCoder:")]
    public BatchEditViewController(NSCoder coder)
     : base(coder)
        {
        }

    // Call to load from the XIB/NIB file
    public BatchEditViewController(Connection[] connections)
     : base("BatchEdit View", NSBundle.MainBundle)
        {
            // With null or empty input nothing is stored, so Connections and HeaderImage stay
            // unset.
            if (ArrayUtils.IsNullOrEmpty(connections))
                return;
            // The image is exposed to Objective-C under headerImage and is chosen from the first
            // connection's type and subtype.
            this.HeaderImage = (NSImage)Kernel.ImageService.GetDefaultLargeImage( connections[0].ConnectionType, connections[0].ConnectionSubType);
            this.Connections = connections;
        }

    void ReleaseDesignerOutlets()
    {
        if (headerView != null)
        {
            headerView.Dispose();
            headerView = null;
        }

        if (gbSettings != null)
        {
            gbSettings.Dispose();
            gbSettings = null;
        }
    }

    //strongly typed view accessor
    public new BatchEditView View
    {
        get
        {
            return (BatchEditView)base.View;
        }
    }

    public override void AwakeFromNib()
    {
        base.AwakeFromNib();

        headerView.Title = UIResources.FrmBatchEdit_WizardTitle;
        headerView.Image = ImageResources.RibbonEditBatchLarge;

            // Requires a non-empty Connections array, because the first connection is read
            // directly.
            this.View.TouchConnection = this.Connections[0];

            Daldevel.RemoteDesktopManager.Business.ConnectionTypeDescriptor[] descriptors = Kernel.ConnectionTypeService.Descriptors;
            // Descriptors are visited from last to first. SetConnection replaces the box content
            // each time, so the view left on screen is the matching descriptor earliest in the
            // original order. For example, matching descriptors [A, B] are handled as B then A, A
            // is shown, and both controllers are kept for saving.
            Array.Reverse(descriptors);

            foreach (var descriptor in descriptors)
            {
                if(descriptor.ConnectionType == this.Connections[0].ConnectionType)
                {
                    // Group descriptors must also match the subtype; a mismatching group
                    // descriptor is skipped and the loop goes on to the next descriptor.
                    if(descriptor.ConnectionType==ConnectionType.Group)
                    {
                        if (descriptor.SubType != Connections[0].ConnectionSubType)
                            continue;
                    }
                    // A null controller from the factory is ignored by SetConnection.
                    this.SetConnection(ViewControllerFactories.SettingsView.CreateController(descriptor));
                }
            }

    }

    public override bool OnBeforeOKClick()
    {
        // Saving is attempted only after the base check passes, and a false result from either
        // step is returned to the caller.
        if (!base.OnBeforeOKClick())
            return false;

        return SaveConnection();
    }

    public void SetConnection(BaseSettingsViewController controller)
    {
        if (controller == null)
        {
            return;
        }

                  // Batch mode is set before the first connection's values are loaded into the
                  // controls.
                  controller.ConnectionEditMode = ConnectionEditMode.Batch;
        controller.LoadConnectionInControls(this.Connections[0]);

            gbSettings.ContentView = controller.View;
            // The preferred size adds a fixed 115 points of height to the settings view. For
            // example, a 400×300 settings view gives 400×415.
            View.PreferredSize = new CoreGraphics.CGSize(controller.View.Frame.Width, controller.View.Frame.Height + 115);

        connectionEditControls.Add(controller);

    }

    /// <summary>
    /// Connections are processed in array order, and processing stops at the first one that fails.
    /// Earlier connections have already gone through every controller, and later ones are not
    /// processed.
    /// </summary>
    private bool SaveConnection()
    {
        foreach (var connection in Connections)
        {
            if (!SaveConnection(connection))
                return false;
        }

        return true;
    }

    private bool SaveConnection(Connection connection)
    {
        // Each controller, in the order it was added, writes its controls using this connection's
        // own type and subtype. The method returns false at the first failing controller and true
        // when the list is empty.
        foreach (var controller in connectionEditControls)
        {
            if (!controller.SaveConnectionFromControls(connection, connection.ConnectionType, connection.ConnectionSubType))
                return false;
        }

        return true;
    }

    #endregion

    }
}
