/*
 * Shows and edits the five security questions and answers of a connection's data entry in a modal
 * dialog. The constructor wraps each answer widget in a PasswordEntry paired with its view button.
 * It then copies the questions and answers from connection.DataEntry into the widgets and makes
 * all ten fields read-only in view mode. OnOk writes all ten values back onto the same DataEntry,
 * and it calls neither Respond nor Hide itself.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using Builder = Gtk.Builder;

namespace Client.Windows
{
    public class WebDataEntrySecurityQuestionsWindow : BaseModalDialog
    {
#pragma warning disable CS0649
        [Builder.ObjectAttribute] private readonly Entry txtQuestion1;
        [Builder.ObjectAttribute] private readonly Entry txtQuestion2;
        [Builder.ObjectAttribute] private readonly Entry txtQuestion3;
        [Builder.ObjectAttribute] private readonly Entry txtQuestion4;
        [Builder.ObjectAttribute] private readonly Entry txtQuestion5;
        
        /// <summary>
        /// These are built by hand in the constructor rather than by Autoconnect, so they carry no
        /// builder attribute.
        /// </summary>
        private readonly PasswordEntry txtAnswer1;
        private readonly PasswordEntry txtAnswer2;
        private readonly PasswordEntry txtAnswer3;
        private readonly PasswordEntry txtAnswer4;
        private readonly PasswordEntry txtAnswer5;
#pragma warning disable CS0169

        /// <summary>
        /// Shared by all five answer fields through TouchConnection, and written to by OnOk.
        /// </summary>
        private readonly Connection connection;

        public WebDataEntrySecurityQuestionsWindow(Connection connection, bool isViewMode = false) : 
            this(connection, isViewMode, BuilderHelper.CreateBuilder())
        {
        }

        private WebDataEntrySecurityQuestionsWindow(Connection connection, bool isViewMode, Builder builder) :
            base(builder.GetRawOwnedObject(nameof(WebDataEntrySecurityQuestionsWindow))) 
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            // Each view button gets one wrapper, and the wrapper is not kept in a field.
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butView1"));
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butView2"));
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butView3"));
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butView4"));
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butView5"));
            
            // this.connection is assigned here, before the answer fields are built, so
            // TouchConnection receives the real connection for all five answer fields.
            this.connection = connection;
            // Each answer pairs the entry txtAnswerN with the button butViewN. The button is
            // fetched with GetObject and an as-cast, so an object that is missing or is not a
            // Button gives null.
            txtAnswer1 = new PasswordEntry(
                builder.GetRawOwnedObject("txtAnswer1"), builder.GetObject("butView1") as Button)
            {
                TouchConnection = this.connection,
            };
            
            txtAnswer2 = new PasswordEntry(
                builder.GetRawOwnedObject("txtAnswer2"), builder.GetObject("butView2") as Button)
            {
                TouchConnection = this.connection,
            };
            
            txtAnswer3 = new PasswordEntry(
                builder.GetRawOwnedObject("txtAnswer3"), builder.GetObject("butView3") as Button)
            {
                TouchConnection = this.connection,
            };
            
            txtAnswer4 = new PasswordEntry(
                builder.GetRawOwnedObject("txtAnswer4"), builder.GetObject("butView4") as Button)
            {
                TouchConnection = this.connection,
            };
            
            txtAnswer5 = new PasswordEntry(
                builder.GetRawOwnedObject("txtAnswer5"), builder.GetObject("butView5") as Button)
            {
                TouchConnection = this.connection,
            };
            
            this.connection = connection;

            // connection and its DataEntry must be non-null here, as they are dereferenced without
            // a check.
            txtQuestion1.Text = connection.DataEntry.SecurityQuestion1;
            txtQuestion2.Text = connection.DataEntry.SecurityQuestion2;
            txtQuestion3.Text = connection.DataEntry.SecurityQuestion3;
            txtQuestion4.Text = connection.DataEntry.SecurityQuestion4;
            txtQuestion5.Text = connection.DataEntry.SecurityQuestion5;
            
            txtAnswer1.Password = connection.DataEntry.SecurityAnswer1;
            txtAnswer2.Password = connection.DataEntry.SecurityAnswer2;
            txtAnswer3.Password = connection.DataEntry.SecurityAnswer3;
            txtAnswer4.Password = connection.DataEntry.SecurityAnswer4;
            txtAnswer5.Password = connection.DataEntry.SecurityAnswer5;
            
            // View mode only blocks typing. If OnOk runs, it still writes the unchanged values
            // back.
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
        /// Copies the questions first, then the answers, straight onto connection.DataEntry, so the
        /// edits take effect on that object at once.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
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
