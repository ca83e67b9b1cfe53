/*
 * Drives a challenge page that shows a question and holds a response. The question text is pushed
 * into a read-only field once, when the nib wakes. Both values are exported, so they can be
 * reached through key-value coding.
 */
using Foundation;
using AppKit;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("WaykChallengeQuestionViewController")]
	public class WaykChallengeQuestionViewController : Client.BaseViewController
	{
		public WaykChallengeQuestionViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WaykChallengeQuestionViewController (NSCoder coder) : base (coder)
		{
		}

		public WaykChallengeQuestionViewController () : base ("WaykChallengeQuestionViewController", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Starts empty so the field shows blank text rather than null when no question was set.
		/// </summary>
		string question = string.Empty;

		[Export ("question")]
		public string Question {
			get { return question; }
			set {
				WillChangeValue ("Question");
				question = value;
				DidChangeValue ("Question") ;
			}
		}

		/// <summary>
		/// Starts empty, so reading the response returns an empty string until something assigns
		/// it.
		/// </summary>
		string response = string.Empty;

		[Export ("response")]
		public string Response {
			get { return response; }
			set {
				WillChangeValue ("Response");
				response = value;
				DidChangeValue ("Response");
			}
		}

		public new WaykChallengeQuestionView View {
			get {
				return (WaykChallengeQuestionView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// The field only displays the question and cannot be edited. Its text is set once
			// here, so Question must be assigned before the view loads.
			txtQuestion.Editable = false;
			txtQuestion.StringValue = question;
		}

		[Outlet]
		NSTextField txtQuestion { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (txtQuestion != null) {
				txtQuestion.Dispose ();
				txtQuestion = null;
			}
		}
	}
}
