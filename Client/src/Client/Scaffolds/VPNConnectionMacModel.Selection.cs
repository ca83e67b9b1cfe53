/*
 * Builds the VPN application choices for selection lists and supplies predicates that find the
 * list entry matching a value stored on c99c100e8a4fcd7ab1ac51bd97262fb0e or on this model.
 * BuildApplications turns each registered VPN descriptor into an entry, and
 * BuildApplicationsAddons adds entries only for add-ons that no descriptor already covers. The
 * _select methods each compare one field: enum-backed values are cast to Int32 and compared with
 * the entry's Value, while sub-types and connection IDs are compared directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Foundation;
using RemoteDesktopManager.AddOn;

namespace Client.Scaffolds
{
    public partial class VPNConnectionMacModel : NSObject
    {
        private enum VPNCategory
        {
            Existing,
            Configure
        }

        private AddOnValueModel[] BuildApplications()
        {
            List<AddOnValueModel> list = new List<AddOnValueModel>();

            foreach (VPNTypeDescriptor typeDescriptor in Kernel.VPNService.Descriptors)
            {
                // Each entry carries the Application enum name, the descriptor's Name as its
                // label, and the descriptor's sub-type as its Id, which _selectApplicationSubType
                // later matches.
                list.Add(new AddOnValueModel(typeof(VPNApplication), typeDescriptor.Application.ToString(), typeDescriptor.Name, typeDescriptor.ApplicationSubType));
            }

            return list.ToArray();
        }

        private AddOnValueModel[] BuildApplicationsAddons()
        {
            List<AddOnValueModel> list = new List<AddOnValueModel>();

            foreach (AddOnInfo addOnInfo in AddOnInfos)
            {
                // An add-on is skipped when some descriptor's ApplicationSubType equals its
                // AddOnID as a string, so an add-on already listed through a descriptor does not
                // appear twice.
                var currentDescriptor = Kernel.VPNService.Descriptors.FirstOrDefault(descriptor => descriptor.ApplicationSubType == addOnInfo.AddOnID.ToString());

                if (currentDescriptor == null)
                {
                    // Uncovered add-ons are all tagged VPNApplication.Addon, with the add-on ID
                    // string as their sub-type.
                    list.Add(new AddOnValueModel(typeof(VPNApplication), VPNApplication.Addon.ToString(), addOnInfo.Name, addOnInfo.AddOnID.ToString()));
                }
            }

            return list.ToArray();
        }


        private bool _selectApplication(AddOnValueModel model)
        {
            return (model.Value == (Int32)c99c100e8a4fcd7ab1ac51bd97262fb0e.Application);
        }

        private bool _selectApplicationSubType(AddOnValueModel model)
        {
            return (model.Id == c99c100e8a4fcd7ab1ac51bd97262fb0e.ApplicationSubType);
        }

        private bool _selectFromVpnAddons(AddOnInfo addOnInfo)
        {
            return (addOnInfo.AddOnID.ToString() == c99c100e8a4fcd7ab1ac51bd97262fb0e.ApplicationSubType);
        }

        private bool _selectFromVpnDescriptor(VPNTypeDescriptor descriptor)
        {
            return descriptor.ApplicationSubType == c99c100e8a4fcd7ab1ac51bd97262fb0e.ApplicationSubType;
        }

        private bool _selectCloseMode(EnumValueModel model)
        {
            return (model.Value == (Int32)c99c100e8a4fcd7ab1ac51bd97262fb0e.CloseMode);
        }

        private bool _selectAppleVPNMethod(EnumValueModel model)
        {
            return (model.Value == (Int32)c99c100e8a4fcd7ab1ac51bd97262fb0e.AppleVPNMethod);
        }

        //app select
        private bool _selectInternalVPNType(EnumValueModel model)
        {
            // The target here comes from passing the selected Application to
            // c1faa96bec2dcc4f11fc608d454322b2a, not from a stored field.
            return (model.Value == (Int32)c1faa96bec2dcc4f11fc608d454322b2a(this.Application));
        }

        private bool _selectVPNType(EnumValueModel model)
        {
            // Matches the entry whose Value equals the Value of CurrentCategoryVPNType.
            return (model.Value.Equals(this.CurrentCategoryVPNType.Value));
        }

        private bool _selectApplication(EnumValueModel model)
        {
            // Several entries can share one Value, since every add-on entry carries Addon, so the
            // Id decides between them; the cast requires the matching entry to be an
            // AddOnValueModel, otherwise it throws InvalidCastException.
            if (model.Value == this.Application.Value)
            {
                return ((AddOnValueModel)model).Id == this.Application.Id;
            }

            return false;
        }

        private bool _selectForceLocalhostWithDynamicPort(EnumValueModel model)
        {
            return (model.Value == (Int32)c99c100e8a4fcd7ab1ac51bd97262fb0e.ForceLocalhostWithDynamicPort);
        }

        private bool _selectMode(EnumValueModel model)
        {
            return (model.Value == (Int32)c99c100e8a4fcd7ab1ac51bd97262fb0e.Mode);
        }

        private bool _selectVPNCredentialConnectionID(ConnectionModel model)
        {
            // Picks the connection whose ID equals the stored credential connection ID.
            return (model.ID == c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNCredentialConnectionID);
        }
    }
}
