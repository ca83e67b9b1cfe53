namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    using AppKit;
    using Foundation;
    using Client.Scaffolds;
    using Client.Controls;
    using Client;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.RemoteDesktopManager;

    [Register("TemporaryAccessManagementViewController")]
    public partial class TemporaryAccessManagementViewController : BaseViewController, INSMenuDelegate
    {
        #region Constructors

        public TemporaryAccessManagementViewController(nint handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public TemporaryAccessManagementViewController(NSCoder coder) : base(coder)
        {
        }
        
        public TemporaryAccessManagementViewController() : base("TemporaryAccessManagementViewController", NSBundle.MainBundle)
        {
        }
        #endregion

		List<AccessRequestEntity> accessRequests = new List<AccessRequestEntity>();

		[Outlet]
		private Client.Controls.ActionBar acBarReceived { get; set; }

		[Outlet]
		private Client.Controls.ActionBar acBarSent { get; set; }

		[Outlet]
		private AppKit.NSArrayController acReceivedRequest { get; set; }

		[Outlet]
		private AppKit.NSArrayController acSentRequest { get; set; }

		[Outlet]
		private Client.HeaderView hvHeader { get; set; }

		[Outlet]
		private AppKit.NSTabViewItem tabItemSent { get; set; }

		[Outlet]
		private AppKit.NSTabView tabVRequests { get; set; }

		[Outlet]
		private AppKit.NSTableView tvReceived { get; set; }

		[Outlet]
		private AppKit.NSTableView tvSent { get; set; }

		[Action("mnuApprove_Click:")]
		void mnuApprove_ClickMethod(Foundation.NSObject sender)
		{
			if (AccessRequestEntityForReceived == null)
			{
				return;
			}

			TemporaryAccessManager.ApproveRequest(AccessRequestEntityForReceived);

			DoRefresh(false);
		}

		[Action("mnuCancel_Click:")]
		void mnuCancel_ClickMethod(Foundation.NSObject sender)
		{
			if (AccessRequestEntityForSent == null)
			{
				return;
			}

			TemporaryAccessManager.CancelRequest(AccessRequestEntityForSent);

			DoRefresh(false);
		}

		[Action("mnuDeny_Click:")]
		void mnuDeny_ClickMethod(Foundation.NSObject sender)
		{
			if (AccessRequestEntityForReceived == null)
			{
				return;
			}

			TemporaryAccessManager.DenyRequest(AccessRequestEntityForReceived);

			DoRefresh(false);
		}

		[Action("mnuViewReceivedMessage_Click:")]
		void mnuViewReceivedMessage_ClickMethod(Foundation.NSObject sender)
		{
			if (AccessRequestEntityForReceived == null)
			{
				return;
			}

			ViewMessage(AccessRequestEntityForReceived);
		}

		[Action("mnuViewSentMessage_Click:")]
		void mnuViewSentMessage_ClickMethod(Foundation.NSObject sender)
		{
			if (AccessRequestEntityForSent == null)
			{
				return;
			}

			ViewMessage(AccessRequestEntityForSent);
		}

		private void ReleaseDesignerOutlets()
		{
			if (this.acBarReceived != null)
			{
				this.acBarReceived.Dispose ();
				this.acBarReceived = null;
			}

			if (this.tabItemSent != null)
			{
				this.tabItemSent.Dispose ();
				this.tabItemSent = null;
			}

			if (this.acBarSent != null)
			{
				this.acBarSent.Dispose ();
				this.acBarSent = null;
			}

			if (this.acReceivedRequest != null)
			{
				this.acReceivedRequest.Dispose ();
				this.acReceivedRequest = null;
			}

			if (this.acSentRequest != null)
			{
				this.acSentRequest.Dispose ();
				this.acSentRequest = null;
			}

			if (this.hvHeader != null)
			{
				this.hvHeader.Dispose ();
				this.hvHeader = null;
			}

			if (this.tabVRequests != null)
			{
				this.tabVRequests.Dispose ();
				this.tabVRequests = null;
			}

			if (this.tvReceived != null)
			{
				this.tvReceived.Dispose ();
				this.tvReceived = null;
			}

			if (this.tvSent != null)
			{
				this.tvSent.Dispose ();
				this.tvSent = null;
			}
		}
	}



    public partial class TemporaryAccessManagementViewController
    {
        #region Custom Properties

        public new TemporaryAccessManagementView View => (TemporaryAccessManagementView)base.View;

        private NSArray _accessRequestStatus;

        [Export("availableAccessRequestStatus")]
        private NSArray AvailableAccessRequestStatus
        {
            get { return _accessRequestStatus ?? (_accessRequestStatus = Client.UIHelper.GetEnumValues<AccessRequestStatus>()); }
        }

        private bool _canDoActionReceived;
        [Export("canDoActionReceived")]
        private bool CanDoActionReceived
        {
            get { return _canDoActionReceived; }

            set
            {
                WillChangeValue("canDoActionReceived");
                _canDoActionReceived = value;
                DidChangeValue("canDoActionReceived");
            }
        }

		private bool _canDoActionSent;
		[Export("canDoActionSent")]
		private bool CanDoActionSent
		{
			get { return _canDoActionSent; }

			set
			{
				WillChangeValue("canDoActionSent");
				_canDoActionSent = value;
				DidChangeValue("canDoActionSent");
			}
		}

		private bool _canViewMessagesReceived;
		[Export("canViewMessagesReceived")]
		private bool CanViewMessagesReceived
		{
			get { return _canViewMessagesReceived; }

			set
			{
				WillChangeValue("canViewMessagesReceived");
				_canViewMessagesReceived = value;
				DidChangeValue("canViewMessagesReceived");
			}
		}

		private bool _canViewMessagesSent;
		[Export("canViewMessagesSent")]
		private bool CanViewMessagesSent
		{
			get { return _canViewMessagesSent; }

			set
			{
				WillChangeValue("canViewMessagesSent");
				_canViewMessagesSent = value;
				DidChangeValue("canViewMessagesSent");
			}
		}

		private string _searchString;
        [Export("searchString")]
        private string SearchString
        {
            get { return _searchString; }
            set
            {
                WillChangeValue("searchString");
                _searchString = value;
                DidChangeValue("searchString");
                DoRefresh();
            }
        }

        private AccessRequestStatus _selectedAccessRequestStatus;

        [Export("selectedAccessRequestStatus")]
        private EnumValueModel SelectedAccessRequestStatus
        {
            get { return AvailableAccessRequestStatus.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)_selectedAccessRequestStatus); }
            set
            {
                WillChangeValue("selectedAccessRequestStatus");
                if (value == null || !Enum.IsDefined(typeof(AccessRequestStatus), value.Value))
                {
                    _selectedAccessRequestStatus = AccessRequestStatus.Pending;
                }
                else
                {
                    _selectedAccessRequestStatus = (AccessRequestStatus)value.Value;
                }
                DidChangeValue("selectedAccessRequestStatus");
                DoRefresh();
            }
        }

		private AccessRequestEntity AccessRequestEntityForReceived
		{
			get
			{
				if (acReceivedRequest.ArrangedObjects().Length == 0)
				{
					return null;
				}
				if (acReceivedRequest.SelectedObjects.Length == 0)
				{
					return null;
				}

				var accessRequestEntity = acReceivedRequest.SelectedObjects[0] as AccessRequestEntityModel;
				return accessRequests.FirstOrDefault(p => p.ID == accessRequestEntity.ID);
			}
		}

		private AccessRequestEntity AccessRequestEntityForSent
		{
			get
			{
				if (acSentRequest.ArrangedObjects().Length == 0)
				{
					return null;
				}

				if (acSentRequest.SelectedObjects.Length == 0)
				{
					return null;
				}

				var accessRequestEntity = acSentRequest.SelectedObjects[0] as AccessRequestEntityModel;
				return accessRequests.FirstOrDefault(p => p.ID == accessRequestEntity.ID);
			}
		}

		#endregion

		#region Override

		public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Title = Resources.TemporaryAccessManagementForm_gbPendingAccessRequest;
            acBarReceived.AddActionButton(this, new ObjCRuntime.Selector("mnuApprove_Click:"), Resources.ApprovedTemplate, Resources.butApprove).Bind("hidden", this, "canDoActionReceived", NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
            acBarReceived.AddActionButton(this, new ObjCRuntime.Selector("mnuDeny_Click:"), Resources.RefusedTemplate, Resources.butDeny).Bind("hidden", this, "canDoActionReceived", NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
            acBarReceived.AddActionButton(this, new ObjCRuntime.Selector("mnuViewReceivedMessage_Click:"), NSImage.ImageNamed(NSImageName.TouchBarTagIcon), Resources.butViewMessages).Bind("hidden", this, "canViewMessagesReceived", NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
            var receivedRefresh = acBarReceived.AddActionButton(OnToolbarButtonRefresh, NSImage.ImageNamed(NSImageName.StatusAvailable), Resources.butRefresh);

            acBarSent.AddActionButton(this, new ObjCRuntime.Selector("mnuViewSentMessage_Click:"), NSImage.ImageNamed(NSImageName.TouchBarTagIcon), Resources.butViewMessages).Bind("hidden", this, "canViewMessagesSent", NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
            acBarSent.AddActionButton(this, new ObjCRuntime.Selector("mnuCancel_Click:"), NSImage.ImageNamed(NSImageName.StopProgressFreestandingTemplate), Resources.butCancel).Bind("hidden", this, "canDoActionSent", NSDictionary.FromObjectAndKey(Client.AppkitConstants.NSNegateBooleanTransformerName, Client.AppkitConstants.NSValueTransformerNameBindingOption));
            var sentRefresh = acBarSent.AddActionButton(OnToolbarButtonRefresh, NSImage.ImageNamed(NSImageName.StatusAvailable), Resources.butRefresh);
						
            SelectedAccessRequestStatus = AvailableAccessRequestStatus.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == 1);

            ObservingHandler.StartObserving(acReceivedRequest, "selection", NSKeyValueObservingOptions.Initial, (() =>
            {
                if (acReceivedRequest.SelectedObjects.Length == 0)
                {
                    CanDoActionReceived = false;
                    CanViewMessagesReceived = false;
                    return;
                }

                var model = acReceivedRequest.SelectedObjects[0] as AccessRequestEntityModel;

                CanViewMessagesReceived = (model != null);
                CanDoActionReceived = ((model != null) && (model.AccessRequestEntity.Status == AccessRequestStatus.Pending));
            }));

            ObservingHandler.StartObserving(acSentRequest, "selection", NSKeyValueObservingOptions.Initial, (() =>
            {
                if (acSentRequest.SelectedObjects.Length == 0)
                {
                    CanDoActionSent = false;
                    CanViewMessagesSent = false;
                    return;
                }

                var model = acSentRequest.SelectedObjects[0] as AccessRequestEntityModel;
                CanViewMessagesSent = (model != null);
                CanDoActionSent = ((model != null) && (model.AccessRequestEntity.Status == AccessRequestStatus.Pending));
            }));

            DoRefresh();

			if (Managers.SecurityManager.IsAdministrator)
			{
                tabVRequests.Remove (tabItemSent);
			}
			
            DialogHost.CancelButton.Hidden = true;
        }

		[Export("menu:willHighlightItem:")]
		public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
		{
		}

		[Export("menuWillOpen:")]
		public void MenuWillOpen(NSMenu menu)
		{
			var receivedClickedRow = this.tvReceived.ClickedRow;
			var sentClickedRow = this.tvSent.ClickedRow;

			if (receivedClickedRow >= 0)
			{
				this.tvReceived.SelectRow(receivedClickedRow, false);
			}

			if (sentClickedRow >= 0)
			{
				this.tvSent.SelectRow(sentClickedRow, false);
			}
		}

		void OnToolbarButtonRefresh(object sender, EventArgs args)
		{
			DoRefresh(false);
		}

		void DoRefresh(bool reloadData = false)
		{
			if (!reloadData)
			{
				acReceivedRequest.Clear();
				acSentRequest.Clear();

				accessRequests = TemporaryAccessManager.GetAccessRequests(true).ToList();

				foreach (var entity in accessRequests)
				{
					if (_selectedAccessRequestStatus != AccessRequestStatus.All)
					{
						if (entity.Status != _selectedAccessRequestStatus)
						{
							continue;
						}
					}

					if (!string.IsNullOrEmpty(_searchString))
					{
						if (!entity.SearchPropertyValue(_searchString))
						{
							continue;
						}
					}

					if (entity.RequestedUserID == Managers.SecurityManager.UserInfoIDValue)
					{
						this.acSentRequest.AddObject(new AccessRequestEntityModel(entity));
					}
					else if (TemporaryAccessManager.CanApproveRequest(entity))
					{
						this.acReceivedRequest.AddObject(new AccessRequestEntityModel(entity));
					}
				}
			}
		}
		
		private void ViewMessage(AccessRequestEntity accessRequestEntity)
		{
			var controller = new TemporaryAccessRequestMessageViewController(accessRequestEntity);

			try
			{
				DialogResult result = DialogHelper.RunSheetForController(controller);
			}
			finally
			{
				controller.Release();
			}
		}

		#endregion
	}
}
