/*
 * Settings editor for the EC2 sync connection type, bound through key-value coding to
 * ConnectionModel.Sync. ViewDidLoad fills the region list, defaults an empty region, binds the
 * secret access key field and starts observing the entry-mismatch action, which drives IsMoveTo
 * through OnModelChange. The two group buttons open a multi-select group sheet over the private or
 * the regular connection list and store the joined group names. The template button and the
 * selectedTemplate property turn template IDs into names and back, so the model keeps only the ID.
 */
using Foundation;
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Amazon;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.Utils;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(EC2SyncDescriptor))]
    public partial class SyncEC2ConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Backing fields for the exported isMoveTo and regions keys; they are changed only through
        /// their properties so that bound controls get change notifications.
        /// </summary>
        private bool _isMoveTo = false;
        private string[] _regions;

        public SyncEC2ConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SyncEC2ConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Editor constructor used for a descriptor; it loads the nib of the same name from the
        /// main bundle.
        /// </summary>
        public SyncEC2ConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "SyncEC2ConnectionSettingsViewController", NSBundle.MainBundle)
        {
        }

        [Export("isMoveTo")]
        public bool IsMoveTo
        {
            get
            {
                return _isMoveTo;
            }
            set
            {
                WillChangeValue("isMoveTo");
                _isMoveTo = value;
                DidChangeValue("isMoveTo");
            }
        }

        [Export("regions")]
        public string[] Regions
        {
            get
            {
                return _regions;
            }
            set
            {
                WillChangeValue("regions");
                _regions = value;
                DidChangeValue("regions");
            }
        }

        /// <summary>
        /// Bound by name, while the model stores the template ID. Reading looks up the stored ID
        /// and returns that template's name.
        /// </summary>
        [Export("selectedTemplate")]
        public string Template
        {
            get
            {
                return Kernel.TemplateService.GetTemplateName(Kernel.TemplateService.FindTemplate(ConnectionModel.Sync.TemplateID));
            }
            set
            {
                WillChangeValue("selectedTemplate");
                // Writing resolves the name back to a template and stores its ID as a string, so
                // two different templates that share a name cannot be told apart here.
                ConnectionModel.Sync.TemplateID = Kernel.TemplateService.FindTemplateByName(value).ID.ToString();
                DidChangeValue("selectedTemplate");
            }
        }

        public new SyncEC2ConnectionSettingsView View => (SyncEC2ConnectionSettingsView)base.View;

        /// <summary>
        /// Only the entry-mismatch action's key path updates IsMoveTo; notifications for any other
        /// key are ignored.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if ((string)keyPath == "connectionModel.sync.entryMismatchAction")
            {                
                OnModelChange();
            }
        }

        public override void ViewDidLoad()
        {
            // Region choices are the AWS SDK display names of every known endpoint, and the
            // selected region is stored as that display name.
            Regions = RegionEndpoint.EnumerableAllRegions.Select(x => x.DisplayName).ToArray();

            if (string.IsNullOrEmpty(ConnectionModel.Sync.Region))
            {
                // A new connection with no region gets the first listed region.
                ConnectionModel.Sync.Region = Regions[0];
            }

            pvSecretAccessKey.ShowToggleButton = true;
            // Two-way binds the password view's text to SecretAccessKey on the sync model, so
            // typing updates the model without explicit copy code.
            pvSecretAccessKey.TextField.Bind(new NSString("value"), ConnectionModel.Sync, "SecretAccessKey", ObjectHelper.NSDictionaryEmpty);
            // The observer is added after the bindings are set up, so later mismatch action
            // changes refresh the model-derived state.
            AddObserver(this, (NSString)"connectionModel.sync.entryMismatchAction", NSKeyValueObservingOptions.New, IntPtr.Zero);            
        }
        
        private void OnModelChange()
        {
            // IsMoveTo is true only when the action value is 2; any other value, such as 0 or 1,
            // makes it false and notifies bindings on isMoveTo.
            IsMoveTo = ConnectionModel.Sync.EntryMismatchAction.Value == 2;
        }

        partial void butSelectDestinationGroupClick(NSObject sender)
        {
            
            // Multi-select group picker over the private connection list when that service is
            // current, otherwise over the regular one.
            SelectGroupController passwordSelectGroup = new SelectGroupController()
            {
                ShowSessionGroup = true,
                AllowsMultipleSelection = true
            };
            if(Kernel.PrivateConnectionService.IsCurrent)
            {
                passwordSelectGroup.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
            }
            else
            {
                passwordSelectGroup.LoadConnectionList(Kernel.ConnectionService.Connections);
            }

            // A cancelled sheet or an empty selection returns early and leaves the existing
            // DestinationGroup untouched.
            if(DialogHelper.RunSheetForController(passwordSelectGroup) == DialogResult.Cancel || ArrayUtils.IsNullOrEmpty(passwordSelectGroup.SelectedNodes))
            {
                return;
            }
            var selectedGroup = "";
            foreach (TreeListNode selectedValue in passwordSelectGroup.SelectedNodes)
            {
                // Nodes without a parent are skipped, so picking the root along with groups A and
                // B stores "A", the separator, then "B"; only the tags of child nodes are used.
                if (selectedValue.ParentNode != null)
                {
                    if (!string.IsNullOrEmpty(selectedGroup))
                    {
                        selectedGroup += DmMacStrings.GroupSeparator;
                    }

                    selectedGroup += selectedValue.Tag.ToString();
                }
            }

            // An assignment, not an append: the new selection replaces any groups stored before.
            ConnectionModel.Sync.DestinationGroup = selectedGroup;
        }

        /// <summary>
        /// Same flow as the destination group button, but the joined tags are written to
        /// EntryMismatchDestinationGroup instead.
        /// </summary>
        partial void butSelectDestinationGroupMisMatchClick(NSObject sender)
        {
            SelectGroupController passwordSelectGroup = new SelectGroupController()
            {
                ShowSessionGroup = true,
                AllowsMultipleSelection = true
            };
            if (Kernel.PrivateConnectionService.IsCurrent)
            {
                passwordSelectGroup.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
            }
            else
            {
                passwordSelectGroup.LoadConnectionList(Kernel.ConnectionService.Connections);
            }

            if (DialogHelper.RunSheetForController(passwordSelectGroup) == DialogResult.Cancel || ArrayUtils.IsNullOrEmpty(passwordSelectGroup.SelectedNodes))
            {
                return;
            }
            var selectedGroup = "";
            foreach (TreeListNode selectedValue in passwordSelectGroup.SelectedNodes)
            {
                if (selectedValue.ParentNode != null)
                {
                    if (!string.IsNullOrEmpty(selectedGroup))
                    {
                        selectedGroup += DmMacStrings.GroupSeparator;
                    }

                    selectedGroup += selectedValue.Tag.ToString();
                }
            }

            ConnectionModel.Sync.EntryMismatchDestinationGroup = selectedGroup;
        }

        partial void butSelectTemplateClick(NSObject sender)
        {
            // Offers only the shared templates. A null result and any result other than OK both
            // leave the template unchanged.
            var result = Kernel.UIService.ShowSelectTemplate(Kernel.TemplateService.SharedTemplates.ToArray(), false, false, false);

            if(result == null)
            {
                return;
            }

            if (result.Result != DialogResult.OK)
            {
                return;
            }
            
            // Goes through the Template setter, so the chosen ID becomes a name and is then looked
            // up again by name before it is stored, with selectedTemplate notifications raised.
            Template = Kernel.TemplateService.GetTemplateName(Kernel.TemplateService.FindTemplate(result.TemplateId));
        }
    }
}
