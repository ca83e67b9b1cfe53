/*
 * Builds a flow box entry that holds a button with an image and a title, loaded from the builder
 * definition. The constructor connects the widgets and then sets both values through write-only
 * properties. Clicked adds and removes handlers directly on the inner button's Clicked event.
 */
using Client.Helpers;
using Client.Utils;
using Gdk;
using Gtk;
using System;

namespace Client.Views
{
    public class FlowBoxChildButton : FlowBoxChild
    {
        [UI] private readonly Button button;
        [UI] private readonly Image img;
        [UI] private readonly Label lblTitle;


        public FlowBoxChildButton(Pixbuf image, string title) : this(image, title, BuilderHelper.CreateBuilder())
        {
        }

        private FlowBoxChildButton(Pixbuf image, string title, Builder builder) : base(builder.GetRawOwnedObject(nameof(FlowBoxChildButton)))
        {
            builder.Autoconnect(this);
            Image = image;
            Title = title;
        }


        /// <summary>
        /// Handlers are attached to the inner button itself, so the sender they receive is that
        /// button.
        /// </summary>
        public event EventHandler Clicked
        {
            add => button.Clicked += value;
            remove => button.Clicked -= value;
        }

        public Button Button => button;

        public Pixbuf Image
        {
            set => img.Pixbuf = value;
        }

        public string Title
        {
            set => lblTitle.Text = value;
        }
    }
}
