/*
 * Dialog that edits the five security question and answer pairs in a connection's data entry. The
 * constructor pairs each answer entry with its view button, loads all pairs from
 * connection.DataEntry, and makes the ten fields read-only in view mode. OnOk copies every field
 * straight back into that same DataEntry. Both connection and its DataEntry must be non-null,
 * since they are dereferenced with no check.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Windows
{
	public class WebDataEntrySecurityQuestionsWindow : BaseModalDialog
	{
        [Builder.Object] private readonly Entry txtQuestion1 = null;
        [Builder.Object] private readonly Entry txtQuestion2 = null;
        [Builder.Object] private readonly Entry txtQuestion3 = null;
        [Builder.Object] private readonly Entry txtQuestion4 = null;
        [Builder.Object] private readonly Entry txtQuestion5 = null;
        
        /// <summary>
        /// These fields are not autoconnected. Each one wraps the builder's answer entry together
        /// with the matching view button and is created in the constructor.
        /// </summary>
        private readonly PasswordEntry txtAnswer1;
        private readonly PasswordEntry txtAnswer2;
        private readonly PasswordEntry txtAnswer3;
        private readonly PasswordEntry txtAnswer4;
        private readonly PasswordEntry txtAnswer5;
        
        private readonly Connection connection;

        public WebDataEntrySecurityQuestionsWindow(Connection connection, bool isViewMode = false) : this(connection, isViewMode, BuilderHelper.CreateBuilder()) { }

        private WebDataEntrySecurityQuestionsWindow(Connection connection, bool isViewMode, Builder builder) : base(builder.GetRawOwnedObject("WebDataEntrySecurityQuestionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Each view button is wrapped here and the result discarded; the same buttons are
            // fetched again through GetObject below and passed to the answer entries.
            _ = new PasswordVisibilityButton(builder.GetRawOwnedObject("butView1"));
            _ = new PasswordVisibilityButton(builder.GetRawOwnedObject("butView2"));
            _ = new PasswordVisibilityButton(builder.GetRawOwnedObject("butView3"));
            _ = new PasswordVisibilityButton(builder.GetRawOwnedObject("butView4"));
            _ = new PasswordVisibilityButton(builder.GetRawOwnedObject("butView5"));

            // Answer N is paired with butViewN, and the connection being edited is handed to each
            // entry as TouchConnection.
            txtAnswer1 = new PasswordEntry(builder.GetRawOwnedObject("txtAnswer1"), builder.GetObject("butView1") as Button){TouchConnection = connection};
            txtAnswer2 = new PasswordEntry(builder.GetRawOwnedObject("txtAnswer2"), builder.GetObject("butView2") as Button){TouchConnection = connection};
            txtAnswer3 = new PasswordEntry(builder.GetRawOwnedObject("txtAnswer3"), builder.GetObject("butView3") as Button){TouchConnection = connection};
            txtAnswer4 = new PasswordEntry(builder.GetRawOwnedObject("txtAnswer4"), builder.GetObject("butView4") as Button){TouchConnection = connection};
            txtAnswer5 = new PasswordEntry(builder.GetRawOwnedObject("txtAnswer5"), builder.GetObject("butView5") as Button){TouchConnection = connection};

            this.connection = connection;
            txtQuestion1.Text = connection.DataEntry.SecurityQuestion1;
            txtQuestion2.Text = connection.DataEntry.SecurityQuestion2;
            txtQuestion3.Text = connection.DataEntry.SecurityQuestion3;
            txtQuestion4.Text = connection.DataEntry.SecurityQuestion4;
            txtQuestion5.Text = connection.DataEntry.SecurityQuestion5;
            // Answers are set through the wrapper's Password property, not through raw entry text.
            txtAnswer1.Password = connection.DataEntry.SecurityAnswer1;
            txtAnswer2.Password = connection.DataEntry.SecurityAnswer2;
            txtAnswer3.Password = connection.DataEntry.SecurityAnswer3;
            txtAnswer4.Password = connection.DataEntry.SecurityAnswer4;
            txtAnswer5.Password = connection.DataEntry.SecurityAnswer5;

            // View mode only turns off editing; if OnOk runs, it still writes back whatever the
            // fields hold.
            txtQuestion1.IsEditable = !isViewMode;
            txtQuestion2.IsEditable = !isViewMode;
            txtQuestion3.IsEditable = !isViewMode;
            txtQuestion4.IsEditable = !isViewMode;
            txtQuestion5.IsEditable = !isViewMode;

            txtAnswer1.IsEditable = !isViewMode;
            txtAnswer2.IsEditable = !isViewMode;
            txtAnswer3.IsEditable = !isViewMode;
            txtAnswer4.IsEditable = !isViewMode;
            txtAnswer5.IsEditable = !isViewMode;
        }

        /// <summary>
        /// There is no validation: empty or unchanged text is written as is, and all ten DataEntry
        /// fields are overwritten.
        /// </summary>
        void OnOk(object sender, EventArgs args)
        {
            connection.DataEntry.SecurityQuestion1 = txtQuestion1.Text;
            connection.DataEntry.SecurityQuestion2 = txtQuestion2.Text;
            connection.DataEntry.SecurityQuestion3 = txtQuestion3.Text;
            connection.DataEntry.SecurityQuestion4 = txtQuestion4.Text;
            connection.DataEntry.SecurityQuestion5 = txtQuestion5.Text;
            connection.DataEntry.SecurityAnswer1 = txtAnswer1.Password;
            connection.DataEntry.SecurityAnswer2 = txtAnswer2.Password;
            connection.DataEntry.SecurityAnswer3 = txtAnswer3.Password;
            connection.DataEntry.SecurityAnswer4 = txtAnswer4.Password;
            connection.DataEntry.SecurityAnswer5 = txtAnswer5.Password;
        }
	}
}
