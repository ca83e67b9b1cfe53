/*
 * Shows text in a TextView loaded from a builder, taken either from a plain string or from RTF
 * bytes converted to plain text. Both public constructors chain to the private one, which builds
 * the widgets, binds txtView through Autoconnect and translates the UI before LoadText runs.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using System;

namespace Client.Views.Embedded
{
    public class EmbeddedTextView : BaseEmbeddedView
    {

        [Builder.Object]
        private readonly TextView txtView;

        public EmbeddedTextView(EmbeddedConnectionResult embeddedConnectionResult,string text):this(embeddedConnectionResult ,BuilderHelper.CreateBuilder())
        {
            LoadText(text);
        }

        public EmbeddedTextView(EmbeddedConnectionResult embeddedConnectionResult, byte[] rtf) : this(embeddedConnectionResult, BuilderHelper.CreateBuilder())
        {
            try
            {
                LoadText(RtfHelper.ToText(StringUtils.FromBytes(rtf)));
            }
            catch (Exception exception)
            {
                // A failed RTF conversion is logged at debug level with no message to the user,
                // and no text is loaded.
                LogManager.LogDebug(exception, showErrorMessage: false, showDebugMessage: true);
            }
        }

        private EmbeddedTextView(EmbeddedConnectionResult embeddedConnectionResult, Builder builder) :
            base(embeddedConnectionResult, builder.GetRawOwnedObject(nameof(EmbeddedTextView)))
        {
            builder.Autoconnect(this);
            this.Translate();
        }

        private void LoadText(string text)
        {
            // Windows line endings become single newlines, so "a\r\nb" shows as two lines with no
            // stray carriage return. A null text throws here.
            txtView.Buffer.Text = text.Replace("\r\n", "\n");
        }

    }
}
