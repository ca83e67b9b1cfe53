using Client;
using Client.Scaffolds;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class PasswordGeneratorViewController
    {
        /// <summary>
        /// enableOKCancel offers Select and Close (the caller takes the password back), else Close alone;
        /// passwordComplexity is the entry's security (null for none); showSharedOption lets a new template be
        /// saved as shared.
        /// </summary>
        public PasswordGeneratorViewController(bool enableOKCancel, SecurityConnectionModel passwordComplexity, bool showSharedOption) : base("PasswordGeneratorView", NSBundle.MainBundle)
        {
            this.enableOKCancel = enableOKCancel;
            this.passwordComplexity = passwordComplexity;
            this.showSharedOption = showSharedOption;
            passwordListModel = new SimpleArrayModel();
        }
    }
}
