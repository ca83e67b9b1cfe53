/*
 * Editor card for one custom HTML auto-fill field, shown as a child of a FlowBox. The constructor
 * copies a WebCustomAutoFillHtmlItem into the entries and check buttons. Save writes them back
 * into that same object, so the caller sees edits through CustomControlItem. The value field is a
 * PasswordEntry tied to the mask check button. Delete detaches the card from its FlowBox.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Localization;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Controls.WebBrowser;

public class WebCustomHtmlItem : FlowBoxChild, ISettingPage
{
	#region Private Fields

	[UI] private readonly Entry txtName = null;
	[UI] private readonly Entry txtFormID = null;
	[UI] private readonly Entry txtControlID = null;
	[UI] private readonly Entry txtInputType = null;
	private readonly PasswordEntry txtValue;
	[UI] private readonly CheckButton chkMaskInformation = null;
	[UI] private readonly CheckButton chkAlwaysPromptForValue = null;
	[UI] private readonly Button butDelete = null;

	#endregion

	#region Constructors

	/// <summary>
	/// Without an item, a new one is created whose name is the localized "Name" label, with no
	/// connection.
	/// </summary>
	public WebCustomHtmlItem() : this(new(){Name = UIResources.lblName}, null, BuilderHelper.CreateBuilder())
	{
	}

	public WebCustomHtmlItem(WebCustomAutoFillHtmlItem customControlItem, Connection connection = null) :
		this(customControlItem, connection, BuilderHelper.CreateBuilder())
	{
	}

	private WebCustomHtmlItem(WebCustomAutoFillHtmlItem customControlItem, Connection connection, Builder builder) :
		base(builder.GetRawOwnedObject(nameof(WebCustomHtmlItem)))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);

		// Built after Autoconnect because it needs the bound chkMaskInformation. It also receives
		// the connection as TouchConnection.
		txtValue = new(builder.GetRawOwnedObject("txtValue"), chkMaskInformation)
		{
			TouchConnection = connection
		};
		CustomControlItem = customControlItem;

		txtName.Text = customControlItem.Name;
		txtFormID.Text = customControlItem.FormID;
		txtControlID.Text = customControlItem.HtmlControlID;
		txtInputType.Text = customControlItem.InputType;
		txtValue.Password = customControlItem.Value;
		chkAlwaysPromptForValue.Active = customControlItem.Prompt;
		chkMaskInformation.Active = customControlItem.Secure;
	}

	#endregion

	#region Public Properties

	public WebCustomAutoFillHtmlItem CustomControlItem { get; }

	#endregion

	#region Public Methods

	public bool Save()
	{
		CustomControlItem.Name = txtName.Text;
		CustomControlItem.FormID = txtFormID.Text;
		CustomControlItem.HtmlControlID = txtControlID.Text;
		CustomControlItem.InputType = txtInputType.Text;
		CustomControlItem.Prompt = chkAlwaysPromptForValue.Active;

		// When the value is always prompted, the stored value is cleared so nothing is saved with
		// the item.
		if (chkAlwaysPromptForValue.Active)
		{
			txtValue.Password = string.Empty;
		}

		CustomControlItem.Value = txtValue.Password;
		CustomControlItem.Secure = chkMaskInformation.Active;

		// No validation is done; saving always reports success.
		return true;
	}

	#endregion

	#region Event Handlers

	private void OnPromptToggle(object sender, EventArgs args)
	{
		// A prompted value cannot be typed in, so the value entry is disabled while prompting is
		// checked.
		txtValue.Sensitive = !chkAlwaysPromptForValue.Active;
	}

	private void OnDelete(object sender, EventArgs args)
	{
		// Removal only happens when the card sits directly in a FlowBox. Otherwise the click does
		// nothing.
		if (Parent is FlowBox flowBox)
		{
			flowBox.Remove(this);
		}
	}

	#endregion
}
