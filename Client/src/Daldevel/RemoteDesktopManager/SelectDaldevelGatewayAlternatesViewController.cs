/*
 * Lets the user pick which gateways from a list are enabled, and in what order, in a dialog backed
 * by a table bound to an array controller. The engine constructor stores the accessible gateways
 * and the enabled IDs. AwakeFromNib then wraps each gateway in a row item, ranks the rows and
 * loads them into the controller. The row items are shared between the private data source and the
 * controller. CurrentValues therefore reads the Enabled flags as they stand when it is called, and
 * SelectedGatewayID reads the controller's current selection.
 */
using AppKit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    #region SelectDaldevelGatewayAlternatesViewController

    [Register("SelectDaldevelGatewayAlternatesViewController")]
    public class SelectDaldevelGatewayAlternatesViewController : BaseViewController
    {
        /// <summary>
        /// Every gateway that may appear in the table, in the order used for the default ranking of
        /// rows that are not enabled.
        /// </summary>
        private readonly List<DaldevelGateway> accessibleGateways;
        /// <summary>
        /// Gateway IDs held as strings, compared without regard to case; their order sets the top
        /// of the list.
        /// </summary>
        private readonly string[] enabledList;
        private readonly SortableBindingList<AlternateGatewayListGridItems> alternateGatewayDataSource = new();
        /// <summary>
        /// When true, only gateways named in enabledList are shown, and the default gateway is not
        /// filtered out.
        /// </summary>
        private readonly bool promptWithListMode;

        #region Constructors

        // Called when created from unmanaged code
        public SelectDaldevelGatewayAlternatesViewController(NativeHandle handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Foundation.Export("initWithCoder:")]
        public SelectDaldevelGatewayAlternatesViewController(NSCoder coder) : base(coder)
        {
        }

        public SelectDaldevelGatewayAlternatesViewController(ConnectionEngine engine,
            List<DaldevelGateway> accessibleGateways, string[] enabledList, bool promptWithListMode = false) : base(
            engine, "SelectDaldevelGatewayAlternatesView", NSBundle.MainBundle)
        {
            this.accessibleGateways = accessibleGateways;
            this.enabledList = enabledList;
            this.promptWithListMode = promptWithListMode;
        }

        #endregion

        #region Outlets

        [Outlet]
        private NSArrayController acGateways { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSTableView tvGateways { get; set; }

        /// <summary>
        /// Disposes each outlet that is set and clears it, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acGateways != null)
            {
                acGateways.Dispose();
                acGateways = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (tvGateways != null)
            {
                tvGateways.Dispose();
                tvGateways = null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the gateways whose rows are ticked, in data source order, which is the rank
        /// order set in AwakeFromNib. Toggles made through the bound table count because the
        /// controller holds the same item objects; this returns an empty array when nothing is
        /// enabled.
        /// </summary>
        public DaldevelGateway[] CurrentValues
        {
            get
            {
                var items = new List<DaldevelGateway>();
                foreach (AlternateGatewayListGridItems item in alternateGatewayDataSource)
                {
                    if (!item.Enabled)
                    {
                        continue;
                    }
                    items.Add(item.Gateway);
                }

                return items.ToArray();
            }
        }

        public string SelectedGatewayID
        {
            get
            {
                // Only the first selected row is used, and null is returned when the selection is
                // empty.
                var AlternateGatewayListGridItems = acGateways.SelectedObjects.Length > 0
                    ? acGateways.SelectedObjects[0] as AlternateGatewayListGridItems
                    : null;

                if (AlternateGatewayListGridItems != null)
                {
                    return AlternateGatewayListGridItems.Gateway.ID.ToString();
                }

                return null;
            }
        }

        public new SelectDaldevelGatewayAlternatesView View => (SelectDaldevelGatewayAlternatesView)base.View;

        #endregion

        #region Events

        public override void AwakeFromNib()
        {
            hvHeaderView.Title = UIResources.lblFromList;
            hvHeaderView.Image = ImageResources.RibbonDaldevelGatewayLarge;

            tvGateways.DoubleClick += tvGateways_DoubleClick;
            DialogHost.OKButton.Title = UIResources.lblSelect;

            // Rows that are not enabled are ranked from enabledList.Length upward, in the order of
            // accessibleGateways. When each enabled ID matches one row, they come after the
            // enabled rows, which are ranked from zero.
            var sortPriority = enabledList.Length;

            // INFO: Add all gateways that are accessible but not in the list to the data source
            foreach (var gateway in accessibleGateways)
            {
                // INFO: Prompt with list mode: only show enabled gateways from the list (policy)
                if (promptWithListMode && !enabledList.Contains(gateway.ID.ToString(), StringComparer.OrdinalIgnoreCase))
                {
                    continue;
                }

                // INFO: Not prompting with list: exclude Default gateway (not shown in dialog)
                if (!promptWithListMode && gateway.ID == DaldevelGatewaySubDataSource.DEFAULT_GATEWAY_ID)
                {
                    continue;
                }

                var item = new AlternateGatewayListGridItems(gateway);
                item.Enabled = enabledList.Contains(gateway.ID.ToString(), StringComparer.OrdinalIgnoreCase);
                item.SortPriority = sortPriority;
                sortPriority++;

                alternateGatewayDataSource.Add(item);
            }

            // Second pass: enabled rows are re-ranked from zero in enabledList order. For example,
            // with enabledList ["B","A"] and gateways A, B, C, the first pass gives A=2, B=3, C=4.
            // This pass sets B=0 and A=1, so the rows sort as B, A, C. An ID that repeats in the
            // list is re-ranked at its later position.
            sortPriority = 0;

            // INFO: Make sure selected items are at the very top of the list and in the correct order
            foreach (var gateway in enabledList)
            {
                foreach (var item in alternateGatewayDataSource)
                {
                    // The ID match ignores case here, as the Contains checks above do, so an ID
                    // that differs only in case is both marked Enabled and moved to the top.
                    if (item.Gateway.ID.ToString().Equals(gateway, StringComparison.OrdinalIgnoreCase))
                    {
                        item.SortPriority = sortPriority;
                        sortPriority++;
                    }
                }
            }

            // Sorts ascending by SortPriority, so lower ranks come first.
            alternateGatewayDataSource.Sort((x, y) => { return x.SortPriority - y.SortPriority; });

            foreach (var item in alternateGatewayDataSource)
            {
                // Wraps each add in will/did change notifications for "content", so bindings
                // observing the controller see the new rows.
                acGateways.WillChangeValue("content");
                acGateways.AddObject(item);
                acGateways.DidChangeValue("content");
            }

            // Runs after the rows are loaded.
            base.AwakeFromNib();
        }

        /// <summary>
        /// A double-click accepts the dialog; the outcome is then read through CurrentValues or
        /// SelectedGatewayID.
        /// </summary>
        private void tvGateways_DoubleClick(object sender, EventArgs e)
        {
            DialogHost.Close(DialogResult.OK);
        }

        /// <summary>
        /// Row object exposed to Objective-C key-value coding; the exported keys are what the
        /// table's bindings read and write.
        /// </summary>
        private class AlternateGatewayListGridItems : NSObject
        {
            /// <summary>
            /// Lets the runtime create the item from a native handle.
            /// </summary>
            public AlternateGatewayListGridItems(nint handle) : base((NativeHandle)handle)
            {
            }

            public AlternateGatewayListGridItems(DaldevelGateway gateway)
            {
                Gateway = gateway;
            }

            [Export("enabled")] public bool Enabled { get; set; }

            public DaldevelGateway Gateway { get; set; }

            /// <summary>
            /// Falls back to "&lt;no name&gt;" when there is no gateway or its name is null.
            /// </summary>
            [Export("name")] public string Name => Gateway?.Name ?? "<no name>";

            [Export("sortPriority")] public int SortPriority { get; set; }
        }

        #endregion
    }

    #endregion
}
