/*
 * Drives a connection type picker with two linked lists: type names, and the detail names of the
 * chosen type. The properties are exported to Objective-C with will/did change notifications so
 * that key-value observers can follow them. AwakeFromNib fills ConnectionTypes from the eligible
 * descriptors and selects the first one, and setting CurrentConnectionType reloads Details, picks
 * the first detail and updates EnableDetails. Callers read the choice through
 * SelectedConnectionTypeDescriptor and SelectedDetailID, which look the selected names up again in
 * the descriptor list.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RefactoringSelectTypeViewController")]
    public class RefactoringSelectTypeViewController : BaseViewController
    {
        [Outlet] private HeaderView headerView { get; set; }

        private string[] _connectionTypes;
        [Export("connectionTypes")]
        public string[] ConnectionTypes
        {
            get { return _connectionTypes; }
            set
            {
                // The will/did pair around each store lets key-value observers of the exported key
                // see the change.
                this.WillChangeValue("connectionTypes");
                _connectionTypes = value;
                this.DidChangeValue("connectionTypes");
            }
        }

        private string _currentConnectionType;
        [Export("currentConnectionType")]
        public string CurrentConnectionType
        {
            get { return _currentConnectionType; }
            set
            {
                this.WillChangeValue("currentConnectionType");
                _currentConnectionType = value;
                this.DidChangeValue("currentConnectionType");
                // Details are reloaded after the notification, so changing the type resets
                // CurrentDetail to the first detail of the new type, or to null.
                LoadDetailsCombobox();
            }
        }

        private string _currentDetail;
        [Export("currentDetail")]
        public string CurrentDetail
        {
            get { return _currentDetail; }
            set
            {
                this.WillChangeValue("currentDetail");
                _currentDetail = value;
                this.DidChangeValue("currentDetail");
            }
        }

        private string[] _details;
        [Export("details")]
        public string[] Details
        {
            get { return _details; }
            set
            {
                this.WillChangeValue("details");
                _details = value;
                this.DidChangeValue("details");
            }
        }

        private bool _enableDetails;
        [Export("enableDetails")]
        public bool EnableDetails
        {
            get { return _enableDetails; }
            set
            {
                this.WillChangeValue("enableDetails");
                _enableDetails = value;
                this.DidChangeValue("enableDetails");
            }
        }

        public Business.ConnectionTypeDescriptor SelectedConnectionTypeDescriptor
        {
            get
            {
                // Matches by display name and returns the first descriptor with that name, or null
                // when no type is selected or none matches.
                return Kernel.ConnectionTypeService.Descriptors.FirstOrDefault(cd => cd.Name == CurrentConnectionType);
            }
        }

        public string SelectedDetailID
        {
            get
            {
                var connectionTypeDescriptor = this.SelectedConnectionTypeDescriptor;
                if (connectionTypeDescriptor == null)
                {
                    return string.Empty;
                }

                // Group descriptors return their own SubType and ignore CurrentDetail.
                if (connectionTypeDescriptor.ConnectionType == ConnectionType.Group)
                {
                    return connectionTypeDescriptor.SubType;
                }

                // For other types, the selected detail name is mapped back to its sub-template ID.
                // An empty string is returned when no detail is selected or no name matches.
                foreach (var descriptor in connectionTypeDescriptor.SubTemplateDescriptors)
                {
                    if (descriptor.Name == CurrentDetail)
                    {
                        return descriptor.SubTemplateID;
                    }
                }

                return string.Empty;
            }
        }

        public RefactoringSelectTypeViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RefactoringSelectTypeViewController(NSCoder coder)
            : base(coder)
        {
        }

        public RefactoringSelectTypeViewController()
            : base("RefactoringSelectTypeView", NSBundle.MainBundle)
        {
        }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        public new RefactoringSelectTypeView View { get { return (RefactoringSelectTypeView)base.View; } }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            var connectionTypes = new List<Daldevel.RemoteDesktopManager.Business.ConnectionTypeDescriptor>();
            foreach (var templateDescriptor in Kernel.ConnectionTypeService.Descriptors)
            {
                // Only descriptors outside the System and PasswordManagement categories, and not
                // excluded by the connection service, are offered.
                if (templateDescriptor.ConnectionCategory != ConnectionCategory.System &&
                    templateDescriptor.ConnectionCategory != ConnectionCategory.PasswordManagement)
                {
                    if (!Kernel.ConnectionService.IsExcludedType(templateDescriptor))
                        connectionTypes.Add(templateDescriptor);
                }
            }
            // The sort uses the descriptors' default comparer, and the names are taken afterwards
            // in that order.
            connectionTypes.Sort();

            this.headerView.Title = UIResources.FrmRefactoringSelectType_WizardTitle;
            this.headerView.Image = ImageResources.RibbonTemplateLarge;

            ConnectionTypes = connectionTypes.Select(x => x.Name).ToArray();

            // Selecting the first type runs LoadDetailsCombobox through the setter. With no
            // eligible types nothing is selected, and Details and EnableDetails are never set.
            if (this.ConnectionTypes.Length > 0)
            {
                this.CurrentConnectionType = this.ConnectionTypes[0];
            }
        }


    #region Private Methods

        private void LoadDetailsCombobox()
        {
            // The detail is cleared first, so the early return below leaves no detail from the
            // previous type selected.
            this.CurrentDetail = null;
            List<string> details = new List<string>();

            var connectionTypeDescriptor = Kernel.ConnectionTypeService.Descriptors.FirstOrDefault(cd => cd.Name == this.CurrentConnectionType);
            if (connectionTypeDescriptor == null)
            {
                return;
            }

            foreach (var subTemplateDescriptor in connectionTypeDescriptor.SubTemplateDescriptors)
            {
                details.Add(subTemplateDescriptor.Name);
            }
            // Names are sorted with the default string comparer. For example, ["SSH", "Default"]
            // becomes ["Default", "SSH"], selecting "Default" and enabling details.
            details.Sort();
            this.Details = details.ToArray();
            if (this.Details.Any())
            {
                this.CurrentDetail = this.Details[0];
            }

            SetEnableDetail();
        }

        private void SetEnableDetail()
        {
            // Details must be non-null here, and LoadDetailsCombobox calls this only after
            // assigning it. An empty list disables the details.
            EnableDetails = Details.Any();
        }

        #endregion
    }
}
