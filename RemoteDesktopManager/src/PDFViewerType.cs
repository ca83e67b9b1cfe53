/*
 * PDF viewer choices numbered 0 to 9, with Default as the zero value.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum PDFViewerType
	{
		Default,
		AcrobatReader,
		PDFXViewer,
		PDFXViewerPro,
		EmbeddedFireFox,
		Native,
		BuiltIn,
		Embedded,
		External,
		Remote,
	}
}
