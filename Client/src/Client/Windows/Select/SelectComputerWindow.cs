using Client.Helpers;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Asks for the computer (host name or address) an entry connects to; Computer holds it after
    /// an Ok response.
    /// </summary>
    public class SelectComputerWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Entry txtComputer = null;

        public SelectComputerWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectComputerWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectComputerWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        /// <summary>The entered name, trimmed; empty when nothing was entered.</summary>
        public string Computer => this.txtComputer.Text?.Trim() ?? string.Empty;
    }
}
