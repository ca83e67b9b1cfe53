/*
 * Wraps a native terminal widget from the EmbeddedTerminal library as a GTK widget and drives it
 * through P/Invoke calls. The native constructor returns two handles: one becomes the GTK widget
 * this class derives from, and the other is the terminal handle passed to every later native call.
 * Launch hands the executable, working directory and arguments to native code, which reports back
 * through OnReady with the child's pid. That pid is turned into a Process and announced through
 * ProcessStarted.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager.Qualifiers;
using Services.Helpers;
using Gtk;

namespace Client.Views.Controls.Terminals;

public class EmbeddedTerminal : Widget
{
	/// <summary>
	/// Layout must match the struct returned by embedded_terminal_new: terminal handle first, then
	/// widget handle.
	/// </summary>
	private struct EmbeddedTerminalT
	{
		public IntPtr terminal;
		public IntPtr widget;
	}

	public delegate void OnProcessStartedHandler(Process ps);

	private delegate void OnReadyHandler(IntPtr vteTerminal, int pid, IntPtr error, IntPtr data);

	private const string Lib = "EmbeddedTerminal";

	private readonly string executable;

	public Pango.FontDescription Font
	{
		// Each read wraps the native font pointer in a new FontDescription.
		get => new(embedded_terminal_get_font(VTEHandle));
		set => embedded_terminal_set_font(VTEHandle, value.Handle);
	}

	private IntPtr VTEHandle { get; }

	public Process TerminalProcess { get; private set; }

	public string WorkingDirectory { get; init; }

	public event OnProcessStartedHandler ProcessStarted;

	private event OnReadyHandler Ready;

	public EmbeddedTerminal(string executable = null) : this(embedded_terminal_new())
	{
		// A null or empty executable falls back to TerminalHelper.DefaultShell.
		this.executable = string.IsNullOrEmpty(executable) ? TerminalHelper.DefaultShell : executable;
		AddEvents((int)Gdk.EventMask.PointerMotionMask);
	}

	/// <summary>
	/// Passes the widget handle to the GTK base and keeps the terminal handle for the native calls.
	/// </summary>
	private EmbeddedTerminal(EmbeddedTerminalT terminalStruct) : base(terminalStruct.widget)
	{
		VTEHandle = terminalStruct.terminal;
	}

	public void Feed(string text)
	{
		embedded_terminal_feed(VTEHandle, text);
	}

	public void FeedChild(string text)
	{
		embedded_terminal_feed_child(VTEHandle, text);
	}

	public void Launch(string args = null)
	{
		// Storing the delegate in a field keeps it reachable, so the garbage collector cannot
		// reclaim it while native code still holds the callback.
		Ready = OnReady;
		embedded_terminal_launch(VTEHandle, executable, WorkingDirectory, args, Ready);
	}

	private string GetDefaultShell()
	{
		return get_default_shell();
	}

	private void OnReady(IntPtr vteTerminal, int pid, IntPtr error, IntPtr data)
	{
		// A pid of -1 leaves TerminalProcess null and raises no ProcessStarted.
		if (pid == -1)
		{
			return;
		}

		TerminalProcess = Process.GetProcessById(pid);
		ProcessStarted?.Invoke(TerminalProcess);
	}

	[DllImport(Lib)]
	private static extern IntPtr embedded_terminal_feed(IntPtr handle, string data);

	[DllImport(Lib)]
	private static extern IntPtr embedded_terminal_feed_child(IntPtr handle, string data);

	[DllImport(Lib)]
	private static extern IntPtr embedded_terminal_get_font(IntPtr handle);

	[DllImport(Lib)]
	private static extern void embedded_terminal_launch(IntPtr vteTerminal, string executable,
		string workingDirectory, string args, OnReadyHandler cb);

	[DllImport(Lib)]
	private static extern EmbeddedTerminalT embedded_terminal_new();

	[DllImport(Lib)]
	private static extern IntPtr embedded_terminal_set_font(IntPtr handle, IntPtr font);

	[DllImport(Lib)]
	private static extern string get_default_shell();
}
