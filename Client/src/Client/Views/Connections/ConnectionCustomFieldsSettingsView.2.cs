/*
 * Edits the five fixed custom fields of a connection (title, value and a sensitive flag each) and
 * a separate list of extra custom field entities that is edited in its own window. The constructor
 * wraps the raw value widgets in password controls and swaps each designer switch for a
 * SwitchWithEvent wired to the toggle handler. It then reads the role's right to view sensitive
 * information, and only after that calls LoadSettings and SetControlStates. SetControlStates
 * derives the reveal buttons, type labels and extra-field count from the switches and canReveal,
 * and the toggle handler and the extra-fields window both end by calling it again.
 * SaveInConnection writes everything back into the connection's MetaInformation.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Controls;
using Client.Windows;
using Gtk;

namespace Client.Views.Connections
{
	public class ConnectionCustomFieldsSettingsView
		: BaseConnectionSettingsView
	{
#pragma warning disable CS0169
#pragma warning disable CS0649

		[Builder.Object] private readonly Entry txtCustomTitle1;
		[Builder.Object] private readonly Entry txtCustomTitle2;
		[Builder.Object] private readonly Entry txtCustomTitle3;
		[Builder.Object] private readonly Entry txtCustomTitle4;
		[Builder.Object] private readonly Entry txtCustomTitle5;
		[Builder.Object] private readonly Button butRevealPassword1;
		[Builder.Object] private readonly Button butRevealPassword2;
		[Builder.Object] private readonly Button butRevealPassword3;
		[Builder.Object] private readonly Button butRevealPassword4;
		[Builder.Object] private readonly Button butRevealPassword5;
		[Builder.Object] private readonly Label lblCustomFieldType1;
		[Builder.Object] private readonly Label lblCustomFieldType2;
		[Builder.Object] private readonly Label lblCustomFieldType3;
		[Builder.Object] private readonly Label lblCustomFieldType4;
		[Builder.Object] private readonly Label lblCustomFieldType5;
		[Builder.Object] private readonly Switch swCustomFieldType1;
		[Builder.Object] private readonly Switch swCustomFieldType2;
		[Builder.Object] private readonly Switch swCustomFieldType3;
		[Builder.Object] private readonly Switch swCustomFieldType4;
		[Builder.Object] private readonly Switch swCustomFieldType5;
		[Builder.Object] private readonly LinkButton lnkMoreCustomFields;
		[Builder.Object] private readonly Label lblCustomFieldsCustom;

		/// <summary>
		/// Values 1 to 3 are single-line PasswordEntry controls and 4 and 5 are multi-line
		/// PasswordTextView controls, which is why view-only mode sets IsEditable on the first
		/// group and Editable on the second, and why LoadSettings clears the last two through
		/// Buffer.Text.
		/// </summary>
		private readonly PasswordEntry txtCustomValue1;
		private readonly PasswordEntry txtCustomValue2;
		private readonly PasswordEntry txtCustomValue3;
		private readonly PasswordTextView txtCustomValue4;
		private readonly PasswordTextView txtCustomValue5;

#pragma warning restore CS0169
#pragma warning restore CS0649

		/// <summary>
		/// Set once in the constructor from the current role; SetControlStates uses it to enable or
		/// disable every type switch.
		/// </summary>
		private bool canReveal;

		/// <summary>
		/// Starts as an empty array so that SetControlStates can read Length before anything is
		/// loaded. LoadSettings and an OK from the extra-fields window replace it, and
		/// SaveInConnection stores the array this field holds.
		/// </summary>
		private CustomFieldEntity[] customFieldEntities = Array.Empty<CustomFieldEntity>();

		public ConnectionCustomFieldsSettingsView(Connection connection, ConnectionEditMode editMode = ConnectionEditMode.Edit)
			: base(connection, editMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionCustomFieldsSettingsView.cs")
		{
			txtCustomValue1 = new PasswordEntry(Builder.GetRawOwnedObject("txtCustomValue1"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword1"))) { IsSensitiveOnly = true };
			txtCustomValue2 = new PasswordEntry(Builder.GetRawOwnedObject("txtCustomValue2"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword2"))) { IsSensitiveOnly = true };
			txtCustomValue3 = new PasswordEntry(Builder.GetRawOwnedObject("txtCustomValue3"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword3"))) { IsSensitiveOnly = true };
			txtCustomValue4 = new PasswordTextView(Builder.GetRawOwnedObject("txtCustomValue4"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword4"))) { IsSensitiveOnly = true };
			txtCustomValue5 = new PasswordTextView(Builder.GetRawOwnedObject("txtCustomValue5"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword5"))) { IsSensitiveOnly = true };
			
			// The switches are replaced before LoadSettings and SetControlStates run, so both work
			// on the switches that are actually shown.
			ChangeSwitchForSwitchWithEvent(ref swCustomFieldType1);
			ChangeSwitchForSwitchWithEvent(ref swCustomFieldType2);
			ChangeSwitchForSwitchWithEvent(ref swCustomFieldType3);
			ChangeSwitchForSwitchWithEvent(ref swCustomFieldType4);
			ChangeSwitchForSwitchWithEvent(ref swCustomFieldType5);

			canReveal = EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(connection);

			// Without the right, every reveal button is disabled and a value stays editable only
			// when its field is marked not hidden; a null MetaInformation makes the comparison
			// null == false, which is false, so that value is disabled too.
			if (!canReveal)
			{
				butRevealPassword1.Sensitive = butRevealPassword2.Sensitive = butRevealPassword3.Sensitive = butRevealPassword4.Sensitive = butRevealPassword5.Sensitive = false;
				txtCustomValue1.Sensitive = connection.MetaInformation?.CustomField1Hidden == false;
				txtCustomValue2.Sensitive = connection.MetaInformation?.CustomField2Hidden == false;
				txtCustomValue3.Sensitive = connection.MetaInformation?.CustomField3Hidden == false;
				txtCustomValue4.Sensitive = connection.MetaInformation?.CustomField4Hidden == false;
				txtCustomValue5.Sensitive = connection.MetaInformation?.CustomField5Hidden == false;
			}
			
			LoadSettings();
			SetControlStates();
		}

		/// <summary>
		/// If the switch is not inside a Box, the original switch is kept and no toggle handler is
		/// attached to it. Passing a readonly field by ref is only allowed in a constructor, so
		/// this may only be called from there.
		/// </summary>
		private void ChangeSwitchForSwitchWithEvent(ref Switch sw)
		{
			if (sw.Parent is not Box parent)
				return;

			// The position is read before Remove drops the child. Add appends at the end and
			// ReorderChild moves the new switch back: a switch at position 1 of three children is
			// added at position 2 and then moved to 1.
			int switchPosition = (int)parent.ChildGetProperty(sw, "position");
			var switchWithEvent = new SwitchWithEvent
			{
				Visible = sw.Visible,
				Sensitive = sw.Sensitive,
				Halign = sw.Halign,
				Valign = sw.Valign
			};
			switchWithEvent.Toggled += OnCustomFieldTypeToggle;

			parent.Remove(sw);
			sw.Dispose();
			// Assigning through the ref updates the view's field, so later code uses the
			// replacement switch and not the disposed one.
			sw = null;
			sw = switchWithEvent;
			
			parent.Add(sw);
			parent.ReorderChild(sw, switchPosition);
		}

		/// <summary>
		/// Returns false only when a mandatory field check fails. Without the view right it returns
		/// true and writes nothing.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave)
		{
			// Without the right to view information nothing was loaded, so the stored values are
			// kept as they are.
			if (Connection != null && !Engine.Context.CanViewInformations)
				return true;
			// Mandatory values are checked only in Edit and any other mode not listed here;
			// duplicating, multi-editing and new connections skip the check.
			if (ConnectionEditMode != ConnectionEditMode.Duplicate
				&& ConnectionEditMode != ConnectionEditMode.MultiEdit
				&& ConnectionEditMode != ConnectionEditMode.NewConnection
				&& !VerifyMandatoryProperties(connectionToSave.Template.MandatoryProperties))
				return false;

			// A title still equal to its default localized label is stored as empty, so
			// LoadSettings shows the label again later. For example, an untouched title 1 saves as
			// "".
			connectionToSave.MetaInformation.CustomField1Title = (txtCustomTitle1.Text != UIResources.lblCustomFieldTitle1) ? txtCustomTitle1.Text : string.Empty;
			connectionToSave.MetaInformation.CustomField2Title = (txtCustomTitle2.Text != UIResources.lblCustomFieldTitle2) ? txtCustomTitle2.Text : string.Empty;
			connectionToSave.MetaInformation.CustomField3Title = (txtCustomTitle3.Text != UIResources.lblCustomFieldTitle3) ? txtCustomTitle3.Text : string.Empty;
			connectionToSave.MetaInformation.CustomField4Title = (txtCustomTitle4.Text != UIResources.lblCustomFieldTitle4) ? txtCustomTitle4.Text : string.Empty;
			connectionToSave.MetaInformation.CustomField5Title = (txtCustomTitle5.Text != UIResources.lblCustomFieldTitle5) ? txtCustomTitle5.Text : string.Empty;

			// Hidden is true when the switch is on, which is the state SetControlStates labels as
			// sensitive.
			connectionToSave.MetaInformation.CustomField1Hidden = swCustomFieldType1.Active;
			connectionToSave.MetaInformation.CustomField2Hidden = swCustomFieldType2.Active;
			connectionToSave.MetaInformation.CustomField3Hidden = swCustomFieldType3.Active;
			connectionToSave.MetaInformation.CustomField4Hidden = swCustomFieldType4.Active;
			connectionToSave.MetaInformation.CustomField5Hidden = swCustomFieldType5.Active;

			// Values are read through Password whether or not they are currently revealed.
			connectionToSave.MetaInformation.SetCustomField1ValueOrSensitive(txtCustomValue1.Password);
			connectionToSave.MetaInformation.SetCustomField2ValueOrSensitive(txtCustomValue2.Password);
			connectionToSave.MetaInformation.SetCustomField3ValueOrSensitive(txtCustomValue3.Password);
			connectionToSave.MetaInformation.SetCustomField4ValueOrSensitive(txtCustomValue4.Password);
			connectionToSave.MetaInformation.SetCustomField5ValueOrSensitive(txtCustomValue5.Password);

			connectionToSave.MetaInformation.CustomFieldEntities = customFieldEntities;

			return true;
		}

		public override void SetViewOnly()
		{
			// SetControlStates runs before the switches are forced off, because it would otherwise
			// re-enable them from canReveal. The link stays enabled so the extra fields can still
			// be viewed; OnMoreCustomFields passes IsViewMode to that window.
			base.SetViewOnly();

			SetControlStates();

			txtCustomValue1.Sensitive = txtCustomValue1.IsEditable = false;
			txtCustomValue2.Sensitive = txtCustomValue2.IsEditable = false;
			txtCustomValue3.Sensitive = txtCustomValue3.IsEditable = false;

			txtCustomValue4.Sensitive = txtCustomValue4.Editable = false;
			txtCustomValue5.Sensitive = txtCustomValue5.Editable = false;
			swCustomFieldType1.Sensitive = swCustomFieldType2.Sensitive = swCustomFieldType3.Sensitive = swCustomFieldType4.Sensitive = swCustomFieldType5.Sensitive = false;
			lnkMoreCustomFields.Sensitive = true;
		}

		/// <summary>
		/// Default titles are written first, so they remain when a stored title is empty or when
		/// loading stops early.
		/// </summary>
		private void LoadSettings()
		{
			txtCustomTitle1.Text = UIResources.lblCustomFieldTitle1;
			txtCustomTitle2.Text = UIResources.lblCustomFieldTitle2;
			txtCustomTitle3.Text = UIResources.lblCustomFieldTitle3;
			txtCustomTitle4.Text = UIResources.lblCustomFieldTitle4;
			txtCustomTitle5.Text = UIResources.lblCustomFieldTitle5;

			// Without a connection or the view right, only the values are cleared; the switches
			// and the empty entity array stay untouched.
			if (Connection == null || !Engine.Context.CanViewInformations)
			{
				txtCustomValue1.Password = string.Empty;
				txtCustomValue2.Password = string.Empty;
				txtCustomValue3.Password = string.Empty;

				txtCustomValue4.Buffer.Text = string.Empty;
				txtCustomValue5.Buffer.Text = string.Empty;

				return;
			}

			swCustomFieldType1.Active = Connection.MetaInformation.CustomField1Hidden;
			swCustomFieldType2.Active = Connection.MetaInformation.CustomField2Hidden;
			swCustomFieldType3.Active = Connection.MetaInformation.CustomField3Hidden;
			swCustomFieldType4.Active = Connection.MetaInformation.CustomField4Hidden;
			swCustomFieldType5.Active = Connection.MetaInformation.CustomField5Hidden;
			
			if (!string.IsNullOrEmpty(Connection.MetaInformation.CustomField1Title))
				txtCustomTitle1.Text = Connection.MetaInformation.CustomField1Title;

			if (!string.IsNullOrEmpty(Connection.MetaInformation.CustomField2Title))
				txtCustomTitle2.Text = Connection.MetaInformation.CustomField2Title;

			if (!string.IsNullOrEmpty(Connection.MetaInformation.CustomField3Title))
				txtCustomTitle3.Text = Connection.MetaInformation.CustomField3Title;

			if (!string.IsNullOrEmpty(Connection.MetaInformation.CustomField4Title))
				txtCustomTitle4.Text = Connection.MetaInformation.CustomField4Title;

			if (!string.IsNullOrEmpty(Connection.MetaInformation.CustomField5Title))
				txtCustomTitle5.Text = Connection.MetaInformation.CustomField5Title;
			
			// A null stored value is shown as an empty string.
			txtCustomValue1.Password = Connection.MetaInformation.GetCustomField1ValueOrSensitive() ?? String.Empty;
			txtCustomValue2.Password = Connection.MetaInformation.GetCustomField2ValueOrSensitive() ?? String.Empty;
			txtCustomValue3.Password = Connection.MetaInformation.GetCustomField3ValueOrSensitive() ?? String.Empty;
			txtCustomValue4.Password = Connection.MetaInformation.GetCustomField4ValueOrSensitive() ?? String.Empty;
			txtCustomValue5.Password = Connection.MetaInformation.GetCustomField5ValueOrSensitive() ?? String.Empty;

			//Load More fields
			customFieldEntities = Connection.MetaInformation.CustomFieldEntities;
		}

		/// <summary>
		/// A reveal button is shown only for a sensitive field outside view mode. Plain-text values
		/// are forced revealed here; clearing that forced reveal happens only in the toggle
		/// handler.
		/// </summary>
		private void SetControlStates()
		{
			//Value Visibility
			butRevealPassword1.Visible = swCustomFieldType1.Active && !IsViewMode;
			butRevealPassword2.Visible = swCustomFieldType2.Active && !IsViewMode;
			butRevealPassword3.Visible = swCustomFieldType3.Active && !IsViewMode;
			butRevealPassword4.Visible = swCustomFieldType4.Active && !IsViewMode;
			butRevealPassword5.Visible = swCustomFieldType5.Active && !IsViewMode;
			
			//role viewsensitive
			swCustomFieldType1.Sensitive = canReveal;
			swCustomFieldType2.Sensitive = canReveal;
			swCustomFieldType3.Sensitive = canReveal;
			swCustomFieldType4.Sensitive = canReveal;
			swCustomFieldType5.Sensitive = canReveal;

			if (!swCustomFieldType1.Active)
				txtCustomValue1.ForceReveal(true);

			if (!swCustomFieldType2.Active)
				txtCustomValue2.ForceReveal(true);

			if (!swCustomFieldType3.Active)
				txtCustomValue3.ForceReveal(true);

			if (!swCustomFieldType4.Active)
				txtCustomValue4.ForceReveal(true);

			if (!swCustomFieldType5.Active)
				txtCustomValue5.ForceReveal(true);
			
			lblCustomFieldType1.Text = swCustomFieldType1.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
			lblCustomFieldType2.Text = swCustomFieldType2.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
			lblCustomFieldType3.Text = swCustomFieldType3.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
			lblCustomFieldType4.Text = swCustomFieldType4.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
			lblCustomFieldType5.Text = swCustomFieldType5.Active ? UIResources.lblSensitive : UIResources.lblPlainText;

			// The count placeholder is filled with the number of extra entities; for example,
			// three entities put 3 into the text.
			lblCustomFieldsCustom.Text = string.Format(UIResources.lblXMoreCustomFields, customFieldEntities.Length);
		}

		/// <summary>
		/// Only the CustomField1 to CustomField5 properties are checked and others are skipped. The
		/// first failure returns false, and an empty array returns true.
		/// </summary>
		private bool VerifyMandatoryProperties(MandatoryPropertyEntity[] properties)
		{
			foreach (var property in properties)
			{
				string value;

				switch (property.Property)
				{
					case MandatoryProperty.CustomField1:
						value = txtCustomValue1.Password;
						break;
					case MandatoryProperty.CustomField2:
						value = txtCustomValue2.Password;
						break;
					case MandatoryProperty.CustomField3:
						value = txtCustomValue3.Password;
						break;
					case MandatoryProperty.CustomField4:
						value = txtCustomValue4.Password;
						break;
					case MandatoryProperty.CustomField5:
						value = txtCustomValue5.Password;
						break;
					default:
						continue;
				}
				
				if (!TemplateManager.VerifyMandatoryProperty(property, value))
					return false;
			}

			return true;
		}

		#region Events

		/// <summary>
		/// The window runs modally and is disposed by using. Its result is applied only on OK, and
		/// the entities are copied into a new array.
		/// </summary>
		private void OnMoreCustomFields(object sender, EventArgs args)
		{
			using var win = new MoreCustomFieldsWindow(customFieldEntities, Connection, IsViewMode, false);
				
			if (win.Run() != (int)ResponseType.Ok)
				return;

			customFieldEntities = win.CustomFieldEntities.ToArray();
			SetControlStates();	
		}
		
		/// <summary>
		/// On focus-out, a blank or whitespace-only title is replaced by the translation looked up
		/// under the entry's widget Name in the current UI culture.
		/// </summary>
		private void OnTitleEditDone(object sender, FocusOutEventArgs args)
		{
			if (!(sender is Entry entry))
				return;

			if (!string.IsNullOrWhiteSpace(entry.Text))
				return;

			entry.Text = LocalizationManager.Source.GetTranslationWithNull(entry.Name, LocalizationManager.UICulture);
		}
		
		/// <summary>
		/// Finds which switch fired. When the field has just become sensitive, it stops forcing the
		/// value revealed. In both directions the value is passed through
		/// ResolveSensitiveOrPassword. The finally block makes SetControlStates run even after an
		/// early return or an exception.
		/// </summary>
		private void OnCustomFieldTypeToggle(object sender, EventArgs args)
		{
			try
			{
				if (!(sender is Switch sw))
					return;

				if (sw == swCustomFieldType1)
				{
					if (swCustomFieldType1.Active)
						txtCustomValue1.ForceReveal(false);

					txtCustomValue1.Password = ActionManager.ResolveSensitiveOrPassword(txtCustomValue1.Password, true);
					return;
				}

				if (sw == swCustomFieldType2)
				{
					if (swCustomFieldType2.Active)
						txtCustomValue2.ForceReveal(false);

					txtCustomValue2.Password = ActionManager.ResolveSensitiveOrPassword(txtCustomValue2.Password, true);
					return;
				}

				if (sw == swCustomFieldType3)
				{
					if (swCustomFieldType3.Active)
						txtCustomValue3.ForceReveal(false);

					txtCustomValue3.Password = ActionManager.ResolveSensitiveOrPassword(txtCustomValue3.Password, true);
					return;
				}

				if (sw == swCustomFieldType4)
				{
					if (swCustomFieldType4.Active)
						txtCustomValue4.ForceReveal(false);

					txtCustomValue4.Password = ActionManager.ResolveSensitiveOrPassword(txtCustomValue4.Password, true);
					return;
				}

				if (sw == swCustomFieldType5)
				{
					if (swCustomFieldType5.Active)
						txtCustomValue5.ForceReveal(false);

					txtCustomValue5.Password = ActionManager.ResolveSensitiveOrPassword(txtCustomValue5.Password, true);
				}
			}
			finally
			{
				SetControlStates();
			}
		}

		#endregion
	}
}
