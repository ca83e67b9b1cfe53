/*
 * Builds and drives a form for multi-factor sign-in, where the user picks an authentication mode,
 * requests a challenge and types an answer. Controls are tied to the controller's own properties
 * through key-value bindings, so selection and answer text flow into fields without explicit event
 * code. A change of selection picks the matching mechanism, clears the answer and shows or hides
 * rows for that mode. Send asks for advance authentication with that mechanism, and ProcessResults
 * reads the server's summary to load further challenges or close the dialog with OK.
 */
namespace Client
{
	using System;
	using System.Collections.Generic;
	using AppKit;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.UIGrid;
	using Foundation;

	public partial class CentrifyMultiFactorAuthenticationViewController : BaseViewController
	{
		#region Custom Logic

		private void BuildUIGrid()
		{
			// ContinuouslyUpdatesValue pushes the typed text into the bound property on every
			// keystroke rather than only when editing ends.
			BindingOptions bindingOptions = new BindingOptions()
			{
				ContinuouslyUpdatesValue = true
			};

			UIGrid grid = new UIGrid(Class.Name);
			UIBox box = grid.CreateBox(false);

			UIPopUpButtonCell ddlAuthMethod = new UIPopUpButtonCell(250);

			// Items come from availableCentrifyAuthenticationModes, their titles from each item's
			// text, and the chosen item is written back to selectedCentrifyAuthenticationMode, the
			// key observed at the end of this method.
			ddlAuthMethod.NativeButton.Bind("content", this, "availableCentrifyAuthenticationModes", null);
			ddlAuthMethod.NativeButton.Bind("contentValues", this, "availableCentrifyAuthenticationModes.text", null);
			ddlAuthMethod.NativeButton.Bind("selectedObject", this, "selectedCentrifyAuthenticationMode", null);

			sendButton = new UIButtonCell(UIResources.lblSend, false);
			sendButton.NativeButton.Activated += Send;
			box.CreateStandardRow(new UILabelCell(UIResources.lblAuthenticationType, 200, true), ddlAuthMethod, sendButton);

			UILabelCell lblAnswer = new UILabelCell(UIResources.lblAnswer, 200, true);
			pvAnswer = new UIPasswordViewCell(Engine, 250);
			pvAnswer.NativePasswordView.TextField.Bind("value", this, "answer", bindingOptions);
			// The answer field is enabled only while sendButtonClicked is true, so it stays
			// disabled until Send or a security-questions selection sets that flag.
			pvAnswer.NativePasswordView.TextField.Bind("enabled", this, "sendButtonClicked", null);
			pvAnswer.NativePasswordView.ShowToggleButton = true;
			pvAnswer.NativePasswordView.ShowOptionButton = false;
			answerRow = box.CreateStandardRow(lblAnswer, pvAnswer);

			pvAnswer = new UIPasswordViewCell(Engine, 250);
			pvAnswer.NativePasswordView.TextField.Bind("value", this, "answer", bindingOptions);
			pvAnswer.NativePasswordView.ShowToggleButton = true;
			pvAnswer.NativePasswordView.ShowOptionButton = false;
			securityQuestionRow = box.CreateStandardRow(new UILabelCell(UIResources.lblAnswer, 200, true), pvAnswer);

			lblHint = new UIMultiLineLabelCell(string.Empty, 450, 75);
			// The hint row starts hidden; SelectionChanged shows it for the modes that use it.
			hintRow = box.CreateRow(75, lblHint);
			hintRow.Visible = false;

			grid.EmbedUnder(View, null, null);

			// The Initial option makes SelectionChanged run once right away with the current
			// value, so the mechanism and row visibility are set before the user changes anything.
			ObservingHandler.StartObserving(this, "selectedCentrifyAuthenticationMode", NSKeyValueObservingOptions.Initial, SelectionChanged);
		}

		/// <summary>
		/// Dispatches on Result.Summary; any summary other than the three handled here leaves the
		/// form unchanged.
		/// </summary>
		private void ProcessResults(Dictionary<string, dynamic> resultsDictionary)
		{
			// Get the client class.
			CentrifyRestClient centrifyrestClient = CentrifyManager.GetAuthenticationClient();

			// Check if there is another challenge.
			if (resultsDictionary["Result"]["Summary"] == "StartNextChallenge")
			{
				// Store the challenge set to use the next challenge in the list.
				this.challengeSet = 1;

				// Store the challenge collection.
				this.challengeCollection = centrifyrestClient.ChallengeCollection;

				// Process the challenges.
				this.ProcessChallenges();

				// Only this branch refreshes the OK button state after loading challenges.
				this.SetControlStates();
			}
			// Check if a new package was returned.
			else if (resultsDictionary["Result"]["Summary"] == "NewPackage")
			{
				// Store the returned challenge set.
				centrifyrestClient.ChallengeCollection = resultsDictionary["Result"]["Challenges"];
				this.challengeCollection = resultsDictionary["Result"]["Challenges"];

				// Process the challenges.
				this.ProcessChallenges();
			}
			// Check if login success has been returned.
			else if (resultsDictionary["Result"]["Summary"] == "LoginSuccess")
			{
				// With no dialog host, the null-conditional call does nothing and the form stays
				// open.
				this.DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
			}
		}

		/// <summary>
		/// The flag is set first so the bound answer field becomes enabled, then the request is
		/// sent, then the OK button state is refreshed.
		/// </summary>
		private void Send(object sender, EventArgs e)
		{
			this.SendButtonClicked = true;
			this.SendAdvanceAuthentication();
			this.SetControlStates();
		}

		private void SelectionChanged()
		{
			// Set the current mechanism object that will be used for the advance authentication request.
			this.SetCurrentSelectedMech();

			// Make sure the answer is set to an empty string.
			this.Answer = string.Empty;

			// Updates UI state.
			this.SetControlStates();

			// Each case sets the answer row, send button, hint row and security-question row
			// together; Password and any unlisted mode leave visibility as it was.
			switch (this.centrifyAuthenticationMode)
			{
				case CentrifyAuthenticationMethod.MobileAuthenticator:
					this.answerRow.Visible = true;
					this.sendButton.Visible = true;

					this.hintRow.Visible = false;
					this.SendButtonClicked = false;
					this.securityQuestionRow.Visible = false;
					break;

				case CentrifyAuthenticationMethod.PhoneCall:
					this.hintRow.Visible = true;

					this.answerRow.Visible = false;
					this.sendButton.Visible = true;
					this.SendButtonClicked = false;
					this.securityQuestionRow.Visible = false;
					break;

				case CentrifyAuthenticationMethod.TextMessage:
					this.answerRow.Visible = true;
					this.sendButton.Visible = true;

					this.hintRow.Visible = true;
					this.SendButtonClicked = false;
					this.securityQuestionRow.Visible = false;
					break;

				case CentrifyAuthenticationMethod.EmailConfirmation:
					this.answerRow.Visible = true;
					this.sendButton.Visible = true;

					this.hintRow.Visible = true;
					this.SendButtonClicked = false;
					this.securityQuestionRow.Visible = false;
					break;

				case CentrifyAuthenticationMethod.SecurityQuestions:
					this.answerRow.Visible = false;
					this.sendButton.Visible = false;

					this.hintRow.Visible = true;
					// Security questions have no send step, so the flag is set directly to enable
					// answer entry.
					this.SendButtonClicked = true;
					this.securityQuestionRow.Visible = true;
					break;
			}
		}

		private void SendAdvanceAuthentication()
		{
			this.AdvanceAuthentication(this.currentSelectedMech);
		}

		private void SetControlStates()
		{
			// Because SelectionChanged clears Answer before calling this, switching modes always
			// leaves OK disabled until something is typed.
			this.DialogHost.OKButton.Enabled = this.Answer != string.Empty;
		}

		private void SetCurrentSelectedMech()
		{
			// Maps the selected mode to its stored mechanism object; an unlisted mode returns
			// early, keeping the previous mechanism and skipping the label update.
			switch (this.centrifyAuthenticationMode)
			{
				case CentrifyAuthenticationMethod.Password:
					this.currentSelectedMech = this.mechPassword;
					break;
				case CentrifyAuthenticationMethod.MobileAuthenticator:
					this.currentSelectedMech = this.mechMobileAuthenticator;
					break;
				case CentrifyAuthenticationMethod.PhoneCall:
					this.currentSelectedMech = this.mechPhoneCall;
					break;
				case CentrifyAuthenticationMethod.TextMessage:
					this.currentSelectedMech = this.mechTextMessage;
					break;
				case CentrifyAuthenticationMethod.EmailConfirmation:
					this.currentSelectedMech = this.mechEmailConfirmation;
					break;
				case CentrifyAuthenticationMethod.SecurityQuestions:
					this.currentSelectedMech = this.mechSecurityQuestions;
					break;
				default:
					return;
			}

			// The information label is refreshed only once the form has been opened.
			if (this.formIsOpened)
			{
				this.UpdateInformationLabel(false);
			}
		}

		#endregion

	}
}
