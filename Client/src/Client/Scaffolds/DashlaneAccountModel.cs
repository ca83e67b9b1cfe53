/*
 * Wraps a Dashlane account in an NSObject so that its text fields can be read under the
 * Objective-C keys given by each Export attribute. Every exported getter maps the wrapped account
 * to one of three results: null when no account is held, an empty string when the field is null,
 * otherwise the field's own value. The account is fixed at construction and cannot be replaced
 * afterwards.
 */
namespace Client.Scaffolds
{
    using Daldevel.RemoteDesktopManager.Business.PasswordManagers;
    using Foundation;
    using System;
    using System.ComponentModel;
    using DashlaneAccount = PasswordManagerAccess.Dashlane.Account;

    public class DashlaneAccountModel : NSObject
    {
        /// <summary>
        /// Backing delegate for PropertyChanged; the explicit add and remove accessors combine
        /// handlers into this field.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedEvent;
        private DashlaneAccount dashlaneAccount;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.PropertyChangedEvent += value; }
            remove { this.PropertyChangedEvent -= value; }
        }

        protected void OnPropertyChanged(string name)
        {
            // The delegate is null while nobody is subscribed, so invoking it unguarded would
            // throw.
            if (this.PropertyChangedEvent != null)
                this.PropertyChangedEvent(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Builds a new empty account, so on this path no exported getter returns null.
        /// </summary>
        public DashlaneAccountModel(IntPtr handle) : base(handle)
        {
            this.dashlaneAccount = new DashlaneAccount();
        }

        /// <summary>
        /// Stores the argument as given; passing null makes every exported getter return null.
        /// </summary>
        public DashlaneAccountModel(DashlaneAccount dashlaneAccount) : base()
        {
            this.dashlaneAccount = dashlaneAccount;
        }

        [Export("id")]
        public string Id
        {
            // With no account this gives null; with an account whose Id is null it gives ""; with
            // Id "a1" it gives "a1".
            get { return this.dashlaneAccount == null ? null : this.dashlaneAccount.Id == null ? string.Empty : this.dashlaneAccount.Id; }
        }

        [Export("name")]
        public string Name
        {
            get { return this.dashlaneAccount == null ? null : this.dashlaneAccount.Name == null ? string.Empty : this.dashlaneAccount.Name; }
        }

        [Export("note")]
        public string Note
        {
            get { return this.dashlaneAccount == null ? null : this.dashlaneAccount.Note == null ? string.Empty : this.dashlaneAccount.Note; }
        }

        [Export("password")]
        public string Password
        {
            get { return this.dashlaneAccount == null ? null : this.dashlaneAccount.Password == null ? string.Empty : this.dashlaneAccount.Password; }
        }

        [Export("url")]
        public string Url
        {
            get { return this.dashlaneAccount == null ? null : this.dashlaneAccount.Url == null ? string.Empty : this.dashlaneAccount.Url; }
        }

        [Export("username")]
        public string Username
        {
            get { return this.dashlaneAccount == null ? null : this.dashlaneAccount.Username == null ? string.Empty : this.dashlaneAccount.Username; }
        }

        /// <summary>
        /// Returns the stored reference itself, which is null if the second constructor was given
        /// null.
        /// </summary>
        public DashlaneAccount DashlaneAccount
        {
            get { return this.dashlaneAccount; }
        }
    }
}
