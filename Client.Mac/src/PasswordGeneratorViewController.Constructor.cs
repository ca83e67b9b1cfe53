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
        /// saved as shared. The model starts as the generator's own settings.
        /// </summary>
        public PasswordGeneratorViewController(bool enableOKCancel, SecurityConnectionModel passwordComplexity, bool showSharedOption) : base("PasswordGeneratorView", NSBundle.MainBundle)
        {
            this.enableOKCancel = enableOKCancel;
            this.passwordComplexity = passwordComplexity;
            this.showSharedOption = showSharedOption;
            passwordListModel = new SimpleArrayModel();
            // The generator's own settings until a template is chosen (SetPasswordTemplateModel replaces a model
            // only once there is one).
            model = new PasswordConfigurationModel(Managers.OptionManager.Options.PasswordGenerator);
        }
    }
}
