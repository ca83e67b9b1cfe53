using System.Windows.Forms;
using Gtk;

namespace Client.Windows
{
	/// <summary>
	/// The GTK response a modal dialog ends its Run with, for the result its view model closed it with
	/// (AvaloniaDialog.CloseDialog).
	/// </summary>
	public static class DialogResultResponseExtensions
	{
		public static ResponseType ToResponseType(this DialogResult dialogResult)
		{
			switch (dialogResult)
			{
				case DialogResult.OK:
					return ResponseType.Ok;
				case DialogResult.Yes:
					return ResponseType.Yes;
				case DialogResult.No:
					return ResponseType.No;
				case DialogResult.Cancel:
					return ResponseType.Cancel;
				case DialogResult.Abort:
					return ResponseType.Reject;
				case DialogResult.Retry:
				case DialogResult.Ignore:
					return ResponseType.Accept;
				default:
					return ResponseType.None;
			}
		}
	}
}
