// Stand-in for the WinForms types the code names: the dialog-result and message-box enumerations, and
// the Application, Clipboard, Cursor, IWin32Window, Keys and Timer names it imports. .NET 10 on Linux has no WinForms.
using System.Globalization;
using System.Reflection;

namespace System.Windows.Forms
{
	public enum DialogResult { None = 0, OK = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7, TryAgain = 10, Continue = 11 }
	public enum MessageBoxButtons { OK = 0, OKCancel = 1, AbortRetryIgnore = 2, YesNoCancel = 3, YesNo = 4, RetryCancel = 5 }
	public enum MessageBoxIcon { None = 0, Error = 16, Hand = Error, Stop = Error, Question = 32, Warning = 48, Exclamation = Warning, Information = 64, Asterisk = Information }
	public enum MessageBoxDefaultButton { Button1 = 0, Button2 = 256, Button3 = 512 }

	[Flags] public enum Keys { None = 0 }

	public static class Application
	{
		public static CultureInfo CurrentCulture { get => CultureInfo.CurrentCulture; set => CultureInfo.CurrentCulture = value; }
		public static string ProductVersion => Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "0.0.0.0";
	}

	/// <summary>A clipboard in this process's memory.</summary>
	public static class Clipboard
	{
		static string text;
		public static void SetText(string value) => text = value ?? throw new ArgumentNullException(nameof(value));
		public static string GetText() => text ?? "";
	}

	/// <summary>A window that owns a dialog: only its native handle.</summary>
	public interface IWin32Window
	{
		IntPtr Handle { get; }
	}

	public sealed class Cursor { }
	public static class Cursors { }

	public class Timer { }
}
