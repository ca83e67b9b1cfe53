namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The password template new passwords of the account follow.</summary>
    public class PamPasswordTemplateInfo
    {
        public PasswordTemplateMode Mode { get; set; }

        public string TemplateID { get; set; }
    }
}
