namespace Daldevel.Protocols
{
    /// <summary>
    /// The GTK host (XtermContainer) of a new XtermSsh.
    /// </summary>
    public class XtermSshContainer : XtermContainer
    {
        public XtermSshContainer() : base(new XtermSsh())
        {
        }

        public new XtermSsh Terminal => (XtermSsh)base.Terminal;
    }
}
