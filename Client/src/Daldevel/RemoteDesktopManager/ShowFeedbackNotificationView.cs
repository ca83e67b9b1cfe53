/*
 * Lists the currently available user-feedback notices in a nib-based dialog. RefreshFeedback wraps
 * each FeedbackEntity in a Feedback NSObject and replaces the array controller's content with
 * those wrappers. Each wrapper exposes information and message strings and an openFeedbackPage
 * action to the nib's bindings. Opening a notice records its ID in the consulted list, opens its
 * link and rebuilds the list through the Controller back-reference. The cancel path marks every
 * available notice as consulted.
 */
using AppKit;
using CoreGraphics;
using Client;
using Foundation;
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.Business.Shared.UserFeedback;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
using Foundation;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under its own name so the nib can instantiate it. It only has the two
    /// constructors the native runtime calls.
    /// </summary>
    [Register(nameof(ShowFeedbackNotificationView))]
    public class ShowFeedbackNotificationView : BaseView
    {
        public ShowFeedbackNotificationView (NativeHandle handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public ShowFeedbackNotificationView (NSCoder coder) : base (coder)
        {
        }
                
    }
    
    [Register(nameof(ShowFeedbackNotificationViewController))]
	public partial class ShowFeedbackNotificationViewController : BaseViewController
	{
		public ShowFeedbackNotificationViewController (NativeHandle handle) : base (handle)
		{
		}
		
		[Export("initWithCoder:")]
        public ShowFeedbackNotificationViewController (NSCoder coder) : base (coder)
        {
        }
		
		List<FeedbackEntity> feedbackEntities = new List<FeedbackEntity>();
		
		/// <summary>
		/// Loads the nib named "ShowFeedbackNotificationView" from the main bundle.
		/// </summary>
		public ShowFeedbackNotificationViewController (ConnectionEngine engine) : base(engine, "ShowFeedbackNotificationView", NSBundle.MainBundle)
        {
        }
		
		/// <summary>
		/// The cast is valid only when the nib's root view is a ShowFeedbackNotificationView.
		/// </summary>
		public new ShowFeedbackNotificationView View => (ShowFeedbackNotificationView)base.View;
		
		public override void AwakeFromNib()
        {
            // The outlets are connected by the time AwakeFromNib runs, so HeaderView and
            // acCollectionView can be used here.
            base.AwakeFromNib();

            HeaderView.Title = UIResources.lblFeedback;
            HeaderView.Image = ImageResources.GetSvgLargeImage("Feedback");
            
            RefreshFeedback();
            
            DialogHost.CancelButton.Hidden = true;
            DialogHost.OKButton.Title = UIResources.lblClose;
        }

        public void RefreshFeedback()
        {
            // The list is rebuilt from scratch on every call, and the array controller's content
            // is replaced whole rather than edited in place.
            var feedbackEntities = UserFeedbackManager.GetAvailableFeedbackEntities();

            var feedbackEntitiesForInterface = new NSMutableArray();
            foreach (var feedbackEntityIterator in feedbackEntities)
            {
                // The Controller back-reference lets a wrapper call RefreshFeedback after its link
                // is opened.
                feedbackEntitiesForInterface.Add(new ShowFeedbackNotificationViewController.Feedback() { FeedbackEntity = feedbackEntityIterator, Controller = this});
            }

            acCollectionView.Content = feedbackEntitiesForInterface;
        }

        protected override bool OnBeforeCancelClick()
        {
            // If the base check rejects the cancel, no IDs are recorded.
            if (base.OnBeforeCancelClick() == false)
            {
                return false;
            }
            
            // Every notice available at this moment is recorded as consulted, not only the ones
            // the user opened.
            foreach (var feedbackEntityIterator in UserFeedbackManager.GetAvailableFeedbackEntities())
            {
                OptionManager.Options.ConsultedFeedbackIDList.Add(feedbackEntityIterator.ID);
            }

            return true;
        }

        private partial class Feedback : NSObject
        {
            public required ShowFeedbackNotificationViewController Controller { get; init; }

            public required FeedbackEntity FeedbackEntity { get; init; }

            [Export("information")]
            private string Information
            {
                get
                {
                    // The entity's Type is lowercased before it is inserted. For example, "Survey"
                    // appears as "survey" in the message.
                    return String.Format(MsgResources.ANewXIsAvailable, FeedbackEntity.Type.ToLower());
                }
                
            }
            
            [Export("message")]
            private string Message
            {
                get
                {
                    // A null or empty message is replaced by the generic invitation text.
                    return String.IsNullOrEmpty(FeedbackEntity.Message) ? MsgResources.WantToShareYourFeedbackWeWoulLikeToHearAboutIt : FeedbackEntity.Message;
                }
                
            }

            [Export("openFeedbackPage")]
            private void OpenFeedbackPage()
            {
                // The ID is recorded before the link is checked. A notice with no link therefore
                // still counts as consulted, but the list is not refreshed for it.
                OptionManager.Options.ConsultedFeedbackIDList.Add(FeedbackEntity.ID);
                
                var link = FeedbackEntity.Data;

                if (String.IsNullOrEmpty(link) == false) 
                {
                    if (link.StartsWith("http://") == false && link.StartsWith("https://") == false)
                    {
                        link = "https://"+link;
                    }
 
                    TrackingManager.OpenUrl(link);

                    // The list is rebuilt after the link is opened, so the array controller shows
                    // a fresh set of wrappers.
                    Controller.RefreshFeedback();

                }
            }
            
        }

	}
}
