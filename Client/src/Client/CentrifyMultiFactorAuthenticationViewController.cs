/*
 * A partial view controller for a multi-factor authentication dialog, built from a challenge
 * collection and a password. It exposes key-value-observable properties for the answer, the
 * available and selected authentication modes, and the send-button state. On LoadView it sizes the
 * view, builds the grid, renames the OK button, processes the challenges and refreshes control
 * states. Each OK click instead advances authentication with the currently selected mechanism.
 */
using System;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;
using Daldevel.UIGrid;
using System.Linq;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Client
{
	[System.Reflection.Obfuscation]
	public partial class CentrifyMultiFactorAuthenticationViewController : BaseViewController
	{
		private string _answer;
		private UIRow _answerRow;
		private NSArray _availableCentrifyAuthenticationModes;
		private dynamic _challengeCollection;
		private int _challengeSet;
		private dynamic _currentSelectedMech;
		private bool _formIsOpened;
		private UIRow _hintRow;
		private UIMultiLineLabelCell _lblHint;
		private dynamic _mechEmailConfirmation;
		private dynamic _mechMobileAuthenticator;
		private dynamic _mechPassword;
		private dynamic _mechPhoneCall;
		private dynamic _mechSecurityQuestions;
		private dynamic _mechTextMessage;
		private readonly string _password;
		private UIPasswordViewCell _pvAnswer;
		private UIRow _securityQuestionRow;
		private UIButtonCell _sendButton;
		private bool _sendButtonClicked;
		/// <summary>
		/// Starts as Challenge, which is also the fallback the selected-mode setter uses for null
		/// or undefined values.
		/// </summary>
		private CentrifyAuthenticationMethod _centrifyAuthenticationMode = CentrifyAuthenticationMethod.Challenge;

		public CentrifyMultiFactorAuthenticationViewController(ConnectionEngine engine) : base(engine)
		{
		}

		/// <summary>
		/// Does not chain to the engine-based base constructor; it only stores the challenge data
		/// and the password.
		/// </summary>
		public CentrifyMultiFactorAuthenticationViewController(dynamic challengeCollection, string password)
		{
			this._challengeCollection = challengeCollection;
			this._password = password;
		}

		#region Constructors

		// The IntPtr and initWithCoder constructors are required for items that need 
		// to be able to be created from a xib rather than from managed code

		public CentrifyMultiFactorAuthenticationViewController(ObjCRuntime.NativeHandle handle) : base(handle)
		{
			// Note: this .ctor should not contain any initialization logic.
		}

		[Export("initWithCoder:")]
		public CentrifyMultiFactorAuthenticationViewController(NSCoder coder) : base(coder)
		{
			// Note: this .ctor should not contain any initialization logic.
		}

		#endregion

		#region KVO Values
		[Export("answer")]
		public string Answer
		{
			get
			{
				return this._answer;
			}
			set
			{
				WillChangeValue("answer");
				this._answer = value;
				DidChangeValue("answer");

				// Runs after the change notifications, so every edit to the answer also refreshes
				// the control states.
				SetControlStates();
			}
		}

		[Export("availableCentrifyAuthenticationModes")]
		public NSArray AvailableCentrifyAuthenticationModes
		{
			get
			{
				if (this._availableCentrifyAuthenticationModes == null)
				{
					// Built from the CentrifyAuthenticationMethod values on first read and cached,
					// so later reads return the same array until the setter replaces it.
					this._availableCentrifyAuthenticationModes = UIHelper.GetEnumValues<CentrifyAuthenticationMethod>(null);
				}
				return this._availableCentrifyAuthenticationModes;
			}
			set
			{
				WillChangeValue("availableCentrifyAuthenticationModes");
				this._availableCentrifyAuthenticationModes = value;
				DidChangeValue("availableCentrifyAuthenticationModes");
			}
		}

		[Export("selectedCentrifyAuthenticationMode")]
		public EnumValueModel SelectedCentrifyAuthenticationMode
		{
			// Write-only: a null model or a number that is not a defined
			// CentrifyAuthenticationMethod member is stored as Challenge, and the change
			// notifications fire in both cases.
			set
			{
				WillChangeValue("selectedCentrifyAuthenticationMode");

				// If the enum is invalid for some reason, make it Challenge
				if (value == null || !Enum.IsDefined(typeof(CentrifyAuthenticationMethod), value.Value))
				{
					this._centrifyAuthenticationMode = CentrifyAuthenticationMethod.Challenge;
				}
				else
				{
					this._centrifyAuthenticationMode = (CentrifyAuthenticationMethod)value.Value;
				}

				DidChangeValue("selectedCentrifyAuthenticationMode");
			}
		}

		[Export("sendButtonClicked")]
		public bool SendButtonClicked
		{
			get
			{
				return this._sendButtonClicked;
			}
			set
			{
				WillChangeValue("sendButtonClicked");
				this._sendButtonClicked = value;
				DidChangeValue("sendButtonClicked");
			}
		}

		#endregion

		public override void LoadView()
		{

			base.LoadView();
			View.PreferredSize = new CGSize(650, 175);
			this.BuildUIGrid();

			this.DialogHost.OKButton.Title = UIResources.lblNext;
			// Set before ProcessChallenges and SetControlStates run, so both see the form as
			// opened.
			this._formIsOpened = true;

			this.ProcessChallenges();

			SetControlStates();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick()) return false;

			// Only reached when the base check passes; afterwards false is returned whatever the
			// call did.
			AdvanceAuthentication(_currentSelectedMech);

			return false;
		}
	}
}
