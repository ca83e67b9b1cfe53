/*
 * Shows a modal dialog that lists user feedback entries, adding one UserFeedbackFrame per entity
 * to the box loaded from the builder's UserFeedbackNotificationWindow object.
 */
using System.Collections.Generic;
using Client.Helpers;
using Client.Views.Controls;
using Gtk;
using RemoteDesktopManager.Business.Shared.UserFeedback;

namespace Client.Windows
{
    public class UserFeedbackNotificationWindow : BaseModalDialog
    {
        #pragma warning disable CS0169, CS0649, IDE0051, IDE0044

        [Builder.Object]
        private readonly Box boxUserFeedback = default;

        #pragma warning restore CS0169, CS0649, IDE0051, IDE0044

        public UserFeedbackNotificationWindow(List<FeedbackEntity> feedbackEntities) : this(feedbackEntities, BuilderHelper.CreateBuilder())
        {
        }

        private UserFeedbackNotificationWindow(List<FeedbackEntity> feedbackEntities, Builder builder) : base(builder.GetRawOwnedObject("UserFeedbackNotificationWindow"))
        {
            builder.Autoconnect(this);

            this.Translate();

            // Frames are added in list order, and an empty list leaves the box with no frames.
            foreach (var feedbackEntity in feedbackEntities)
            {
                boxUserFeedback.Add(new UserFeedbackFrame(feedbackEntity));
            }
        }
    }    
}
