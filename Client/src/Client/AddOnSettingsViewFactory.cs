/*
 * Builds the Gtk settings widget for an add-on descriptor, either a connection add-on or a VPN
 * add-on. It picks the first widget type whose EditorForAddOnAttribute names the descriptor's
 * add-on type, and the base Create builds it with args.
 */
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using System;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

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

            // Both casts are tried, and a descriptor of neither kind gets null.
            var connectionAddOnDescriptor = model as AddOnConnectionTypeDescriptor;
            AddOnVPNTypeDescriptor vpnAddOnDescriptor = model as AddOnVPNTypeDescriptor;

            Func<object, bool> predicate = null;

            if (connectionAddOnDescriptor != null)
            {
                // Add-ons are matched by their own type, which the attribute must name.
                predicate = x => x is EditorForAddOnAttribute attribute
                                && attribute.AddOn == connectionAddOnDescriptor.AddOn?.GetType();
            }
            else if (vpnAddOnDescriptor != null)
            {
                // Same match for VPN add-ons. With a null AddOn the comparison is against null, so
                // only an attribute whose AddOn is null matches.
                predicate = x => x is EditorForAddOnAttribute attribute
                                 && attribute.AddOn == vpnAddOnDescriptor.AddOn?.GetType();
            }
            else
            {
                return null;
            }

            return Create(predicate, args);
        }
    }
}
