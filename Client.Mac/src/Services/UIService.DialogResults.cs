/*
 * Defines the private result objects that UIService prompts hand back to callers, with one class
 * per result interface. Each class is a plain mutable holder. Every property reads and writes one
 * field with no check, conversion or event, so a result holds exactly what was last assigned.
 * Fields left unset keep their defaults: false, null or an enum's zero value. Because the classes
 * are nested and private, only UIService code can create them, and everything else sees them
 * through the interfaces they implement. None of them refers to another or depends on call order
 * beyond setting values before the result is read.
 */
using System;
using CoreImage;
using Foundation;
using AppKit;
using WebKit;

using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;






using Security;

using SecureString = System.Security.SecureString;


using Core;

using System.Security;

namespace Daldevel.RemoteDesktopManager.Services
{
	public partial class UIService
	{
		#region IMySQLLoginResult

		/// <summary>
		/// Holds a MySQL login answer. Unlike most results here, its flag is named Cancel rather
		/// than Canceled, so code handling several results must use each interface's own name.
		/// </summary>
		private class MySQLLoginResult : IMySQLLoginResult
		{
			private bool _cancel;
			public bool Cancel
			{
				get => this._cancel;
				set => this._cancel = value;
			}

			/// <summary>
			/// Stores the SecureString reference as given, not a copy. If the prompt or a caller
			/// disposes it, later reads of Password return an object that throws
			/// ObjectDisposedException on use.
			/// </summary>
			private SecureString _password;
			public SecureString Password
			{
				get => this._password;
				set => this._password = value;
			}

			private string _userName;
			public string UserName
			{
				get => this._userName;
				set => this._userName = value;
			}
		}

		#endregion

		#region IRebexTargetTypeResult

		/// <summary>
		/// TargetType reads as the enum's zero value until assigned, so a caller should check
		/// Canceled before relying on it.
		/// </summary>
		private class RebexTargetTypeResult : IRebexTargetTypeResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			private Daldevel.RemoteDesktopManager.BatchActionPuttyRebexConnectionType _targetType;
			public Daldevel.RemoteDesktopManager.BatchActionPuttyRebexConnectionType TargetType
			{
				get => this._targetType;
				set => this._targetType = value;
			}
		}

		#endregion

		#region IRefactoringConvertToResult

		private class RefactoringConvertToResult : IRefactoringConvertToResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			/// <summary>
			/// EntryName stays null if never set, and no trimming or empty check is done here.
			/// </summary>
			private string _entryName;
			public string EntryName
			{
				get => this._entryName;
				set => this._entryName = value;
			}

			private bool _keepInTheSameGroup;
			public bool KeepInTheSameGroup
			{
				get => this._keepInTheSameGroup;
				set => this._keepInTheSameGroup = value;
			}
		}

		#endregion

		#region IRefactoringSelectParentResult

		private class RefactoringSelectParentResult : IRefactoringSelectParentResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			/// <summary>
			/// NewParent is null until assigned, and the two flags beside it default to false.
			/// </summary>
			private Daldevel.RemoteDesktopManager.Business.Connection _newParent;
			public Daldevel.RemoteDesktopManager.Business.Connection NewParent
			{
				get => this._newParent;
				set => this._newParent = value;
			}

			private bool _useInheritedVPN;
			public bool UseInheritedVPN
			{
				get => this._useInheritedVPN;
				set => this._useInheritedVPN = value;
			}

			private bool _useParentCredentials;
			public bool UseParentCredentials
			{
				get => this._useParentCredentials;
				set => this._useParentCredentials = value;
			}
		}

		#endregion

		#region IOfflinePasswordResult

		/// <summary>
		/// Canceled and Cleared are separate flags, so both can be true at once; nothing here keeps
		/// them exclusive.
		/// </summary>
		private class OfflinePasswordResult : IOfflinePasswordResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			private bool _cleared;
			public bool Cleared
			{
				get => this._cleared;
				set => this._cleared = value;
			}

			private string _password;
			public string Password
			{
				get => this._password;
				set => this._password = value;
			}
		}
		#endregion

		#region IOneDriveAuthenticationResult

		private class OneDriveAuthenticationResult : Core.IOneDriveAuthenticationResult
		{
			/// <summary>
			/// Keeps the reference it is given, so every reader shares that same OneDriveApi
			/// object.
			/// </summary>
			private KoenZomers.OneDrive.Api.OneDriveApi _oneDriveApi;
			public KoenZomers.OneDrive.Api.OneDriveApi OneDriveApi
			{
				get => this._oneDriveApi;
				set => this._oneDriveApi = value;
			}

			private bool _success;
			public bool Success
			{
				get => this._success;
				set => this._success = value;
			}

			/// <summary>
			/// Defaults to DialogResult.None, which is zero, until set. Success is a separate flag
			/// and is not derived from this value, so the two can disagree.
			/// </summary>
			private System.Windows.Forms.DialogResult _dialogResult;
			public System.Windows.Forms.DialogResult DialogResult
			{
				get => this._dialogResult;
				set => this._dialogResult = value;
			}
		}

		#endregion

		#region IOpenTrueKeyResult

		/// <summary>
		/// The class carries the interface's own name, so inside UIService the unqualified name
		/// IOpenTrueKeyResult means this class. The base list writes Core.IOpenTrueKeyResult to
		/// reach the interface instead of naming the class itself.
		/// </summary>
		private class IOpenTrueKeyResult : Core.IOpenTrueKeyResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			/// <summary>
			/// Vault is null until assigned.
			/// </summary>
			private PasswordManagerAccess.TrueKey.Vault _vault;
			public PasswordManagerAccess.TrueKey.Vault Vault
			{
				get => this._vault;
				set => this._vault = value;
			}
		}

		#endregion

		#region IPamCheckOutApprovalResult

		/// <summary>
		/// Duration and ApproverMessage are copied as the user entered them, with no range or null
		/// check, so the reader must check them against Result first.
		/// </summary>
		private class PamCheckOutApprovalResult : Core.IPamCheckOutApprovalResult
		{
			private int _duration;
			public int Duration
			{
				get => this._duration;
				set => this._duration = value;
			}

			private string _approverMessage;
			public string ApproverMessage
			{
				get => this._approverMessage;
				set => this._approverMessage = value;
			}

			private System.Windows.Forms.DialogResult _result;
			public System.Windows.Forms.DialogResult Result
			{
				get => this._result;
				set => this._result = value;
			}

			/// <summary>
			/// DurationMode defaults to the enum's zero value. The two nullable times stay null
			/// unless set, which lets a reader tell a missing start or end apart from
			/// DateTime.MinValue.
			/// </summary>
			public PamCheckoutDurationMode DurationMode { get; set; }

			public DateTime? StartTimeDuration { get; set; }

			public DateTime? EndTimeDuration { get; set; }

			/// <summary>
			/// JitSettings holds whatever settings object is assigned, by reference, and is null by
			/// default.
			/// </summary>
			public PamCredentialSettingsDto JitSettings { get; set; }
		}

		#endregion

		#region IPasscodeResult

		/// <summary>
		/// Result holds the code as typed and is null until the prompt sets it.
		/// </summary>
		private class PasscodeResult : Core.IPasscodeResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			private string _result;
			public string Result
			{
				get => this._result;
				set => this._result = value;
			}

			/// <summary>
			/// Remember is independent of Canceled; nothing here clears it when Canceled is set.
			/// </summary>
			private bool _remember;
			public bool Remember
			{
				get => this._remember;
				set => this._remember = value;
			}
		}

		#endregion

		#region ILogOpenConnectionComment

		/// <summary>
		/// TicketNumber and Message stay null when the prompt is canceled.
		/// </summary>
		private class LogOpenConnectionComment : Core.ILogOpenConnectionComment
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			private string _ticketNumber;
			public string TicketNumber
			{
				get => this._ticketNumber;
				set => this._ticketNumber = value;
			}

			private string _message;
			public string Message
			{
				get => this._message;
				set => this._message = value;
			}
		}

		#endregion

		#region IHubOfflinePasswordResult

		/// <summary>
		/// PrivateKeyBytes keeps the array the prompt assigns, and any later change to that array
		/// shows through this property.
		/// </summary>
		private class HubOfflinePasswordResult : Core.IHubOfflinePasswordResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			private byte[] _privateKeyBytes;
			public byte[] PrivateKeyBytes
			{
				get => this._privateKeyBytes;
				set => this._privateKeyBytes = value;
			}
		}

		#endregion

		#region IPromptCyberArkAIMResult

		private class PromptCyberArkAIMResult : IPromptCyberArkAIMResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			/// <summary>
			/// Result is a plain string that defaults to null, and an empty string stays distinct
			/// from null.
			/// </summary>
			private string _result;
			public string Result
			{
				get => this._result;
				set => this._result = value;
			}
		}

		#endregion

		#region IPromptAuthenticationRequestResult

		/// <summary>
		/// Like MySQLLoginResult, this class uses Cancel rather than Canceled.
		/// </summary>
		private class PromptAuthenticationRequestResult : IPromptAuthenticationRequestResult
		{
			private bool _cancel;
			public bool Cancel
			{
				get => this._cancel;
				set => this._cancel = value;
			}

			/// <summary>
			/// Items keeps the Rebex collection reference it is given, so changes made to that
			/// collection after assignment show here too.
			/// </summary>
			private Rebex.Net.SshAuthenticationRequestItemCollection _items;
			public Rebex.Net.SshAuthenticationRequestItemCollection Items
			{
				get => this._items;
				set => this._items = value;
			}
		}

		#endregion

		#region IRDMOLoginResult

		/// <summary>
		/// AutomaticSignIn, Email and Password are stored as set, with nothing tying them to
		/// Canceled.
		/// </summary>
		private class RDMOLoginResult : IRDMOLoginResult
		{
			private bool _automaticSignIn;
			public bool AutomaticSignIn
			{
				get => this._automaticSignIn;
				set => this._automaticSignIn = value;
			}

			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			private string _email;
			public string Email
			{
				get => this._email;
				set => this._email = value;
			}

			private string _password;
			public string Password
			{
				get => this._password;
				set => this._password = value;
			}
		}

		#endregion

		#region IRDMS2FLoginResult

		/// <summary>
		/// IsTwoFactor, GoOffline and Canceled are independent booleans. Nothing here stops more
		/// than one being true, so readers decide which one wins.
		/// </summary>
		private class RDMS2FLoginResult : IRDMS2FLoginResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			private bool _goOffline;
			public bool GoOffline
			{
				get => this._goOffline;
				set => this._goOffline = value;
			}

			private bool _isTwoFactor;
			public bool IsTwoFactor
			{
				get => this._isTwoFactor;
				set => this._isTwoFactor = value;
			}

			private string _validationCode;
			public string ValidationCode
			{
				get => this._validationCode;
				set => this._validationCode = value;
			}
		}

		#endregion

		#region IRDMSLoginResult

		/// <summary>
		/// Shares the Canceled and GoOffline flags with the two-factor result and adds credentials.
		/// UserName and Password default to null, and RememberPassword defaults to false.
		/// </summary>
		private class RDMSLoginResult : IRDMSLoginResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			private bool _goOffline;
			public bool GoOffline
			{
				get => this._goOffline;
				set => this._goOffline = value;
			}

			private string _password;
			public string Password
			{
				get => this._password;
				set => this._password = value;
			}

			private bool _rememberPassword;
			public bool RememberPassword
			{
				get => this._rememberPassword;
				set => this._rememberPassword = value;
			}

			private string _userName;
			public string UserName
			{
				get => this._userName;
				set => this._userName = value;
			}
		}

		#endregion

		#region IResetPasswordResult

		/// <summary>
		/// Password is a plain string, unlike the SecureString in MySQLLoginResult, and defaults to
		/// null.
		/// </summary>
		private class ResetPasswordResult : IResetPasswordResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			private string _password;
			public string Password
			{
				get => this._password;
				set => this._password = value;
			}
		}

		#endregion

		#region IGoogleDriveAuthenticationResult

		private partial class GoogleDriveAuthenticationResult : IGoogleDriveAuthenticationResult
		{
			/// <summary>
			/// RefreshToken and Success pass straight through to their backing fields with no
			/// check, like the other results.
			/// </summary>
			public string RefreshToken
			{
				get => this.c43e01851cfae59afe6c0bb709b93914d;
				set => this.c43e01851cfae59afe6c0bb709b93914d = value;
			}

			public bool Success
			{
				get => this.cd3d74d648e3480075ef115ff1a7e44ad;
				set => this.cd3d74d648e3480075ef115ff1a7e44ad = value;
			}
		}

		#endregion

		#region IRSASecurIDOTPResult

		private class RSASecurIDOTPResult : IRSASecurIDOTPResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			/// <summary>
			/// OTP is kept as the string it is given, and no format or length check is made here.
			/// </summary>
			private string _oTP;
			public string OTP
			{
				get => this._oTP;
				set => this._oTP = value;
			}
		}

		#endregion

		#region IS3LoginResult

		/// <summary>
		/// Email and Password default to null and are not checked against Canceled.
		/// </summary>
		private class S3LoginResult : IS3LoginResult
		{
			private bool _canceled;
			public bool Canceled
			{
				get => this._canceled;
				set => this._canceled = value;
			}

			private string _email;
			public string Email
			{
				get => this._email;
				set => this._email = value;
			}

			private string _password;
			public string Password
			{
				get => this._password;
				set => this._password = value;
			}
		}

		#endregion
	}
}
