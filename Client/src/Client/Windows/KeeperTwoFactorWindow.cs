/*
 * Shows a modal Keeper two-factor prompt. The constructor fills a channel combo box from the given
 * channel infos and fills a duration combo box. The caller then reads ChannelInfo, Code, Duration
 * and PushAction back from the widgets. A channel change refreshes supportedPushActions from the
 * selected channel before SetControlStates runs. On a push-capable channel, a push button records
 * the matching PushAction, responds Reject and hides the dialog.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using KeeperSecurity.Authentication;

namespace Client.Windows
{
    public partial class KeeperTwoFactorWindow : BaseModalDialog
    {
		/// <summary>
		/// Index of the value column read by ChannelInfo and Duration; LoadSettings puts the
		/// channel's display text in column 0 and the wrapper item in this column.
		/// </summary>
		const int COMBOBOX_COLUMN_VALUE = 1;
		/// <summary>
		/// Wraps a channel so one combo box row can hold the channel object and show its localized
		/// channel name.
		/// </summary>
		private class KeeperTwoFactorChannelItem
		{
			public ITwoFactorChannelInfo ChannelInfo { get; set; }

			public override string ToString()
			{
				if (this.ChannelInfo != null)
				{
					return LocalizationManager.GetEnumText<KeeperTwoFactorChannel>(KeeperManager.ConvertTwoFactorChannel(this.ChannelInfo.Channel));
				}
				// A wrapper without a channel shows an empty label instead of throwing.
				return string.Empty;
			}
		}

		#pragma warning disable 649, 169
		[Builder.Object]		private readonly Image 		imgTitle;
		[Builder.Object]		private readonly Label 		lblCode;
		[Builder.Object]		private readonly Label 		lblInvalidCode;
		[Builder.Object]		private readonly Label      lblDuration;
		
		[Builder.Object]		private readonly Button    	butDuoPush;
		[Builder.Object]		private readonly Button    	butDuoSMS;
		[Builder.Object]		private readonly Button    	butDuoVoiceCall;
		
		[Builder.Object]		private readonly Button    	butSMS;
		[Builder.Object]		private readonly Button     butKeeperDNA;
		[Builder.Object]		private readonly Button     butEmail;
		[Builder.Object]		private readonly Button     butSecurityKey;
		
		[Builder.Object]		private readonly Entry 		txtCode;
		
		[Builder.Object]		private readonly ComboBox	cbChannel;
		[Builder.Object]		private readonly ComboBox   cbDuration;

		[Builder.Object]		private readonly ListStore 	storeChannel;
		[Builder.Object]		private readonly ListStore 	storeDuration;
		[Builder.Object]		private readonly SizeGroup 	sgPushAction;

		#pragma warning restore 649, 169

		private readonly bool 	invalidCode;
		
	    private TwoFactorPushAction[] supportedPushActions;

	    public KeeperTwoFactorWindow(ITwoFactorChannelInfo[] channels, bool invalidCode = false)
            : this(channels, invalidCode, BuilderHelper.CreateBuilder())
        {
        }

	    private KeeperTwoFactorWindow(ITwoFactorChannelInfo[] channels, bool invalidCode, Builder builder) : base(builder.GetRawOwnedObject("KeeperTwoFactorWindow"))
	    {
		    // Autoconnect fills the Builder.Object fields, so it must run before any of them is
		    // touched below, such as imgTitle.
		    builder.Autoconnect(this);
		    BuilderHelper.Translate(this);

		    this.imgTitle.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.RDM).ToPixbuf();
		    this.invalidCode = invalidCode;
		    LoadSettings(channels);
	    }

	    public ITwoFactorChannelInfo ChannelInfo
	    {
		    get
		    {
			    TreeIter treeIter;
			    // No active row, for example after an empty channel array, yields null.
			    if (!this.cbChannel.GetActiveIter(out treeIter))
			    {
				    return null;
			    }
			    var value = this.storeChannel.GetValue(treeIter, COMBOBOX_COLUMN_VALUE);
			    // The as-cast gives null rather than throwing if column 1 holds anything other
			    // than a channel wrapper.
			    return (value as KeeperTwoFactorChannelItem)?.ChannelInfo;
		    }
	    }

	    public string Code
	    {
		    get
		    {
			    return this.txtCode.Text;
		    }
	    }

	    public TwoFactorDuration Duration
	    {
		    get
		    {
			    TreeIter treeIter;
			    // With no active row the duration falls back to NEVER; otherwise column 1 must
			    // hold a boxed KeeperTwoFactorDuration or the cast throws.
			    var keeperTwoFactorDuration = this.cbDuration.GetActiveIter(out treeIter) ? (KeeperTwoFactorDuration) this.storeDuration.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) : KeeperTwoFactorDuration.NEVER;
			    return KeeperManager.ConvertDuration(keeperTwoFactorDuration);
		    }
	    }

	    /// <summary>
	    /// Set only by OnPushAction, so it keeps its default value until a push button is handled.
	    /// </summary>
	    public TwoFactorPushAction PushAction { get; private set; }

	    private void LoadSettings(ITwoFactorChannelInfo[] channels)
	    {
		    foreach (var channel in channels)
		    {
			    var item = new  KeeperTwoFactorChannelItem {ChannelInfo =  channel};
			    this.storeChannel.AppendValues(item.ToString(), item);
		    }
		    // Selects the first channel; with an empty array there is no row to select and
		    // ChannelInfo stays null.
		    this.cbChannel.Active = 0;
		    
		    // The predicate passed here is true only for NEVER.
		    this.cbDuration.PopulateLocalized<KeeperTwoFactorDuration>(x => x == KeeperTwoFactorDuration.NEVER);
	    }

	    private void UpdateChannelInfo()
	    {
		    // Cleared first so that a channel without push support never keeps the previous
		    // channel's actions.
		    this.supportedPushActions = null;

		    if (this.ChannelInfo is ITwoFactorPushInfo pushInfo)
		    {
			    this.supportedPushActions = pushInfo.SupportedActions;
		    }
		    SetControlStates();
	    }


	    private void OnChannelChanged(object sender, EventArgs args)
	    {
		    UpdateChannelInfo();
	    }

	    private void OnPushAction(object sender, EventArgs args)
	    {
		    if (sender is Button btn)
		    {
			    // Push buttons do nothing unless the selected channel is a push channel.
			    if (this.ChannelInfo is ITwoFactorPushInfo)
			    {
				    if (btn == this.butDuoPush)
				    {
					    PushAction = TwoFactorPushAction.DuoPush;
				    }
				    else if (btn == this.butDuoSMS)
				    {
					    PushAction = TwoFactorPushAction.DuoTextMessage;
				    }
				    else if (btn == this.butDuoVoiceCall)
				    {
					    PushAction = TwoFactorPushAction.DuoVoiceCall;
				    }
				    else if (btn == this.butSMS)
				    {
					    PushAction = TwoFactorPushAction.TextMessage;
				    }
				    else if (btn == this.butKeeperDNA)
				    {
					    PushAction = TwoFactorPushAction.KeeperDna;
				    }
				    else if (btn == this.butEmail)
				    {
					    PushAction = TwoFactorPushAction.Email;
				    }
				    else if (btn == this.butSecurityKey)
				    {
					    PushAction = TwoFactorPushAction.SecurityKey;
				    }

				    // Reject is sent even when the sender matched none of the branches; in that
				    // case PushAction keeps its earlier value.
				    base.Respond(ResponseType.Reject);
				    base.Hide();
			    }
		    }
	    }
    }
}
