/*
 * Exposes an attachment to Cocoa bindings through computed values that the item's own fields do
 * not give directly: a list of security groups to pick from, formatted dates, a file-type icon, a
 * wrapped document model and a flag for the display mode. The group list, the document model and
 * the icon are built on first read and cached in private fields. The SecurityGroup getter needs
 * the group list, so it loads AvailableSecurityGroups first, and its setter writes the chosen
 * group's Guid back into the item.
 */
using AppKit;
using Client;
using Client.Managers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using System;
using System.Linq;

namespace Client.Scaffolds
{
    public partial class AttachmentItemModel : NSObject
    {
		#region properties

		public AttachmentItem AttachmentItem { get; }

		[Export("availableSecurityGroups")]
	    public List AvailableSecurityGroups
	    {
		    get
		    {
			    // Built once: the list is assigned before any early return, so an empty result
			    // (security unsupported, or no groups returned) is cached too and the lookup is
			    // not retried.
			    if (this._availableSecurityGroups == null)
			    {
				    // LoadSecurityGroup
				    this._availableSecurityGroups = new List();

				    if (!ConnectionService.DataSource.Security.IsSupported)
				    {
					    return this._availableSecurityGroups;
				    }

				    GroupInfoEntity[] infos = null;
				    // With no user ID, or for an administrator, every group is offered; otherwise
				    // only the user's own groups in which they may add or edit.
				    if (!SecurityManager.UserInfoID.HasValue || SecurityManager.IsAdministrator)
				    {
					    infos = GroupInfoManager.GetAllGroupInfos();
				    }
				    else
				    {
					    infos = GroupInfoManager.GetGroupInfos(SecurityManager.UserInfoID.Value, true);
					    if (!ArrayUtils.IsNullOrEmpty(infos))
					    {
						    infos = infos.Where(c => SecurityGroupManager.CanAdd(c.ID) || SecurityGroupManager.CanEdit(c.ID)).ToArray();
					    }
				    }

				    // A null result leaves the list empty, without even the None entry, while an
				    // empty array still gets None.
				    if (infos == null)
				    {
					    return this._availableSecurityGroups;
				    }

				    // The None entry carries Guid.Empty, so an attachment with no group selects
				    // it, and picking it clears the group.
				    var defaultItem = new ListItem(UIResources.lblNone);
				    defaultItem.Tag = System.Guid.Empty;
				    this._availableSecurityGroups.ListItemCollection.Add(defaultItem);

				    foreach (var item in infos)
				    {
					    var listItem = new ListItem(item.Name);
					    listItem.Tag = item.ID;
					    this._availableSecurityGroups.ListItemCollection.Add(listItem);
				    }
			    }

			    return this._availableSecurityGroups;
		    }
	    }
		
	    [Export("creationDate")]
	    public string CreationDate
	    {
		    get
		    {
			    if (this.AttachmentItem == null)
			    {
				    return string.Empty;
			    }

			    // Without an item this and ModifiedDate return an empty string rather than null.
			    return FormatManager.FormatDateTime(this.AttachmentItem.CreationDate);
		    }
		}

	    [Export("documentModel")]
	    public DocumentConnectionModel DocumentModel
	    {
		    get
		    {
			    // The wrapper is made from the item's Document as it is on first read and kept
			    // afterwards.
			    if (this._documentModel == null)
			    {
				    this._documentModel = new DocumentConnectionModel(this.AttachmentItem.Document);
			    }

			    return this._documentModel;
		    }
	    }

	    [Export("image")]
	    public NSImage Image
	    {
		    get
		    {
			    if (this.AttachmentItem == null)
			    {
				    return null;
			    }

			    if (this._image == null)
			    {
				    // The icon of the file's type, as the macOS explorers take it. A file with no
				    // extension leaves _image null, which is not cached, so the lookup repeats.
				    var extension = System.IO.Path.GetExtension(this.Filename)?.TrimStart('.');
				    if (!string.IsNullOrEmpty(extension))
				    {
					    this._image = NSWorkspace.SharedWorkspace.IconForFileType(extension);
				    }
			    }

			    return this._image;
			}
	    }

	    [Export("modifiedDate")]
	    public string ModifiedDate
	    {
		    get
		    {
			    if (this.AttachmentItem == null)
			    {
				    return string.Empty;
			    }

			    return FormatManager.FormatDateTime(this.AttachmentItem.ModifiedDate);
			}
		}

	    [Export("securityGroup")]
	    public ListItem SecurityGroup
	    {
		    get
		    {
			    // Reading the property fills _availableSecurityGroups; the local variable only
			    // holds that result.
			    if (this._availableSecurityGroups == null)
			    {
					// load security groups
				    var count = this.AvailableSecurityGroups;
			    }

			    // Picks the entry whose Guid tag equals the item's group, and returns null when
			    // none matches, for example when the list is empty.
			    return (ListItem) this._availableSecurityGroups.ListItemCollection.Nodes.FirstOrDefault(c => (Guid) ((ITagNode) c).Tag == this.AttachmentItem?.SecurityGroup);
		    }
		    set
		    {
				this.WillChangeValue("securityGroup");

			    // A null selection, or one whose tag is not a Guid, stores Guid.Empty, the same as
			    // choosing None.
			    if (value == null || !(value.Tag is Guid))
			    {
				    this.AttachmentItem.SecurityGroup = System.Guid.Empty;
			    }
			    else
			    {
				    this.AttachmentItem.SecurityGroup = (Guid) value.Tag;
			    }

				this.DidChangeValue("securityGroup");
		    }
		}

	    [Export("viewEmbedded")]
	    public bool ViewEmbedded
	    {
		    get
		    {
			    // Only Embedded reads as true; writing false stores Alone, so any other display
			    // mode is replaced with Alone.
			    return this.AttachmentItem.DisplayMode == ConnectionDisplayMode.Embedded;
		    }
		    set
		    {
				this.WillChangeValue("viewEmbedded");

			    if (value)
			    {
				    this.AttachmentItem.DisplayMode = ConnectionDisplayMode.Embedded;
			    }
			    else
			    {
				    this.AttachmentItem.DisplayMode = ConnectionDisplayMode.Alone;
			    }

				this.DidChangeValue("viewEmbedded");
		    }
		}
		
        #endregion

        #region constructors

        /// <summary>
        /// Used when the Objective-C runtime creates the managed wrapper; it starts from a blank
        /// AttachmentItem so the properties have an item to read and write.
        /// </summary>
        public AttachmentItemModel(IntPtr handle)
            : base(handle)
        {
            this.AttachmentItem = new AttachmentItem();
        }
        /// <summary>
        /// The item is stored as given, and the getters' null checks cover a null item.
        /// </summary>
        public AttachmentItemModel(AttachmentItem attachmentItem)
        {
            this.AttachmentItem = attachmentItem;
        }
		#endregion

		#region fields

		private static readonly string[] excludedKeys;

		private List _availableSecurityGroups;

		private DocumentConnectionModel _documentModel;

		private NSImage _image;

		#endregion
	}
}
