namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Stand-in: the password cipher of the exported session list is not known here, so no password is decrypted.
    /// Decrypt answers null, which VisionAppRdeImporter stores as an empty password (the user enters it again).
    /// </summary>
    public static class VisionApp2015Security
    {
        public static string Decrypt(string encryptedPassword)
        {
            return null;
        }
    }
}
