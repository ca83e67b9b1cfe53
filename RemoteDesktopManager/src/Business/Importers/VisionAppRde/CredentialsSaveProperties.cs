namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The block of a stored credential; Password is encrypted. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class CredentialsSaveProperties
    {
        public string Username { get; set; }
        public string Domain { get; set; }
        public string Password { get; set; }
        public bool AlwaysPromptForPassword { get; set; }
    }
}
