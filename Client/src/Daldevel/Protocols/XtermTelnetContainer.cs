namespace Daldevel.Protocols
{
    /// <summary>
    /// The GTK host (XtermContainer) of a new XtermTelnet.
    /// </summary>
    public class XtermTelnetContainer : XtermContainer
    {
        public XtermTelnetContainer() : base(new XtermTelnet())
        {
        }

        public new XtermTelnet Terminal => (XtermTelnet)base.Terminal;
    }
}
