namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One release's post of the update feed: its title, its release notes (HTML) and its version.
    /// </summary>
    public class UpdatePost
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public UpdatePostDetail Detail { get; set; } = new UpdatePostDetail();
    }
}
