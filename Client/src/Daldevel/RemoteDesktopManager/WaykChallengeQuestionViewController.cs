/*
 * Shows a read-only challenge question and holds the typed answer. The controller keeps Question
 * and Response as key-value compliant string properties. AwakeFromNib copies the question into a
 * non-editable text field, so Question must be set before the nib loads. Later changes to Question
 * do not reach the field through this code. Response raises notifications on each set, so the nib
 * can bind an input to "response".
 */
using System;
using RestSharp;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.Utils;
using System.Security.Policy;
using Daldevel.Wayk.Net.macOS;
using System.Drawing;
using Daldevel.RemoteDesktopManager.Business.Settings.Wayk;
using Daldevel.Wayk.Graphics;
using System.Net.NetworkInformation;
using Daldevel.RemoteDesktopManager.Classes;
using Daldevel.Wayk.Resource.Messages;
using Color = System.Drawing.Color;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WaykChallengeQuestionView")]
	public class WaykChallengeQuestionView : BaseView
	{
		#region Constructors

		public WaykChallengeQuestionView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WaykChallengeQuestionView(NSCoder coder) : base (coder)
		{
		}
		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
	}

	[Register("WaykChallengeQuestionViewController")]
	public class WaykChallengeQuestionViewController : BaseViewController
	{
		#region Constructors

		public WaykChallengeQuestionViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WaykChallengeQuestionViewController (NSCoder coder) : base (coder)
		{
		}

		public WaykChallengeQuestionViewController () : base ("WaykChallengeQuestionViewController", NSBundle.MainBundle) {
		
		}
		#endregion
	
		//strongly typed view accessor
		public new WaykChallengeQuestionView View {
			get {
				return (WaykChallengeQuestionView)base.View;
			}
		}

		[Outlet("txtQuestion")]
		private NSTextField TextFieldQuestion { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (TextFieldQuestion != null)
			{
				TextFieldQuestion.Dispose();
				TextFieldQuestion = null;
			}
		}

		/// <summary>
		/// Starts as an empty string, so a question that was never set shows as blank text.
		/// </summary>
		private string _question = string.Empty;
		[Export("question")]
		public string Question
		{
			get { return this._question; }
			set
			{
				WillChangeValue("question");
				this._question = value;
				DidChangeValue("question");
			}
		}

		/// <summary>
		/// Starts empty rather than null; it is changed only through the Response setter, which
		/// keeps "response" observers informed.
		/// </summary>
		private string _response = string.Empty;
		[Export("response")]
		public string Response
		{
			get { return this._response; }
			set
			{
				WillChangeValue("response");
				this._response = value;
				DidChangeValue("response");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The field is made read-only so the user can only answer in the response input, not
			// edit the question.
			this.TextFieldQuestion.Editable = false;
			// This is a one-time copy; only the value held when the nib awakes is displayed.
			this.TextFieldQuestion.StringValue = _question;
		}
	}

}
