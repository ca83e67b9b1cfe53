namespace Daldevel.Protocols
{
    /// <summary>
    /// The GTK host (XtermContainer) of a new XtermPlayer.
    /// </summary>
    public class XtermPlayerContainer : XtermContainer
    {
        public XtermPlayerContainer() : base(new XtermPlayer())
        {
        }

        public new XtermPlayer Terminal => (XtermPlayer)base.Terminal;
    }
}
