namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// Nib names the view controllers load by a UIStrings key; as in Resources, a name's value is its own name.
    /// </summary>
    public static class UIStrings
    {
        public static string frmBatchActionResult_UI => nameof(frmBatchActionResult_UI);
    }
}
