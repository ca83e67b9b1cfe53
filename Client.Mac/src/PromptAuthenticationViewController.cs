/*
 * Shows a set of dynamic authentication questions in a collection view. The questions passed to
 * the constructor are wrapped in an NSArray exposed under the questions key, and AwakeFromNib sets
 * the header and then enlarges the view's preferred height to fit one collection item per
 * question.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PromptAuthenticationViewController")]
    public partial class PromptAuthenticationViewController : BasePasswordViewController
    {
        NSArray questions;

        public PromptAuthenticationViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PromptAuthenticationViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The setter is private, so this constructor is the only place the questions are supplied;
        /// they are held as an NSArray so key-value coding can reach them.
        /// </summary>
        public PromptAuthenticationViewController(DynamicQuestion[] questions) : base("PromptAuthenticationView")
        {
			this.Questions = NSArray.FromNSObjects(questions);
        }

        [Export("questions")]
        public NSArray Questions
        {
            get
            {
                return this.questions;
            }
            private set
            {
                this.questions = value;
            }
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

            this.ResizeWindow();
        }

        private void ResizeWindow()
        {
            // The height grows by one item prototype per question: 3 questions with a 40-point
            // prototype add 120 points, while the preferred width is kept.
            nfloat height = (nfloat)this.Questions.Count * this.cvQuestions.ItemPrototype.View.Frame.Height;
            this.View.PreferredSize = new CoreGraphics.CGSize(this.View.PreferredSize.Width, this.View.PreferredSize.Height + height);
        }
	}
}
