/*
 * Specializes the settings window for ordinary connection entries. It keeps its own copy of isNew
 * for the general view. For each descriptor it builds a type selection view that carries the
 * entry's sub mode. Before the base save runs, it writes the sub mode from that view back onto the
 * entry. Type change follows the inherited multi-entry list setting.
 */
using Client.Utils;
using Client.Views.Connections;
using interfaces = Client.Interfaces;
using Client.Views.Connections.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionSettingsWindow : BaseConnectionSettingsWindow
    {
        /// <summary>
        /// A copy of the constructor's isNew, which is also passed to the base window; only
        /// GetGeneralSettings reads it.
        /// </summary>
        private readonly bool isNew;
        public ConnectionSettingsWindow(ConnectionEngine engine, Connection connection, IConnectionTypeDescriptor typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode, Daldevel.RemoteDesktopManager.ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false)
                : base(engine, connection, typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionOverrideMode.Normal, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType, false, false, false)
        {
            this.isNew = isNew;
        }

        public override bool AllowChangeType
        {
            get
            {
                return this.AllowMultiEntryList;
            }
        }

        protected override BaseGeneralSettingsView GetGeneralSettings()
        {
            // The entry's group path is passed as is, including an empty string for the top level.
            return new ConnectionGeneralSettingsView(Engine, Connection, this.ConnectionEditMode, this.isNew, Connection.Group);
        }

        protected override ITypeDescriptorSelection GetTypeSelectionForm(IConnectionTypeDescriptor typeDescriptor)
        {
            // Each descriptor gets its own view, showing its large image and name and using the
            // current customizedView as its frame.
            var connectionTypeSelectionForm = new ConnectionTypeSelectionView
            {
                Image = typeDescriptor.GetLargeImage(),
                    Text = typeDescriptor.Name,
                    TypeDescriptor = typeDescriptor,
                    FrameUserControl = this.customizedView
            };

            // Selection changes on this view are routed to the inherited DispatchSignal handler.
            connectionTypeSelectionForm.SelectedChanged += this.DispatchSignal;
            connectionTypeSelectionForm.SubMode = this.Connection.SubMode;
            // Visible and Selected both take the result of one match against the entry's type and
            // subtype. For an entry of type A with subtype X, only the view whose descriptor
            // matches A/X starts visible and selected.
            connectionTypeSelectionForm.Visible = connectionTypeSelectionForm.Selected = typeDescriptor.IsOfType(this.Connection.ConnectionType, this.Connection.ConnectionSubType);
            return connectionTypeSelectionForm;
        }

        protected override void Save()
        {
            // When no type selection view exists, SubMode is left unchanged. The cast assumes the
            // view came from GetTypeSelectionForm; any other view type would throw
            // InvalidCastException.
            if (this.typeSelectionView != null)
            {
                this.Connection.SubMode = ((ConnectionTypeSelectionView)this.typeSelectionView).SubMode;
            }
            base.Save();
        }
    }
}
