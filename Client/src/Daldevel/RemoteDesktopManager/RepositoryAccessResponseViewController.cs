/*
 * Shows one vault access request in a dialog and records the approver's answer on it. LoadView
 * builds a header and a grid whose fields are bound by key path to the exported properties. It
 * then sets the OK button title from Status and calls LoadRequestInfo, whose setters push the
 * request's values into the bound controls. When OK is pressed, OnBeforeOKClick copies the status,
 * the typed message, the approver identity, the UTC time and, on Hub, the chosen permission into
 * Request. Request and Status must be set through the engine constructor before LoadView runs,
 * because the layout and the title read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Server.Managers.Pam.Enums;

namespace Daldevel.RemoteDesktopManager
{
	public partial class RepositoryAccessResponseViewController : BaseViewController
	{
		/// <summary>
		/// Filled on the first read of AvailablePamRoles and reused after that, so the popup and
		/// SelectedPamRole work on the same model objects.
		/// </summary>
		private NSArray availablePamRoles;

		private HubVaultRole selectedHubVaultRole;

		private NSArray availableHubRoles = null;

		private string authorizationMessage;
		/// <summary>
		/// Each exported setter wraps the assignment in WillChangeValue/DidChangeValue with the
		/// same key as its Export name, so any control bound to that key refreshes; a mismatched
		/// key would leave the control stale.
		/// </summary>
		[Export("authorizationMessage")]
		private string AuthorizationMessage
		{
			get => this.authorizationMessage;
			set
			{
				this.WillChangeValue("authorizationMessage");
				this.authorizationMessage = value;
				this.DidChangeValue("authorizationMessage");
			}
		}

		private string date;
		[Export("date")]
		private string Date
		{
			get => this.date;
			set
			{
				this.WillChangeValue("date");
				this.date = value;
				this.DidChangeValue("date");
			}
		}

		/// <summary>
		/// Bound to the editable state of the request message view, so the requester's text is
		/// shown read-only.
		/// </summary>
		[Export("editableMessage")]
		private bool EditableMessage
		{
			get { return false; }
		}

		private string requestedUserName;
		[Export("requestedUserName")]
		private string RequestedUserName
		{
			get => this.requestedUserName;
			set
			{
				this.WillChangeValue("requestedUserName");
				this.requestedUserName = value;
				this.DidChangeValue("requestedUserName");
			}
		}

		private string requestMessage;
		[Export("requestMessage")]
		private string RequestMessage
		{
			get => this.requestMessage;
			set
			{
				this.WillChangeValue("requestMessage");
				this.requestMessage = value;
				this.DidChangeValue("requestMessage");
			}
		}

		[Export("showPAM")]
		private bool ShowPAM
		{
			get
			{
				// Read once while the grid is built and raises no change notice, so the PAM role
				// row exists only for an approved response to a PAM vault request.
				return this.Request.AccessRequestVaultType == RepositoryAccessRequestVaultType.Pam && this.Status == AccessRequestStatus.Approved;
			}
		}

		private string type;
		[Export("type")]
		private string Type
		{
			get => this.type;
			set
			{
				this.WillChangeValue("type");
				this.type = value;
				this.DidChangeValue("type");
			}
		}

		/// <summary>
		/// Set only by the engine constructor; it picks the OK title, gates ShowPAM and is copied
		/// into Request on save.
		/// </summary>
		private AccessRequestStatus Status { get; set; }

		public PamRoleType PamRoleToGrant { get; set; }

		public RepositoryAccessRequestEntity Request { get; set; }

		[Export("availablePamRoles")]
		public NSArray AvailablePamRoles
		{
			get
			{
				if (availablePamRoles == null)
				{
					// Built once per controller; later reads return this same array.
					availablePamRoles = UIHelper.GetEnumValues<PamRoleType>(new PamRoleType[] { PamRoleType.sys_engine });
				}

				return availablePamRoles;
			}
		}

		/// <summary>
		/// The getter returns the model whose Value equals PamRoleToGrant, or null if none does.
		/// The setter goes through SetSelectedPamRole so the popup's choice gets the same fallback
		/// and change notice as code-driven changes.
		/// </summary>
		[Export("selectedPamRole")]
		public EnumValueModel SelectedPamRole { get => NSArray.FromArray<EnumValueModel>(this.AvailablePamRoles).FirstOrDefault(m => (PamRoleType)m.Value == this.PamRoleToGrant); set => SetSelectedPamRole((PamRoleType)value.Value); }

		/// <summary>
		/// The Hub vault role picked in the roles popup (bound to selectedObject).
		/// </summary>
		[Export("selectedHubEntryRole")]
		private HubRoleModel SelectedHubEntryRole { get; set; }

		public RepositoryAccessResponseViewController(NativeHandle handle) : base(handle) { }

		[Export("initWithCoder:")]
		public RepositoryAccessResponseViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Used to show a response dialog; status is the outcome being recorded, such as Approved
		/// or the denial.
		/// </summary>
		public RepositoryAccessResponseViewController(ConnectionEngine engine, RepositoryAccessRequestEntity request, AccessRequestStatus status) : base(engine)
		{
			this.Request = request;
			this.Status = status;
		}

		public override void LoadView()
		{
			base.LoadView();
			
			var headerView = new HeaderView() { Title = UIResources.gbVaultAccessRequestResponse, Image = ImageResources.ApplicationRDMLarge, TranslatesAutoresizingMaskIntoConstraints = false };
			headerView.EmbedUnder(this.View);
			var gridView = this.BuildUIGrid();
			gridView.EmbedUnder(this.View, headerView);
			
			var minimumAutoLayoutSize = gridView.GetMinimumSize();
			// Width is the grid's minimum width; height is the grid's minimum height plus 75.
			this.View.PreferredSize = new CGSize(minimumAutoLayoutSize.Width, minimumAutoLayoutSize.Height + 75);

			//Set Title Button
			DialogHost.OKButton.Title = this.Status == AccessRequestStatus.Approved ? UIResources.lblApprove : UIResources.lblDeny;

			// Runs after the bindings exist, so the change notices from these setters reach the
			// already bound fields.
			this.LoadRequestInfo();
		}

		public override bool OnBeforeOKClick()
		{
			// If the base check refuses, Request is left untouched and the dialog stays open.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			this.SaveRequestParameters();

			return true;
		}

		private UIGrid.UIGrid BuildUIGrid()
		{
			var gridView = new UIGrid.UIGrid($"{this.Class.Name}");
			var topBox = gridView.CreateBox(false);
			var bottomBox = gridView.CreateBox(false);
			
			var textfieldRequestedBy = new UITextFieldCell(200);
			// The key path must match the exported name; the field is disabled below, so it only
			// displays the value.
			textfieldRequestedBy.NativeTextField.Bind("value", this, "self.requestedUserName");
			textfieldRequestedBy.Enabled = false;
			var requestedBy = new UILabelCell($"{UIResources.lblRequestedBy}", 150, true);
			topBox.CreateStandardRow(requestedBy, textfieldRequestedBy);

			var textfieldRequestedOn = new UITextFieldCell(200);
			textfieldRequestedOn.NativeTextField.Bind("value", this, "self.date");
			textfieldRequestedOn.Enabled = false;
			var requestedOn = new UILabelCell($"{UIResources.lblRequestedOn}", 150, true);
			topBox.CreateStandardRow(requestedOn, textfieldRequestedOn);

			var textfieldType = new UITextFieldCell(200);
			textfieldType.NativeTextField.Bind("value", this, "self.type");
			textfieldType.Enabled = false;
			var type = new UILabelCell($"{UIResources.lblType}", 150, true);
			topBox.CreateStandardRow(type, textfieldType);

			var requestMessage = new UITextViewCell(150, 300, true);
			requestMessage.NativeTextView.Bind("value", this, "self.requestMessage");
			requestMessage.NativeTextView.Bind("editable", this, "self.editableMessage");
			var requestMessageLabel = new UILabelCell($"{UIResources.lblMessage}", 150, true);
			topBox.CreateRow(requestMessage.GetMinimumRowHeight(), requestMessageLabel, requestMessage);

			// On Hub, the popup lists HubRoleModel objects, shows each one's exported name and
			// writes the picked model into SelectedHubEntryRole.
			if (DataSourceManager.IsHub)
			{
				var hubRolesButton = new UIPopUpButtonCell(200);
				hubRolesButton.NativeButton.Bind("content", this, "self.availableHubRoles");
				hubRolesButton.NativeButton.Bind("contentValues", this, "self.availableHubRoles.name");
				hubRolesButton.NativeButton.Bind("selectedObject", this, "self.selectedHubEntryRole");

				var permissionsLabel = new UILabelCell($"{UIResources.lblPermissions}", 150, true);
				bottomBox.CreateStandardRow(permissionsLabel, hubRolesButton);
			}

			if (this.ShowPAM)
			{
				var pamRolesButton = new UIPopUpButtonCell(200);
				pamRolesButton.NativeButton.Bind("content", this, "self.availablePamRoles");
				pamRolesButton.NativeButton.Bind("contentValues", this, "self.availablePamRoles.text");
				pamRolesButton.NativeButton.Bind("selectedObject", this, "self.selectedPamRole");

				var rolesLabel = new UILabelCell($"{UIResources.lblRole}", 150, true);
				bottomBox.CreateStandardRow(rolesLabel, pamRolesButton);
			}

			var authorization = new UITextViewCell(150, 300, true);
			// Continuous updates copy each keystroke into AuthorizationMessage, so the typed text
			// is already in the property when OK is pressed, even if the view never ended editing.
			authorization.NativeTextView.Bind("value", this, "self.authorizationMessage", new BindingOptions { ContinuouslyUpdatesValue = true });
			var authorizationMessageLabel = new UILabelCell($"{UIResources.lblMessage}", 150, true);
			bottomBox.CreateRow(authorization.GetMinimumRowHeight(), authorizationMessageLabel, authorization);

			return gridView;
		}

		private NSArray GetHubRoles()
		{
			// Outside Hub an empty array is returned and no data source call is made.
			if (!DataSourceManager.IsHub)
			{
				return new NSArray();
			}

			var hubRoles = EngineCurrencyManager.CurrentUIEngine.DataSource.Security.GetHubVaultRoles();
			var roleModels = new List<HubRoleModel>();
			foreach(var role in hubRoles)
			{
				roleModels.Add(new HubRoleModel(role));
			}
			//insert empty element because it is not added by the binding
			if(roleModels.Count < 1)
				roleModels.Add(new HubRoleModel());
			return NSArray.FromNSObjects(roleModels.ToArray());
		}

		/// <summary>
		/// Loads the request information.
		/// </summary>
		private void LoadRequestInfo()
		{
			this.Type = LocalizationManager.GetEnumText(this.Request.AccessRequestType);
			this.RequestMessage = this.Request.RequestMessage;
			this.RequestedUserName = this.Request.RequestedLoggedUserName;
			// LocalCreationDate is formatted for display; the raw value is not kept on the
			// controller.
			this.Date = FormatManager.FormatDateTime(this.Request.LocalCreationDate);
			
			// Every load starts from the web_all role, whatever value PamRoleToGrant held before.
			SetSelectedPamRole(PamRoleType.web_all);
		}

		/// <summary>
		/// Save the request parameters
		/// </summary>
		private void SaveRequestParameters()
		{
			this.Request.Status = this.Status;
			this.Request.AuthorizationMessage = this.AuthorizationMessage;
			// When Context.User is null, both the ID and the logged user name are stored as null.
			this.Request.AuthorizedUserID = this.Engine.DataSource.Context.User?.UserID.ToString();
			this.Request.AuthorizedUserName = SecurityManager.CurrentWindowsUserName;
			this.Request.AuthorizedLoggedUserName = this.Engine.DataSource.Context.User?.CurrentLoggedUserName;
			// The authorization time is stored in UTC.
			this.Request.AuthorizationDate = DateTime.UtcNow;
			if (DataSourceManager.IsHub)
			{
				// Converts the role held by the model picked in the Hub popup into the permission
				// stored on the request.
				Request.HubVaultPermission = DaldevelHubDataSourceManager.ConvertHubVaultRoleToHubEntryPermission(SelectedHubEntryRole.Role);
			}
		}

		/// <summary>
		/// Sets the selected PAM role.
		/// </summary>
		/// <param name="value">Value.</param>
		private void SetSelectedPamRole(PamRoleType value)
		{
			// The notices around the assignment make the popup bound to selectedPamRole read the
			// new value back.
			this.WillChangeValue("selectedPamRole");

			// A value outside the declared members, such as a cast from an unknown number, falls
			// back to web_all.
			if (!Enum.IsDefined(typeof(PamRoleType), value))
			{
				this.PamRoleToGrant = PamRoleType.web_all;
			}
			else
			{
				this.PamRoleToGrant = value;
			}

			this.DidChangeValue("selectedPamRole");
		}

		/// <summary>
		/// Wraps a Hub role in an NSObject so it can sit in an NSArray and be read through
		/// key-value coding. The parameterless form is the empty entry.
		/// </summary>
		private class HubRoleModel : NSObject
		{
			public HubRoleModel()
			{
				Role = null;
			}

			public HubRoleModel(HubVaultRole role)
			{
				Role = role;
			}

			public HubVaultRole Role { get; }

			/// <summary>
			/// Returns "" when Role is null, so the empty entry shows a blank item.
			/// </summary>
			[Export("name")]
			private string Name => Role?.Name ?? "";
		}
	}
}
