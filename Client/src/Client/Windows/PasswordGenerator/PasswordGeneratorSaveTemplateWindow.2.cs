/*
 * A modal dialog that asks for a password generator template name in a single text entry. It
 * reports Ok or Cancel through Respond and then hides itself, leaving the entered name readable
 * through Value. Neither button checks the name.
 */
namespace Client.Windows.PasswordGenerator
{
    using System;
    using System.Drawing;
    using Gdk;
    using Gtk;

    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.DataSources.BlobStorages;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager;

    using Client.Helpers;
    using Client.Windows;

    public class PasswordGeneratorSaveTemplateWindow : BaseModalDialog
    {
        #region Builder widgets

        [Builder.Object] readonly Gtk.Image imgTemplate;
        [Builder.Object] readonly Gtk.Entry txtName;

        #endregion

        public PasswordGeneratorSaveTemplateWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must run before imgTemplate is used, because it fills the [Builder.Object]
        /// fields from the builder.
        /// </summary>
        PasswordGeneratorSaveTemplateWindow (Builder builder) : base(builder.GetRawOwnedObject ("PasswordGeneratorSaveTemplateWindow"))
		{
			builder.Autoconnect (this);
            BuilderHelper.Translate(this);

            this.imgTemplate.Pixbuf = ImageResources.ApplicationSmall;
        }

        /// <summary>
        /// Reads the entry's current text each time it is accessed, without trimming, so an
        /// untouched entry gives whatever text the builder set, for example an empty string.
        /// </summary>
        public string Value
        {
            get
            {
                return this.txtName.Text;
            }
        }

        void OnCancel (object sender, EventArgs args)
		{
            Respond(ResponseType.Cancel);
            Hide();
		}

		/// <summary>
		/// Accepts any name, including an empty one.
		/// </summary>
		void OnOk (object sender, EventArgs args)
		{
            Respond(ResponseType.Ok);
            Hide();
		}
    }
}
