/*
 * Shows one user feedback item: its message, or a default prompt when it has none, and a line
 * saying that a new or already seen item of its type is available. Opening it marks its ID as
 * consulted in the options and opens its Data through xdg-open. It then rewrites the line and,
 * when forceRefresh was set, refreshes the main window's feedback button.
 */
using System;
using System.Diagnostics;
using Client.Helpers;
using Client.Utils;
using RemoteDesktopManager.Business.Shared.UserFeedback;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls;

public class UserFeedbackFrame : FlowBoxChild
{
    [Builder.Object] private readonly Label lblInformation;
    [Builder.Object] private readonly Label lblMessage;

    private readonly FeedbackEntity feedbackEntity;
    private readonly bool forceRefresh;

    public UserFeedbackFrame(FeedbackEntity feedbackEntity, bool forceRefresh = false) : this(feedbackEntity, forceRefresh, BuilderHelper.CreateBuilder())
    {
    }

    private UserFeedbackFrame(FeedbackEntity feedbackEntity, bool forceRefresh, Builder builder) : base(builder.GetRawOwnedObject(nameof(UserFeedbackFrame)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        this.feedbackEntity = feedbackEntity;
        this.forceRefresh = forceRefresh;

        lblMessage.Text = string.IsNullOrEmpty(feedbackEntity.Message) ? MsgResources.WantToShareYourFeedbackWeWoulLikeToHearAboutIt : feedbackEntity.Message;
        // Limits the label's requested width to one character so that long messages do not widen
        // the frame.
        lblMessage.MaxWidthChars = 1;
        SetInformationText();
    }

    private void SetInformationText()
    {
        lblInformation.Text = string.Format(OptionManager.Options.ConsultedFeedbackIDList.Contains(feedbackEntity.ID) ? MsgResources.AXIsAvailable : MsgResources.ANewXIsAvailable, feedbackEntity.Type.ToLower());
    }

    private void OpenInBrowser()
    {
        // Recording the ID before SetInformationText switches the line to the already-seen
        // wording.
        OptionManager.Options.ConsultedFeedbackIDList.Add(feedbackEntity.ID);
        string url = feedbackEntity.Data;

        if (!url.StartsWith("http://") && !url.StartsWith("https://"))
        {
            url = "https://" + url;
        }

        Process.Start("xdg-open", new[] { url });
        SetInformationText();

        if (forceRefresh)
        {
            UIManager.FrmMain.RefreshUserFeedbackButton();
        }
    }
    
    private void OnOpenInBrowser(object sender, EventArgs args)
    {
        OpenInBrowser();
    }
}
