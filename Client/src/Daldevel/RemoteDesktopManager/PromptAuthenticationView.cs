/*
 * Shows a credentials prompt made of a variable number of DynamicQuestion items in a collection
 * view. The constructor wraps the questions in an NSArray exposed as "questions". After the nib
 * loads, the view's preferred height grows by one prototype item's height per question.
 */
using System;
using Foundation;

using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    [RegisterAttribute("PromptAuthenticationView")]
	public partial class PromptAuthenticationView : BaseView
	{
		public PromptAuthenticationView(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public PromptAuthenticationView(NSCoder coder) : base(coder)
		{
		}
	}


    [RegisterAttribute("PromptAuthenticationViewController")]     
	public partial class PromptAuthenticationViewController : BasePasswordViewController
	{
		public PromptAuthenticationViewController(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public PromptAuthenticationViewController(NSCoder coder) : base(coder)
		{
		}

        public PromptAuthenticationViewController(DynamicQuestion[] questions) : base("PromptAuthenticationView")
		{
			// The array is converted to an NSArray so the collection view can bind to it through
			// the "questions" key.
			this.Questions = NSArray.FromNSObjects(questions);
		}

		NSArray _questions;

		[Export("questions")]
		public NSArray Questions 
		{
			get { return _questions; }
			// Only the constructor sets this, and it sends no change notification. Bindings see
			// the list that exists when the view loads.
			private set { _questions = value; }
		}
		
		public new PromptAuthenticationView View
		{
			get
			{
				return (PromptAuthenticationView)base.View;
			}	
		}

		public override void AwakeFromNib()
		{         
            base.AwakeFromNib();
            this.headerView.Title = UIResources.FrmPromptAuthenticationRequest_WizardTitle;
			this.headerView.Image = ImageResources.RibbonCredentialsLarge;

            // This runs after base.AwakeFromNib, once cvQuestions and its item prototype are
            // connected, because the height calculation reads them.
            this.UpdateViewHeight();
		}

        private void UpdateViewHeight()
        {
            // Worked example: three questions with an item prototype 40 points tall give 3 × 40 =
            // 120 extra points.
            nfloat numberOfQuestionHeight = this.Questions.Count * this.cvQuestions.ItemPrototype.View.Frame.Height;

            // The width is kept, and the extra height is added to whatever preferred height the
            // view already has.
            this.View.PreferredSize = new CoreGraphics.CGSize(this.View.PreferredSize.Width, this.View.PreferredSize.Height + numberOfQuestionHeight);
        }
	}
}
