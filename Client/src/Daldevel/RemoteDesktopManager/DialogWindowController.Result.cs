namespace Daldevel.RemoteDesktopManager
{
    public partial class DialogWindowController
    {
        /// <summary>
        /// The button that closed the dialog (None until one does).
        /// </summary>
        public System.Windows.Forms.DialogResult Result => dialogResult;
    }
}
