namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The macOS texts read by name. The texts are not in the first commit: as in the resource classes,
	/// a text's value is its own name.
	/// </summary>
	public class MacLocalization
	{
		public string Export => nameof(Export);

		public string ExportHtml => nameof(ExportHtml);
	}
}
