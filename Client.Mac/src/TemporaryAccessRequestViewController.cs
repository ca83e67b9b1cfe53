/*
 * Builds and fills a temporary access request for one connection. Only the Guid constructor sets
 * Request and connection, and AwakeFromNib and the bindings both read them. AwakeFromNib wraps the
 * request in a form model, relabels OK, and enables authorizer choice unless the connection's
 * authorizer setting is All. The authorizer list is built from that setting on first read and then
 * cached. OK runs ValidateState and then DoPreRequest, which stamps the request and expiry times
 * and chooses the recipient ID.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Data;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Data;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Linq;


namespace Daldevel.RemoteDesktopManager
{
    [Register("TemporaryAccessRequestViewController")]
    public partial class TemporaryAccessRequestViewController : Client.BaseViewController
    {
		Client.Scaffolds.AccessRequestEntityModel accessRequestEntityModel;

		readonly Connection connection;

		bool authorizersSelectionEnabled;
		NSArray availableTemporaryAccessAuthorizers;
		/// <summary>
		/// Holds the chosen wrapper; the getter fills it with the first list item on first read.
		/// </summary>
		TemporaryAccessAuthorizerBind selectedTemporaryAccessAuthorizer;
		bool sendToAllUserRoles;
		public AccessRequestEntity Request { get; set; }

		public TemporaryAccessRequestViewController (nint handle) : base (handle)
		{
		}
		[Export ("initWithCoder:")]
		public TemporaryAccessRequestViewController(NSCoder coder) : base(coder)
		{
		}


		public TemporaryAccessRequestViewController(Guid connectionID, AccessRequestAction action) : base ("TemporaryAccessRequestViewController", NSBundle.MainBundle)
		{
			CreateRequest (connectionID, action);
			connection = EngineCurrencyManager.DataSourceEngine.FindConnection (connectionID);
		}

        public new TemporaryAccessRequestView View
        {
            get
            {
                return (TemporaryAccessRequestView)base.View;
            }
        }

		#region Bindings

			[Export("authorizersSelectionEnabled")]
			private bool AuthorizersSelectionEnabled
			{
				get
				{
					return authorizersSelectionEnabled;
				}
				set
				{
					this.WillChangeValue ("authorizersSelectionEnabled");
					this.authorizersSelectionEnabled = value;
					this.DidChangeValue ("authorizersSelectionEnabled");
				}
			}

			[Export("availableTemporaryAccessAuthorizers")]
			private NSArray AvailableTemporaryAccessAuthorizers
			{
				get
				{
					// Built once and cached in the field, so later changes to roles or users do
					// not show while this dialog is open.
					if (this.availableTemporaryAccessAuthorizers == null)
					{
						var authorizers = new List<NSObject> ();
					
						var tempAccessAuthorizerType = TemporaryAccessManager.GetTemporaryAccessAuthorizer (connection);

						// Any authorizer setting other than these two leaves the list empty.
						switch (tempAccessAuthorizerType)
						{
							case TemporaryAccessAuthorizer.All:
								// A wrapper without a user entity stands for the
								// administrator-only choice and is the single entry for All.
								authorizers.Add (new TemporaryAccessAuthorizerBind ());
								break;
							case TemporaryAccessAuthorizer.CustomRoles:
								string[] tempAccessAuthorizerIDs = TemporaryAccessManager.GetTemporaryAccessCustomAuthorizers (connection);

								for (int i = 0; i < tempAccessAuthorizerIDs.Length; i++)
								{
									var authorizerID = tempAccessAuthorizerIDs [i];
									// Each ID is tried as a role first, then as a user whose ID
									// string matches. IDs matching neither are dropped, so three
									// configured IDs with one unknown give two entries.
									var authorizerEntity = RoleManager.GetRole (authorizerID) ?? UserManager.GetAllUsers ().SingleOrDefault (u => string.Equals (u.ID.ToString (), authorizerID));

									if (authorizerEntity != null)
									{
										var bind = new TemporaryAccessAuthorizerBind (authorizerEntity);
										authorizers.Add (bind);
									}
								}
								break;
						}

						this.availableTemporaryAccessAuthorizers = NSArray.FromNSObjects (authorizers.ToArray ());
					}

					return this.availableTemporaryAccessAuthorizers;
				}
			}


			[Export("selectedTemporaryAccessAuthorizer")]
			private TemporaryAccessAuthorizerBind SelectedTemporaryAccessAuthorizer
			{
				get
				{
					if (this.selectedTemporaryAccessAuthorizer == null)
					{
						this.selectedTemporaryAccessAuthorizer = this.AvailableTemporaryAccessAuthorizers.GetItem<TemporaryAccessAuthorizerBind> (0);
					}

					// Returns the list item whose ID matches the stored selection rather than the
					// stored object itself, so the bound control sees an instance from its own
					// content array. The administrator-only wrapper matches through its "_" ID.
					return this.AvailableTemporaryAccessAuthorizers
						.ToManagedArray<TemporaryAccessAuthorizerBind> ()
						.FirstOrDefault (a => a.AccessAuthorizerUserId == this.selectedTemporaryAccessAuthorizer.AccessAuthorizerUserId);
				}
				set
				{
					this.WillChangeValue ("selectedTemporaryAccessAuthorizer");

          // A null selection is replaced by the first list item instead of being stored.
          if (value == null || value == null)
					{
						this.selectedTemporaryAccessAuthorizer = this.AvailableTemporaryAccessAuthorizers.GetItem<TemporaryAccessAuthorizerBind>(0);
          }
          else
					{
						this.selectedTemporaryAccessAuthorizer = value;
          }

					this.DidChangeValue ("selectedTemporaryAccessAuthorizer");
				}
			}

			[Export("accessRequestEntityModel")]
			private Client.Scaffolds.AccessRequestEntityModel AccessRequestEntityModel
			{
				get
				{
					return this.accessRequestEntityModel;
				}
				set
				{
					this.WillChangeValue  ("accessRequestEntityModel");
					this.accessRequestEntityModel = value;
					this.DidChangeValue ("accessRequestEntityModel");
				}
			}

			[Export("sendToAllUserRoles")]
			private bool SendToAllUserRoles
			{
				get
				{
					return this.sendToAllUserRoles;
				}
				set
				{
					this.WillChangeValue ("sendToAllUserRoles");
					this.sendToAllUserRoles = value;
					this.DidChangeValue ("sendToAllUserRoles");
				}
			}
		#endregion


		#region UIViewController

			public override void AwakeFromNib()
			{
				base.AwakeFromNib ();
				hvHeader.Title = UIResources.FrmTemporaryAccessRequest_WizardTitle;
				this.AccessRequestEntityModel = new Client.Scaffolds.AccessRequestEntityModel(this.Request);
				this.DialogHost.OKButton.Title = UIResources.butSendRequest;
				// With All, the list holds only the administrator entry, so choosing is switched
				// off.
				this.AuthorizersSelectionEnabled = TemporaryAccessManager.GetTemporaryAccessAuthorizer (connection) != TemporaryAccessAuthorizer.All;
				this.SendToAllUserRoles = false;
			}

			public override bool OnBeforeOKClick()
			{
				if (!base.OnBeforeOKClick ())
					return false;

				// Returns false before DoPreRequest, so a rejected request is not stamped.
				if (!this.ValidateState()) return false;

				this.DoPreRequest ();

				return true;
			}

			private void DoPreRequest ()
			{
				var currentDateUTC = DateTime.UtcNow;
				this.Request.RequestedDate = currentDateUTC;
				// The model's selected duration is cast to the enum, and expiry is the request
				// time plus the matching span, both in UTC. For example, a two-hour span on a
				// 10:00 request gives 12:00.
				var temporaryAccessDurationLength = (TemporaryAccessDurationLength)this.AccessRequestEntityModel.SelectedAccessDuration.Value;
				this.Request.RequestedExpirationDate = currentDateUTC + TemporaryAccessManager.GetTimeSpanFromEnumValue (temporaryAccessDurationLength);

				// RequestedToID holds either a keyword ("administrator" or "allauthorizers") or a
				// user ID; any other setting leaves it as it was.
				switch (TemporaryAccessManager.GetTemporaryAccessAuthorizer(connection))
				{
					case TemporaryAccessAuthorizer.All:
						this.Request.RequestedToID = "administrator";
						break;
					case TemporaryAccessAuthorizer.CustomRoles:
						if (SendToAllUserRoles)
						{
							this.Request.RequestedToID = "allauthorizers";
						}
						else
						{
							var authorizer =  this.SelectedTemporaryAccessAuthorizer.UserEntity;
							// A wrapper without a user entity yields an empty recipient ID.
							this.Request.RequestedToID = authorizer != null ? authorizer.ID.ToString () : string.Empty;
						}
						break;
				}
			}
		#endregion

		private bool ValidateState ()
		{
			// A specific authorizer is required only when the request is not sent to all roles and
			// the setting is not All.
			if (!SendToAllUserRoles && TemporaryAccessManager.GetTemporaryAccessAuthorizer (this.connection) != TemporaryAccessAuthorizer.All)
			{
				if (this.selectedTemporaryAccessAuthorizer.UserEntity == null)
				{
					UIManager.ShowWarningMessage (MsgResources.YouMustChooseAnAuthorizer);
					return false;
				}
			}

			return true;
		}

	private void CreateRequest (Guid connectionID, AccessRequestAction action)
	{
		// The request starts Pending for the current user; dates and recipient are filled in later
		// by DoPreRequest.
		this.Request = new AccessRequestEntity
		{
			ConnectionID = connectionID.ToString (),
			RequestedAction = action,
			RequestedUserID = SecurityManager.UserInfoIDValue,
			RequestedUserName = SecurityManager.CurrentWindowsUserName,
			RequestedLoggedUserName = SecurityManager.CurrentLoggedUserName,
			Status = AccessRequestStatus.Pending
		};
	}

		/// <summary>
		/// Wraps an optional user entity as an NSObject so the list can be bound; "text" supplies
		/// the label the control displays.
		/// </summary>
		private class TemporaryAccessAuthorizerBind : NSObject
		{
			public TemporaryAccessAuthorizerBind()
			{
				this.UserEntity = null;
			}

			public TemporaryAccessAuthorizerBind(UserEntity userEntity)
			{
				this.UserEntity = userEntity;
			}

			[Export("text")]
			private string Text
			{
				get
				{
					return this.UserEntity == null ?
						UIResources.lblAdministratorOnly :
						this.UserEntity.Display;
				}
			}

			public string AccessAuthorizerUserId
			{
				get
				{
					// "_" gives the wrapper without a user entity a fixed ID, so the selection
					// getter can match it.
					return UserEntity == null ? "_" : UserEntity.ID.ToString ();
				}
			}
			public UserEntity UserEntity
			{
				get;
				private set;
			}
		}
    }
}
