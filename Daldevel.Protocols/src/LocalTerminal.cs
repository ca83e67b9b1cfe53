/*
 * Runs a local program under a pseudo-terminal and connects its input and output to a
 * Core.Terminal. Connect initializes the terminal and calls StartProcess, which reads the
 * directory, environment and command from upper settings, copies them into malloc'd UTF-8 strings
 * and calls forkpty. The child changes directory, sets the variables and execs the program, while
 * the parent frees the buffers and keeps the pid and master descriptor. PerformSessionAsync then
 * gives the terminal a write stream and SizeCallback, and reads program output until end of file
 * or cancellation. masterSafeHandle is shared between the session and SizeCallback, and Disconnect
 * signals the child and cancels upper.Graceful.
 */
using Microsoft.Win32.SafeHandles;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Daldevel.Protocols;

internal class LocalTerminal
{
	private const int SIGHUP = 1;
	private const int SIGTERM = 15;
	private const nuint TIOCSWINSZ = (nuint)0x80087467;
	private const ulong TIOCSCTTY = 0x20007484;

	/// <summary>
	/// Four 16-bit fields in order, passed by reference to forkpty and ioctl. Only rows and columns
	/// are set here, so the pixel fields stay zero.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	private struct Winsize
	{
		public ushort ws_row;
		public ushort ws_col;
		public ushort ws_xpixel;
		public ushort ws_ypixel;
	}

	[DllImport("libc", EntryPoint = "chdir")]
	private static extern unsafe int chdir(byte* path);

	[DllImport("libc", EntryPoint = "execvp")]
	private static extern unsafe int execvp(byte* file, byte** argv);

	[DllImport("libc", EntryPoint = "_exit", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void _exit(int status);

	[DllImport("libc", SetLastError = true)]
	private static extern int forkpty(out int master, nint name, nint termp, ref Winsize winp);

	[DllImport("libc", EntryPoint = "free")]
	private static extern unsafe void free(byte* count);

	[DllImport("/usr/lib/system/libsystem_kernel.dylib", EntryPoint = "__ioctl", SetLastError = true)]
	private static extern int ioctl(int fd, nuint request, ref Winsize winsize);

	[DllImport("libc", SetLastError = true)]
	private static extern int kill(int pid, int sig);

	[DllImport("libc", EntryPoint = "malloc")]
	private static extern unsafe byte* malloc(int count);

	[DllImport("libc", EntryPoint = "setenv", SetLastError = true)]
	private static extern unsafe int setenv(byte* name, byte* value, int overwrite);

	/// <summary>
	/// Returns a NUL-terminated copy that the caller must free. For example, "ls" encodes to 2
	/// bytes, so 3 bytes are allocated and the last one is 0.
	/// </summary>
	private static unsafe byte* AllocNativeString(string s)
	{
		var bytes = System.Text.Encoding.UTF8.GetBytes(s);
		var buf = malloc(bytes.Length + 1);
		if (buf == null) {
			throw new OutOfMemoryException();
		}
		bytes.AsSpan().CopyTo(new Span<byte>(buf, bytes.Length));
		buf[bytes.Length] = 0;
        return buf;
	}

	/// <summary>
	/// The pointer slots are uninitialized. Callers fill every slot and put null in the last one as
	/// the terminator.
	/// </summary>
	private static unsafe byte** AllocNativeStringArray(int count)
	{
		var buf = malloc(count * sizeof(byte*));
		if (buf == null) {
			throw new OutOfMemoryException();
		}
		return (byte**)buf;
	}

	/// <summary>
	/// Null whenever no session is running. SizeCallback checks this field before it calls ioctl.
	/// </summary>
	private SafeFileHandle? masterSafeHandle;
	private int pid;
	private readonly Core.Terminal terminal;
	private readonly Core.Upper upper;

	public LocalTerminal(Core.Terminal pTerminal, Core.Upper pUpper)
	{
		upper = pUpper;
		terminal = pTerminal;
	}

	public void Connect()
	{
		try {
			terminal.Init();
			var (p, master) = StartProcess();
			pid = p;

			var masterPty = master;
			// Connect returns once the child exists, and reading continues on the thread pool.
			// Failures before this point are reported through the catch below.
			_ = Task.Run(() => PerformSessionAsync(masterPty));

		} catch (Exception ex) {
			upper.SendResult(ex);
			upper.LogMessage(ex.Message);
			upper.Disconnected();
		}
	}

	public void Disconnect()
	{
		// Resetting pid to 0 keeps a second Disconnect call from signalling again.
		if (pid > 0) {
			kill(pid, SIGHUP);
			kill(pid, SIGTERM);
			pid = 0;
		}
		upper.Graceful.Cancel();
	}

	private async Task PerformSessionAsync(int masterPty)
	{
		try {
			// ownsHandle is true, so disposing this handle closes the master descriptor under both
			// FileStreams.
			masterSafeHandle = new SafeFileHandle(masterPty, true);
			terminal.SetServer(
				new FileStream(masterSafeHandle, FileAccess.Write),
				SizeCallback);

			await StreamerTaskAsync(new FileStream(masterSafeHandle, FileAccess.Read));
		} catch (Exception ex) {
			upper.LogMessage(ex.Message);
			upper.SendResult(ex);
			await upper.Cancel.CancelAsync();
		} finally {
			// The terminal is detached before Disconnected is reported. After the handle is
			// nulled, later resize calls return without doing anything.
			terminal.SetServer(null, null);
			upper.Disconnected();
			masterSafeHandle?.Dispose();
			masterSafeHandle = null;
		}
	}

	private void SizeCallback(int width, int height)
	{
		var fd = (int)(masterSafeHandle?.DangerousGetHandle() ?? -1);
		if (fd == -1) {
            return;
		}
		// Height and width are truncated to ushort.
		Winsize winsize = new Winsize() { ws_row = (ushort)height, ws_col = (ushort)width };
		ioctl(fd, TIOCSWINSZ, ref winsize);
	}
	private unsafe (int, int) StartProcess() 
	{
		var directory = upper.String(65);
		if (String.IsNullOrEmpty(directory)) {
			directory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
		}

		var variables = new Dictionary<string, string>();
		var variablesData = upper.String(62);
		// Lines are split on CRLF and read as name=value. "A=b=c" splits into three parts and is
		// skipped. A repeated name makes Dictionary.Add throw, which reaches Connect's catch.
		if (string.IsNullOrEmpty(variablesData) == false) {
			var parts = variablesData.Split("\r\n");
			foreach (var part in parts) {
			    string[] p = part.Split("=");
			    if (p.Length == 2)
			        variables.Add(p[0], p[1]);
            }
		}

		var process = upper.String(53);
        if (string.IsNullOrEmpty(process)) {
			process = "/bin/zsh";
		}
		var processWithArgs = Core.Helper.SplitCommandLine(process);

		var winSize = new Winsize() { ws_row = (ushort)terminal.InitialSize.H, ws_col = (ushort)terminal.InitialSize.W };
		var utf8CurrentDirectory = AllocNativeString(directory);
		// execvp gets the configured name as the file to run, while argv[0] holds its file name
		// alone.
		var utf8File = AllocNativeString(processWithArgs[0]);
		processWithArgs[0] = Path.GetFileName(processWithArgs[0]);
		var utf8CommandLineArgsArray = AllocNativeStringArray(processWithArgs.Count + 1);
		for (var i = 0; i < processWithArgs.Count; ++i) {
			utf8CommandLineArgsArray[i] = AllocNativeString(processWithArgs[i]);
		}
		utf8CommandLineArgsArray[processWithArgs.Count] = null;
		// Names and values alternate in pairs, followed by one null entry. The child's loop stops
		// when it reaches that null name.
		var variablesArray = AllocNativeStringArray((variables.Count * 2) + 1);
		for(var i = 0; i < variables.Count; ++i) {
			variablesArray[i * 2] = AllocNativeString(variables.ElementAt(i).Key);
			variablesArray[i * 2 + 1] = AllocNativeString(variables.ElementAt(i).Value);
		}
		variablesArray[variables.Count * 2] = null;
		// forkpty returns 0 in the child, the child's pid in the parent, and a negative value on
		// failure.
		int pid = forkpty(out int master, IntPtr.Zero, IntPtr.Zero, ref winSize);
		// The child makes only native calls here. If execvp returns, _exit ends the child with
		// status -1 instead of letting it continue in the parent's code.
		if (pid == 0) {
			chdir(utf8CurrentDirectory);
			var i = 0;
			while (true) {
				var name = (byte*)variablesArray[i * 2];
				if (name == null) {
					break;
				}
				var value = (byte*)variablesArray[i * 2 + 1];
				setenv(name, value, 1);
				++i;
			}
            execvp(utf8File, utf8CommandLineArgsArray);
			_exit(-1);
		}
		// The parent frees every buffer whether forkpty succeeded or failed. The child already has
		// its own copy of this memory from the fork.
		try {
			if (pid < 0) {
				throw new Win32Exception(Marshal.GetLastPInvokeError());
			}
		    return (pid, master);
		} finally {
			free(utf8CurrentDirectory);
			free(utf8File);
			for (var i = 0; i < variables.Count; ++i) {
				free((byte*)variablesArray[i * 2]);
				free((byte*)variablesArray[i * 2 + 1]);
			}
			free((byte*)variablesArray);
			for (var i = 0; i < processWithArgs.Count; ++i) {
				free((byte*)utf8CommandLineArgsArray[i]);
			}
			free((byte*)utf8CommandLineArgsArray);
		}
	}

	/// <summary>
	/// ParseData reports how many buffered bytes it consumed, and only those are removed from the
	/// front. For example, after reading 100 bytes with 97 parsed, 3 bytes stay for the next read.
	/// A read of zero bytes means end of file.
	/// </summary>
	private async Task StreamerTaskAsync(Stream stream)
	{
		try {
			var buffer = new Core.WorkBuffer(4000);
			while (upper.Combined.IsCancellationRequested == false) {
				var memory = buffer.AvailableMemory();
				var amount = await stream.ReadAsync(memory, upper.Combined.Token);
				if (amount == 0) {
					break;
				}
				buffer.AvailableCommit(amount);
				var amountProcessed = terminal.ParseData(buffer);
				buffer.Delete(0, amountProcessed);
			}
		} catch (OperationCanceledException) {
			// Cancellation is rethrown only when upper.Cancel was requested. Otherwise the loop
			// ends quietly.
			if (upper.Cancel.IsCancellationRequested)
				throw;
		}
		finally {
			await stream.DisposeAsync();
		}
	}
}
