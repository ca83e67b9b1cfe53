/*
 * Lists the supported descriptors for one connection type, sorted by name, and lets the user
 * choose one. The constructor fills the store and selects the row whose descriptor equals the
 * current one. OnSelectionChanged keeps SelectedDescriptor in step with the selected row. OK and
 * row activation close with Ok only once something is chosen, while Cancel clears the choice.
 */
using System;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers.OpenScripting;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Client.Helpers;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Windows.Select
{
    public class TypeDescriptorSelectionWindow : BaseModalDialog
    {
        private const int COLUMN_VALUE = 2;

#pragma warning disable CS0649 // this are loaded from the builder

        [BuilderObject]
        private TreeView tvTypeDescriptor;

        [BuilderObject]
        private ListStore typeDescriptorStore;

#pragma warning restore CS0649

        public TypeDescriptorSelectionWindow(Daldevel.RemoteDesktopManager.ConnectionType type, IConnectionTypeDescriptor currentDescriptor) : this(type, currentDescriptor, BuilderHelper.CreateBuilder())
        {
        }

        private TypeDescriptorSelectionWindow(Daldevel.RemoteDesktopManager.ConnectionType type, IConnectionTypeDescriptor currentDescriptor, Builder builder) : base(builder.GetRawOwnedObject(nameof(TypeDescriptorSelectionWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Copied into a list so it can be sorted in place, ignoring case, e.g. "alpha" before
            // "Beta".
            var descriptors = new List<IConnectionTypeDescriptor>(ConnectionTypeService.GetDescriptors(type));
            descriptors.Sort((descriptor1, descriptor2) => string.Compare(descriptor1.Name, descriptor2.Name, StringComparison.OrdinalIgnoreCase));
            foreach (var descriptor in descriptors)
            {
                // Unsupported descriptors get no row and so can't be chosen.
                if(descriptor.IsSupported)
                {
                    // Column 2 holds the descriptor, which OnSelectionChanged reads back through
                    // COLUMN_VALUE.
                    var newValue = typeDescriptorStore.AppendValues(
                            descriptor.DefaultSmallImage.ToPixbuf(), 
                            descriptor.Name, 
                            descriptor, 
                            5);

                    if(descriptor.Equals(currentDescriptor))
                    {
                        tvTypeDescriptor.Selection.SelectIter(newValue);
                    }
                }             
            }

        }

        public IConnectionTypeDescriptor SelectedDescriptor { get; private set; } = null;

        private void OnCancel(object sender, EventArgs args)
        {
            SelectedDescriptor = null;
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnRowActivate(object sender, RowActivatedArgs args)
        {
            // Row activation goes through the same check as OK; OnOk doesn't use the null args.
            OnOk(sender, null);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // With nothing chosen the dialog stays open.
            if (SelectedDescriptor == null)
                return;

            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // With no selected row, the previous value stays.
            if (tvTypeDescriptor.Selection.GetSelected(out ITreeModel model, out TreeIter iter)) {
                SelectedDescriptor = model.GetValue(iter, COLUMN_VALUE) as IConnectionTypeDescriptor;

            }
        }
    }
}
