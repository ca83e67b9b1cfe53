using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using System;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using SessionAddOn = RemoteDesktopManager.AddOn.SplitSessionAddOn;
using VPNAddOn = RemoteDesktopManager.AddOn.SplitVPNAddOn;

namespace Client
{
    public class AddOnSettingsViewFactory : ViewFactory<Widget, EditorForAddOnAttribute, IConnectionTypeDescriptor>
    {
        public override Widget Create(IConnectionTypeDescriptor model, params object[] args)
        {
            if (model == null)
            {
                return null;
            }

            // A model is treated either as a connection add-on or as a VPN add-on; any other
            // descriptor gets no editor.
            var connectionAddOnDescriptor = model as AddOnConnectionTypeDescriptor;
            AddOnVPNTypeDescriptor vpnAddOnDescriptor = model as AddOnVPNTypeDescriptor;

            Func<object, bool> predicate = null;

            if (connectionAddOnDescriptor != null)
            {
                // Split add-ons are matched by the type of their Descriptor, other add-ons by
                // their own type, so the attribute must name whichever of these applies.
                predicate = x => x is EditorForAddOnAttribute attribute
                                && attribute.AddOn == (connectionAddOnDescriptor.SessionAddOn is SessionAddOn sessionAddOn ? sessionAddOn.Descriptor.GetType() : connectionAddOnDescriptor.SessionAddOn.GetType());
            }
            else if (vpnAddOnDescriptor != null)
            {
                predicate = x => x is EditorForAddOnAttribute attribute
                                 && attribute.AddOn == (vpnAddOnDescriptor.AddOn is VPNAddOn vpnAddOn ? vpnAddOn.Descriptor.GetType() : vpnAddOnDescriptor.AddOn.GetType());
            }
            else
            {
                return null;
            }

            // Null is returned when no editor is marked for the add-on.
            return Create(predicate, args);
        }
    }
}
