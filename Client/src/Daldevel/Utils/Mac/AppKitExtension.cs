namespace Daldevel.Utils.Mac
{
    /// <summary>
    /// The views' message box under the name the macOS files use; AppKitUtils does the work.
    /// </summary>
    public static class AppKitExtension
    {
        public static void ShowMessage(string message)
        {
            AppKitUtils.ShowMessage(message);
        }
    }
}
