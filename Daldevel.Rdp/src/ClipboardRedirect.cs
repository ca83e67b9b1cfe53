/*
 * Declares the kinds of clipboard operation and the delegate shapes used for clipboard
 * redirection: before-copy handlers that return a bool, a failure handler, and a conversion from
 * native data to a ClipboardBuffer.
 */
namespace Daldevel.Rdp
{
	public enum ClipboardOperation
	{
		ClientCopy,
		ServerCopy,
		ClientPaste,
		ServerPaste,
	}
}

namespace Daldevel.Rdp.Native
{
	public delegate bool BeforeClientCopyEventHandler();

	public delegate bool BeforeServerCopyEventHandler();

	public delegate void ClipboardOperationFailedEventHandler(object sender, ClipboardFailureEventArgs e);

	internal delegate ClipboardBuffer ConversionFunction(uint from, IntPtr pSrcData, uint size);
}
