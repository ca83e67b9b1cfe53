namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The inventory report's script: a click on a section's title shows or hides the section's content.
    /// </summary>
    internal static class InventoryJavaScript
    {
        public const string Script = "<script type=\"text/javascript\">document.addEventListener('click', function (e) { var title = e.target.closest('.section-title'); if (title && title.nextElementSibling) title.nextElementSibling.hidden = !title.nextElementSibling.hidden; });</script>";
    }
}
