/*
 * Hosts a terminal emulator in an AppKit view. SkiaSharp draws the screen, and keyboard,
 * input-method, mouse, wheel, scroller and clipboard actions go to a Terminal that shares one
 * TerminalBuffer with this view. New data enters through OnNewData, which is throttled to
 * ActualizeData; that method locks the buffer, moves the viewed line, keeps selections in step
 * with trimmed backscroll, refills the cached TerminalScreen rows through FillScreen and asks for
 * a redraw, and DoPaintSurface then paints backgrounds, selection, text and cursor from that
 * cache. Reads of the buffer happen under lock(buffer), and System.Timers callbacks return to the
 * main thread through PlatformBeginInvoke before they touch view state. The constructors run
 * PlatformInit, CommonInit and GraphicsInit in that order, and terminalColors stays all zero until
 * Reconfig runs PlatformApplyColors. SetupXterm copies the terminal-related settings into the
 * Upper object returned by the subclass's CreateUpper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using AppKit;
using CoreGraphics;
using Daldevel.Protocols;
using Daldevel.Protocols.Core;
using Foundation;
using ObjCRuntime;
using SkiaSharp;
using SkiaSharp.Views.Mac;
using Timer = System.Timers.Timer;

namespace Daldevel.Protocols
{
	/// <summary>
	/// Abstract view: a subclass supplies CreateUpper, and the INSTextInput members below carry
	/// input-method composition through markedText and SetFloatingText before committed text
	/// reaches the terminal.
	/// </summary>
	public abstract class Xterm: SKCanvasView, INSTextInput
	{
		/// <summary>
		/// Family used when MatchFont finds no matching family or the style lookup returns null;
		/// PlatformInit also sets it as the first FontName.
		/// </summary>
		private const string DEFAULT_FONT = "Menlo";

		/// <summary>
		/// Created in CommonInit over the shared buffer and upper; key presses, pastes, mouse
		/// reports and command sequences are all forwarded to it.
		/// </summary>
		internal Terminal terminal;

		/// <summary>
		/// Margin in points between the view edge and the cell grid on each side; mouse mapping,
		/// cursor placement, invalidation rectangles and the canvas translation in DoPaintSurface
		/// all subtract or add it.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Pad { get; set; } = 2;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool TextAntialiasing { get; set; } = true;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool TextSubpixel { get; set; } = true;

		/// <summary>
		/// First exception passed to RecordCallbackException; later ones are ignored so the
		/// earliest cause survives.
		/// </summary>
		protected Exception callbackException;

		/// <summary>
		/// Bold variant of normalFont, rebuilt in PlatformCopyToClipboard and used only for spans
		/// copied as rich text.
		/// </summary>
		NSFont boldFont;

		/// <summary>
		/// Empty scroller that fills the bottom-right square while both the horizontal and vertical
		/// scrollers are shown; created and removed together with hscroll.
		/// </summary>
		NSScroller corner;
		/// <summary>
		/// Observer tokens for the window's key notifications; ViewDidMoveToWindow removes the old
		/// ones before registering with a new window, so no observer stays tied to a previous
		/// window.
		/// </summary>
		NSObject didBecomeKeyNotification;
		NSObject didResignKeyNotification;
		NSScroller hscroll;
		/// <summary>
		/// Count of key presses not yet released: KeyDown adds one for each non-repeat event and
		/// KeyUp subtracts one for each release.
		/// </summary>
		int isKeyDown;
		/// <summary>
		/// Timestamp of the last coarse wheel event; a gap of more than one second starts a new
		/// scale measurement in ScrollWheel.
		/// </summary>
		double lastScrollTime;
		/// <summary>
		/// Attributed newline appended by PlatformCopyToClipboard for every width-zero span, which
		/// marks a line end.
		/// </summary>
		NSAttributedString lineFeed;
		/// <summary>
		/// Pinch amount not yet turned into whole font steps; MagnifyWithEvent carries the
		/// fractional rest from one event to the next.
		/// </summary>
		float magnificationAmount;
		/// <summary>
		/// Current composition text from the input method; set to empty in PlatformInit and cleared
		/// when text is committed, so it is never null during normal use.
		/// </summary>
		string markedText;
		/// <summary>
		/// Context menu returned by MenuForEvent for right clicks; LocalizeContextMenu replaces it
		/// with translated titles.
		/// </summary>
		NSMenu menu;
		/// <summary>
		/// Static, so one middle-button paste buffer is shared by every Xterm in the process;
		/// OtherMouseDown fills it from the current selection and pastes it.
		/// </summary>
		static string middleButtonBuffer;
		/// <summary>
		/// Base attributes (font and paragraph style) that DictionaryFromSpan copies before adding
		/// the span's colors, underline and weight.
		/// </summary>
		NSDictionary newLineAttributes;
		NSFont normalFont;
		NSMutableParagraphStyle paragraphStyle;
		/// <summary>
		/// Divisor applied to coarse wheel deltas, measured from the first event of each burst so
		/// one notch becomes one line.
		/// </summary>
		float scrollScale;
		/// <summary>
		/// Width of a regular legacy scroller; this much is kept free at the right edge, and at the
		/// bottom while hscroll exists, outside the cell area.
		/// </summary>
		NFloat scrollerWidth;
		NSTrackingArea trackingArea;
		NSScroller vscroll;

		/// <summary>
		/// Raised from OnNewData only while the view is not focused, so a host can flag background
		/// output.
		/// </summary>
		public event EventHandler Activity;
		public event EventHandler Bell;
		public event TextChangeHandler IconName;
		public event LogEventHandler Log;
		public event LogOverwriteEventHandler LogOverwrite;
		public event MultilineWarningHandler MultilineWarning;
		public event EventHandler NewRecordData;
		public event EventHandler SequenceComplete;
		public event SizeChangeHandler SizeChange;
		public event EventHandler<UrlClickedEventArgs> UrlClicked;
		public event TextChangeHandler WindowTitle;

		/// <summary>
		/// The three constructors share one init order: PlatformInit sets FontName, CommonInit
		/// creates upper and terminal, and GraphicsInit then matches a font from FontName and
		/// measures cells.
		/// </summary>
		public Xterm(IntPtr handle) : base(handle)
		{
			PlatformInit();
			CommonInit();
			GraphicsInit();
		}

		public Xterm(CGRect frameRect) : base(frameRect)
		{
			PlatformInit();
			CommonInit();
			GraphicsInit();
		}

		public Xterm()
		{
			PlatformInit();
			CommonInit();
			GraphicsInit();
		}

		/// <summary>
		/// Finalizer path; passes false to Dispose as in the standard dispose pattern.
		/// </summary>
		~Xterm()
		{
			Dispose(false);
		}
		
		#region Public Methods

		/// <summary>
		/// Number of cells visible in the view, which differs from the terminal's own size in
		/// fixed, fit and player modes.
		/// </summary>
		public CellCount ActualCellCount
		{
			get { return viewCellCount; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AgentForwarding { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AgentSocket { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Answerback { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ApplicationCursorKeys { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ApplicationKeypad { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BaudRate { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AutoWrapMode { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BackscrollMax { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool BackspaceIsDelete { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BoldText BoldText { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TriState BracketedPaste { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string CertificateData { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string CodePage { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Compression { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CultureInfo Culture { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CursorBlink { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CursorBlinkRate { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CursorType CursorType { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DataBitCount { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DisableControlWheel { get; set; }

		/// <summary>
		/// Reads the last exception held by upper; null when it holds none.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Exception DisconnectionCause { get { return upper.LastException; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DoubleClickDelimiters
		{
			get
			{
				return wordDelimiterString;
			}

			// The buffer receives the delimiters under its lock, so the next double-click word
			// selection in SelectWord uses them.
			set
			{
				wordDelimiterString = value;

				lock (buffer)
				{
					buffer.SetDelimiters(wordDelimiterString);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CRImpliesLF { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Collections.Generic.Dictionary<string, string> Env { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ExpectedPasswordPrompt { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ExpectedUserPrompt { get; set; }
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ExecuteInteractive { get; set; } = true;
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Timeout { get; set; } = 300;

		/// <summary>
		/// Fixed terminal size in cells; a zero or negative dimension turns it off and
		/// GetResizeMode falls back to Normal.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CellCount FixedSize
		{
			get
			{
				return fixedCellCount;
			}

			set
			{
				// A player's size comes from the recording, so assignments are ignored.
				if (isPlayer)
				{
					return;
				}

				fixedCellCount = value;

				// Only a size with both dimensions positive resizes anything; for example (10000,
				// 50) becomes 6000 columns by 50 rows in buffer and terminal.
				if (value.W > 0 && value.H > 0)
				{
					fixedCellCount.W = Clamp(fixedCellCount.W, 1, MAX_COLUMN_COUNT);
					fixedCellCount.H = Clamp(fixedCellCount.H, 1, MAX_ROW_COUNT);
					buffer.SetSize(fixedCellCount.W, fixedCellCount.H);
					terminal.SetSize(fixedCellCount.W, fixedCellCount.H);
					terminalCellCount = value;
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FixedSizeOption FixedSizeOption { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SerialFlowControl FlowControl { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public KeyType FunctionKeys { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool GssapiAuthentication { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool GssapiDelegation { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string GssapiServerName { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string HomeDirectory { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Host { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IgnoreSubstituteCharacter { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool InterceptCtrlV { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool InteractiveAuthOnTerminal { get; set; }
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public NetworkFamilyHint InternetProtocol { get; set; }
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsAnonymous { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsRecording { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SshJump[] Jumps { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TerminalKeyMap[] KeyMaps { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SecretString KeyFilePassword { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string KeyData { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string KeyFilePath { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool LFImpliesCR { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TriState LocalEcho { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LogFileName { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool LogToTerminal { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MinimumDiffieHellmanSize { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool NoApplicationKeys { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool NoDestructiveBackspace { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SerialParity Parity { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SecretString Password { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PlaybackPath { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool PlayerFit { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PlayerMaxIdle { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public long PlayerTotalTime { get; protected set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Port { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PasteDelay { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PasteLineCount { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PingInterval { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PingText { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SecretString Pin { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PreConnectionBlob { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool PreserveFormatingOnCopy { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ProxyConnectCommand { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ProxyExclusion { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ProxyHost { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ProxyIncludeLocal { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SecretString ProxyPassword { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ProxyPort { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ProxyResolveHint ProxyResolveHint { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ProxyType ProxyType { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ProxyUser { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string RemoteCommand { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool RemoteMonitoring { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RemoteMonitoringInterval { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RecordingFormat RecordingFormat { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string RecordPath { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public long RecordTime { get; protected set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ResetScrollOnDisplay { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ResetScrollOnKey { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool RXVTHomeEnd { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SshAlgorithms SelectedAlgorithms { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SelectionType SelectionType { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SendTelnetNewLine { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CompletionCode SequenceResult { get; protected set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string SerialLine { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Shell { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ServerType ShellType { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SkipEnvironmentVariableSetup { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SendScrollWheel { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string SmartcardKey { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SyntaxColoring SyntaxColoring { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int StopBitCount { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool TcpDisableNagle { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool TcpKeepAlive { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TerminalType { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool TrimTrailingOnPaste { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool TrySmartCardCertificateAuthentication { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool UseAgent { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool UseEmptyPassword { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string User { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string UserSpecifiedServerName { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int VerboseLevel { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string X11AuthorityFile { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string X11Display { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool X11Forwarding { get; set; }

		/// <summary>
		/// Backed by a DynamicProperty that SetupXterm hands to upper, so this view and upper share
		/// one instance rather than a copy of the value.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ZModemDownloadDirectory
		{
			get { return zmodemDownloadDirectory.Value; }

			set { zmodemDownloadDirectory.Value = value;	}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string[] ZModemUploadFiles
		{
			get { return zmodemUploadFiles.Value; }

			set { zmodemUploadFiles.Value = value; }
		}

		/// <summary>
		/// Runs on a thread pool task so the UI thread does not wait for the terminal to clear.
		/// </summary>
		public void ClearScrollBack()
		{
			Task.Run(terminal.ClearScrollback);
		}

		/// <summary>
		/// Works out which shell answers by typing a quoted echo and polling the buffer every 50 ms
		/// until one of three output forms appears, the marker is lost, or timeout milliseconds
		/// pass; returns ShellType as it then stands.
		/// </summary>
		public async Task<ServerType> DetectShellTypeAsync(int timeout, CancellationToken cancel = default)
		{
			// Sets a buffer marker so only text written after this point is searched below.
			buffer.SetMarker();
			// The quoting is chosen so each shell prints a different form: a POSIX shell joins
			// adjacent quoted strings, PowerShell reads a doubled quote inside a double-quoted
			// string as one literal quote, and cmd echo prints the quotes as typed.
			terminal.Send("echo \"auto\"\"detect\"\r", TerminalModifier.NONE);
			long tickStart = Environment.TickCount64;
			
			// Example: with timeout 2000 the loop runs until 2000 ms after tickStart, about 40
			// polls of 50 ms; the delay honors the cancellation token.
			while (Environment.TickCount64 - timeout < tickStart)
			{
				await Task.Delay(50, cancel);
				
				lock (buffer)
				{
					// A negative marker means the buffer no longer holds the marked point, so
					// polling stops and the shell type stays as it was.
					if (buffer.Marker < 0)
					{
						break;
					}
					
					// Text from the marker to the end of the buffer, which holds both the echoed
					// command line and the shell's output.
					var s = buffer.Text.GetData(buffer.Marker, buffer.Text.Count - buffer.Marker);
					
					// The typed command has two quotes between the words, so a plain autodetect
					// can only come from a shell that joined the strings.
					if (s.Span.IndexOf("autodetect".AsSpan()) >= 0)
					{
						ShellType = ServerType.UNIX;
						break;
					}

					// A single quote between the words matches only PowerShell-style output, never
					// the command line as typed.
					if (s.Span.IndexOf("auto\"detect".AsSpan()) >= 0)
					{
						ShellType = ServerType.POWERSHELL;
						break;
					}

					// The literal quoted form appears once as the typed command line; only a
					// second copy after it shows the shell printed it unchanged, as cmd does.
					var i = s.Span.IndexOf("\"auto\"\"detect\"".AsSpan());
					if (i >= 0)
					{
						if (s.Span.Slice(i + 13).IndexOf("\"auto\"\"detect\"".AsSpan()) >= 0)
						{
							ShellType = ServerType.WINDOWS;
							break;
						}
					}
				}
			}

			if (ShellType == ServerType.NONE)
			{
				ShellType = ServerType.NONE;
			}

			return ShellType;
		}

		/// <summary>
		/// Runs one command and returns only its output, detecting the shell first when ShellType
		/// is still NONE, and bracketing the command with unique start and end markers that the
		/// shell prints but the typed line does not contain.
		/// </summary>
		public virtual async Task<string> ExecuteAsync(string command, int timeout, CancellationToken cancel = default)
		{
			if (ShellType == ServerType.NONE)
			{
				await DetectShellTypeAsync(timeout, cancel);
			}

			string formattedCommand;
			// A fresh GUID per call keeps markers from earlier runs or other output from matching.
			var marker = Guid.NewGuid().ToString();

			// Each form makes the shell print START or END joined to the GUID (cmd drops the
			// caret, PowerShell adds the strings, POSIX shells join the quotes), while the typed
			// line keeps them apart, so the regex below matches only printed markers.
			switch (ShellType)
			{
				case ServerType.WINDOWS:
					formattedCommand = $"(echo START^{marker}) & ({command}) & (echo END^{marker})\r";
					break;
				case ServerType.POWERSHELL:
					formattedCommand = $"echo (\"START\"+\"{marker}\"); {command}; echo (\"END\"+\"{marker}\")\r";
					break;
				default:
					formattedCommand = $"echo \"START\"\"{marker}\"; {command}; echo \"END\"\"{marker}\"\r";
					break;
			}

			// Two steps: send the wrapped command, then an empty step that carries the END text
			// and the timeout; awaiting the sequence's task waits for that step to finish.
			var commandSequence = new CommandSequence(cancel);
			commandSequence.AddCommand(formattedCommand, 0);
			commandSequence.AddCommand("", "END" + marker, timeout, true);

			terminal.SendSequence(commandSequence);

			await commandSequence.tcs.Task;
			
			lock (buffer)
			{
				// Clears any earlier search so the marker regex starts fresh from the end of the
				// buffer.
				buffer.SearchClear();
				buffer.SearchSetup("(?:START|END)" + marker, true, TextSearchType.REGEX);
				// Searching backward, the first hit is the printed END marker, whose Start ends
				// the output, and the second is the printed START marker, whose End begins it.
				buffer.SearchNext(TextSearchDirection.BACKWARD, out SearchInfo info);
				var end = info.Start;
				buffer.SearchNext(TextSearchDirection.BACKWARD, out info);
				var start = info.End;
				
				buffer.SearchClear();

				// Returns the buffer text between the two markers; the search is cleared first so
				// a user search does not continue from it.
				return StringFromRange(start, end);
			}
		}

		/// <summary>
		/// Cursor rectangle in view points, clamped inside the padded area; a cursor above the top
		/// or below the bottom collapses to a zero-height edge.
		/// </summary>
		public (int x, int y, int yBottom) GetCursorPosition()
		{
			var rect = GetCursorRect();
			var x = (int)Math.Floor(rect.Left);
			var y = (int)Math.Floor(rect.Top);
			var yBottom = (int)Math.Ceiling(rect.Bottom);

			// Example: Pad 2 and a cursor top of -5 gives y 2 and yBottom 2.
			if (y < Pad)
			{
				y = Pad;
				yBottom = Pad;
			}

			// Example: view height 400 and Pad 2 give maxY 398; a cursor bottom of 410 moves both
			// y and yBottom to 398.
			var maxY = (int)(viewSize.Height - Pad);

			if (yBottom > maxY)
			{
				y = maxY;
				yBottom = maxY;
			}

			if (x < Pad)
			{
				x = Pad;
			}

			var maxX = (int)(viewSize.Width - Pad);

			if (x > maxX)
			{
				x = maxX;
			}

			return (x, y, yBottom);
		}

		/// <summary>
		/// Block selections are read as rectangles; all other states as the linear text range from
		/// selectionStart to selectionEnd.
		/// </summary>
		public string GetSelectionOutput()
		{
			lock (buffer)
			{
				if (selectionState == SelectionState.BLOCK)
				{
					return StringFromBlock();
				}

				return StringFromRange(selectionStart, selectionEnd);
			}
		}

		/// <summary>
		/// The whole buffer text, backscroll included, with line breaks added at hard newlines.
		/// </summary>
		public string GetTerminalOutput()
		{
			lock (buffer)
			{
				return StringFromRange(0, buffer.Text.Count);
			}
		}

		/// <summary>
		/// Printable logging is on whenever a log file name is set; Reconfig opens or closes the
		/// terminal log from this.
		/// </summary>
		public bool HasPrintableOutputLog()
		{
			return !string.IsNullOrEmpty(LogFileName);
		}

		public void JoinGroup(int group)
		{
			terminal.JoinGroup(group);
		}

		public void LeaveGroup()
		{
			terminal.LeaveGroup();
		}

		/// <summary>
		/// Public entry that does nothing after disposal and otherwise reapplies settings without
		/// the connecting behavior.
		/// </summary>
		public void Reconfig()
		{
			if (disposed)
			{
				return;
			}

			Reconfig(false);
		}

		/// <summary>
		/// Stored as an SKColor for drawing; the getter converts back, so a read returns a
		/// converted copy, not the assigned object.
		/// </summary>
		public NSColor CursorBackground
		{
			get
			{
				return cursorBackground.ToNSColor();
			}

			set
			{
				cursorBackground = value.ToSKColor();
			}
		}

		public NSColor CursorForeground
		{
			get
			{
				return cursorForeground.ToNSColor();
			}
			
			set
			{
				cursorForeground = value.ToSKColor();
			}
		}

		public CGSize ActualTerminalSize
		{
			get { return new CGSize(ActualCellCount.W, ActualCellCount.H); }
		}

		/// <summary>
		/// Also sets boldBackground to the same color.
		/// </summary>
		public NSColor DefaultBackground
		{
			get
			{
				return normalBackground.ToNSColor();
			}

			set
			{
				normalBackground = value.ToSKColor();
				boldBackground = normalBackground;
			}
		}

		/// <summary>
		/// Also sets boldForeground, which SetSpanAttributes uses for bright text that has no
		/// explicit color.
		/// </summary>
		public NSColor DefaultForeground
		{
			get
			{
				return normalForeground.ToNSColor();
			}

			set
			{
				normalForeground = value.ToSKColor();
				boldForeground = normalForeground;
			}
		}

		public NSColor SelectionBackground
		{
			get
			{
				return selectionBackground.ToNSColor();
			}

			set
			{
				selectionBackground = value.ToSKColor();
			}
		}

		public NSColor SelectionForeground
		{
			get
			{
				return selectionForeground.ToNSColor();
			}

			set
			{
				selectionForeground = value.ToSKColor();
			}
		}

		public bool PasteOnRightClick { get; set; }

		public bool SendOptionAsAlt { get; set; }

		/// <summary>
		/// The 16-entry palette that PlatformApplyColors copies into terminalColors; changes here
		/// show only after the next Reconfig or palette reset.
		/// </summary>
		public NSColor[] TerminalColors { get; private set; }

		/// <summary>
		/// Static, so one setting applies to every Xterm: when true, releasing the mouse after a
		/// selection copies it at once.
		/// </summary>
		public static bool AutoCopy { get; set; }

		public static bool CopyAsPlainText { get; set; }

		/// <summary>
		/// Clamps the requested range to the composition text. Example: markedText of length 2 and
		/// a proposed range (1, 5) give actualRange (1, 1) and the second character; a location of
		/// 2 or more returns null.
		/// </summary>
		[ExportAttribute("attributedSubstringForProposedRange:actualRange:")]
		public NSAttributedString GetAttributedSubstring(NSRange proposedRange, out NSRange actualRange)
		{
			if (proposedRange.Location >= markedText.Length)
			{
				actualRange = new NSRange(markedText.Length, 0);

				return null;
			}
			else
			{
				actualRange = proposedRange.Location + proposedRange.Length > markedText.Length
					? new NSRange(proposedRange.Location, markedText.Length - proposedRange.Location)
					: proposedRange;

				return new NSAttributedString(markedText.Substring((int)actualRange.Location, (int)actualRange.Length));
			}
		}

		/// <summary>
		/// Always reports index 0, so the input method treats every point as the start of the
		/// composition.
		/// </summary>
		[ExportAttribute("characterIndexForPoint:")]
		public nuint GetCharacterIndex (CGPoint point)
		{
			return 0;
		}

		/// <summary>
		/// Places the input method's candidate window at the cursor: flips the cursor rectangle to
		/// AppKit's bottom-up coordinates, keeps it inside the frame, then converts to window and
		/// screen coordinates.
		/// </summary>
		[ExportAttribute("firstRectForCharacterRange:actualRange:")]
		public CGRect GetFirstRect(NSRange characterRange, out NSRange actualRange)
		{
			actualRange = characterRange;
			var rect = GetCursorRect().ToRect();
			
			// Example: frame height 400, cursor top 100 and cell height 14 give y 286 measured
			// from the bottom.
			rect.Y = Frame.Size.Height - rect.Y - cellHeight;
			
			if (rect.Y < 0)
			{
				rect.Y = 0;
			}
			else if (rect.Y + rect.Height > Frame.Size.Height)
			{
				rect.Y = Frame.Size.Height - rect.Height;
			}

			var r = ConvertRectToView(rect, null);
			return Window.ConvertRectToScreen(r);
		}

		public NSRange MarkedRange
		{
			get
			{
				return new NSRange(0, markedText.Length);
			}
		}

		public NSRange SelectedRange
		{
			get
			{
				return new NSRange(HasMarkedText ? markedText.Length : isKeyDown, 0);
			}
		}

		public NSString[] ValidAttributesForMarkedText
		{
			get
			{
				return Array.Empty<NSString>();
			}
		}

		/// <summary>
		/// Identifies the conversation by the terminal object's hash, or 0 before the terminal
		/// exists.
		/// </summary>
		public nint ConversationIdentifier
		{
			get
			{
				return terminal?.GetHashCode() ?? 0;
			}
		}

		/// <summary>
		/// Receives committed text from the input method: any shown composition is cleared first,
		/// then non-empty text is sent to the terminal as typed input.
		/// </summary>
		[ExportAttribute("insertText:")]
		public void InsertText(NSObject obj)
		{
			string text;

			if (obj is NSString str)
			{
				text = (string)str;
			}
			else if (obj is NSAttributedString attrStr)
			{
				// A null attributed string value becomes empty, which the length check below turns
				// into a no-op.
				text = attrStr.Value ?? string.Empty;
			}
			else
			{
				return;
			}

			if (markedText.Length > 0)
			{
				SetFloatingText(null);
				markedText = string.Empty;
			}

			if (text.Length == 0)
			{
				return;
			}

			terminal?.Send(text, TerminalModifier.NONE);
		}

		/// <summary>
		/// Stores the whole composition and shows it at the cursor; the selected range is not used.
		/// </summary>
		[ExportAttribute("setMarkedText:selectedRange:")]
		public void SetMarkedText(NSObject obj, NSRange selRange)
		{
			string text;

			if (obj is NSString str)
			{
				text = (string)str;
			}
			else if (obj is NSAttributedString attrStr)
			{
				text = attrStr.Value ?? string.Empty;
			}
			else
			{
				return;
			}

			markedText = text;
			SetFloatingText(text);
		}

		/// <summary>
		/// Older form of the substring query; out-of-range locations return an empty attributed
		/// string instead of null.
		/// </summary>
		[ExportAttribute("attributedSubstringFromRange:")]
		public NSAttributedString GetAttributedSubstring(NSRange proposedRange)
		{
			if (proposedRange.Location >= markedText.Length)
			{
				return new NSAttributedString();
			}
			else
			{
				if (proposedRange.Location + proposedRange.Length > markedText.Length)
				{
					proposedRange = new NSRange(proposedRange.Location, markedText.Length - proposedRange.Location);
				}

				return new NSAttributedString(markedText.Substring((int)proposedRange.Location, (int)proposedRange.Length));
			}
		}

		/// <summary>
		/// Same placement as GetFirstRect, for the older selector without an actual-range output.
		/// </summary>
		[ExportAttribute("firstRectForCharacterRange:")]
		public CGRect GetFirstRectForCharacterRange(NSRange range)
		{
			var rect = GetCursorRect().ToRect();
			rect.Y = Frame.Size.Height - rect.Y - cellHeight;
			
			if (rect.Y < 0)
			{
				rect.Y = 0;
			}
			else if (rect.Y + rect.Height > Frame.Size.Height)
			{
				rect.Y = Frame.Size.Height - rect.Height;
			}
			
			var r = ConvertRectToView(rect, null);
			return Window.ConvertRectToScreen(r);
		}

		public bool HasMarkedText
		{
			get
			{
				return markedText.Length != 0;
			}
		}

		/// <summary>
		/// Committed text that may replace characters already sent to the remote side.
		/// </summary>
		[ExportAttribute("insertText:replacementRange:")]
		public void InsertText(NSObject obj, NSRange replacementRange)
		{
			string text;

			if (obj is NSString str)
			{
				text = (string)str;
			}
			else if (obj is NSAttributedString attrStr)
			{
				text = attrStr.Value ?? string.Empty;
			}
			else
			{
				return;
			}

			if (markedText.Length > 0)
			{
				SetFloatingText(null);
				markedText = string.Empty;
			}
			else if (replacementRange.Length > 0)
			{
				for (var i = 0; i < replacementRange.Length; i++)
				{
					terminal?.Send(TerminalKeys.TERMINAL_KEY_LEFT, TerminalModifier.NONE);
				}

				for (var i = 0; i < replacementRange.Length; i++)
				{
					terminal?.Send(TerminalKeys.TERMINAL_KEY_DELETE, TerminalModifier.NONE);
				}
			}

			if (text.Length == 0)
			{
				return;
			}

			terminal?.Send(text, TerminalModifier.NONE);
		}

		/// <summary>
		/// Edits the composition in place according to replacementRange, then redraws it at the
		/// cursor.
		/// </summary>
		[ExportAttribute("setMarkedText:selectedRange:replacementRange:")]
		public void SetMarkedText(NSObject obj, NSRange selectedRange, NSRange replacementRange)
		{
			string text;

			if (obj is NSString str)
			{
				text = (string)str;
			}
			else if (obj is NSAttributedString attrStr)
			{
				text = attrStr.Value ?? string.Empty;
			}
			else
			{
				return;
			}

			// The old floating text is invalidated first so its cells repaint even when the new
			// text is shorter.
			if (markedText.Length > 0)
			{
				SetFloatingText(null);
			}

			// A missing range, or one covering the whole composition, replaces it entirely.
			if (replacementRange.Location == NSRange.NotFound || replacementRange.Location == 0 && replacementRange.Length == markedText.Length)
			{
				markedText = text;
			}
			else if (replacementRange.Location < markedText.Length)
			{
				markedText = markedText.Remove((int)replacementRange.Location, (int)replacementRange.Length);
				markedText = markedText.Insert((int)replacementRange.Location, text);
			}
			else
			{
				markedText += text;
			}

			// An empty result leaves nothing shown, since the old floating text was already
			// cleared above.
			if (markedText.Length == 0)
			{
				return;
			}

			SetFloatingText(markedText);
		}

		/// <summary>
		/// Drops the composition without sending it.
		/// </summary>
		[ExportAttribute("unmarkText")]
		public void UnmarkText()
		{
			if (markedText.Length > 0)
			{
				SetFloatingText(null);
				markedText = string.Empty;
			}
		}

		#endregion

		#region Protected Members

		/// <summary>
		/// Puts the given text on the general pasteboard as a plain string.
		/// </summary>
		protected void OnSelectionData(string selectionData)
		{
			NSPasteboard.GeneralPasteboard.DeclareTypes(new[] { (string)NSPasteboardType.String.GetConstant() }, null);
			NSPasteboard.GeneralPasteboard.SetStringForType(selectionData, (string)NSPasteboardType.String.GetConstant());
		}

		/// <summary>
		/// Keeps only the first exception so later failures do not hide the original cause.
		/// </summary>
		protected void RecordCallbackException(Exception e)
		{
			if (callbackException == null)
			{
				callbackException = e;
			}
		}

		/// <summary>
		/// Rebuilds the context menu with titles from the lookup delegate; an empty or null lookup
		/// result falls back to the English title.
		/// </summary>
		public void LocalizeContextMenu(GetLocalizedStringDelegate getLocalized)
		{
			menu = new NSMenu();

			string val = getLocalized.Invoke("mnuCopy");
			NSMenuItem copyItem = new NSMenuItem(string.IsNullOrEmpty(val) ? "Copy" : val, OnMenuCopy);
			menu.AddItem(copyItem);

			val = getLocalized.Invoke("mnuCopyAllToClipboard");
			NSMenuItem copyAllItem = new NSMenuItem(string.IsNullOrEmpty(val) ? "Copy All" : val, OnMenuCopyAll);
			menu.AddItem(copyAllItem);

			val = getLocalized.Invoke("mnuPaste");
			NSMenuItem pasteItem = new NSMenuItem(string.IsNullOrEmpty(val) ? "Paste" : val, OnMenuPaste);
			menu.AddItem(pasteItem);

			menu.AddItem(NSMenuItem.SeparatorItem);

			val = getLocalized.Invoke("mnuResetTerminal");
			NSMenuItem resetItem = new NSMenuItem(string.IsNullOrEmpty(val) ? "Reset" : val, OnMenuReset);
			menu.AddItem(resetItem);

			val = getLocalized.Invoke("mnuClearScrollback");
			NSMenuItem clearScrollbackItem = new NSMenuItem(string.IsNullOrEmpty(val) ? "Clear Scrollback" : val, OnMenuClearScrollback);
			menu.AddItem(clearScrollbackItem);
		}

		#endregion

		#region Private members

		/// <summary>
		/// Sets platform defaults: composition text, the 16-color palette and default colors, the
		/// vertical scroller along the right edge, the font, and an English context menu.
		/// </summary>
		[MemberNotNull("TerminalColors", "markedText", "SelectionBackground", "SelectionForeground", "DefaultForeground", "DefaultBackground", "CursorForeground", "CursorBackground", "vscroll", "FontName", "menu")]
		private void PlatformInit()
		{
			markedText = string.Empty;
			
			// Draws in points rather than device pixels, so all cell and pad math stays in view
			// coordinates.
			IgnorePixelScaling = true;

			// Sixteen palette entries: the first eight normal colors and the next eight bright
			// ones, indexed by SetSpanAttributes.
			TerminalColors = new[]
			{
				NSColor.FromRgb(0, 0, 0),
				NSColor.FromRgb(0.733f, 0, 0),
				NSColor.FromRgb(0, 0.733f, 0),
				NSColor.FromRgb(0.733f, 0.733f, 0),
				NSColor.FromRgb(0, 0, 0.733f),
				NSColor.FromRgb(0.733f, 0, 0.733f),
				NSColor.FromRgb(0, 0.733f, 0.733f),
				NSColor.FromRgb(0.733f, 0.733f, 0.733f),
				NSColor.FromRgb(0.333f, 0.333f, 0.333f),
				NSColor.FromRgb(1, 0.333f, 0.333f),
				NSColor.FromRgb(0.333f, 1, 0.333f),
				NSColor.FromRgb(1, 1, 0.333f),
				NSColor.FromRgb(0.333f, 0.333f, 1),
				NSColor.FromRgb(1, 0.333f, 1),
				NSColor.FromRgb(0.333f, 1, 1),
				NSColor.FromRgb(1f, 1f, 1f),
			};

			// Default scheme: palette black background, palette white text, and a cursor with
			// those two colors swapped.
			DefaultBackground = TerminalColors[0];
			DefaultForeground = TerminalColors[15];
			CursorBackground = TerminalColors[15];
			CursorForeground = TerminalColors[0];
			SelectionBackground = NSColor.FromRgb(187, 214, 251);
			SelectionForeground = NSColor.FromRgb(0, 0, 0);
			SelectionType = SelectionType.BackgroundOnly;

			TextAntialiasing = true;
			TextSubpixel = true;

			AutoresizesSubviews = true;

			vscroll = new NSScroller();
			AddSubview(vscroll);
			vscroll.ScrollerStyle = NSScrollerStyle.Legacy;
			scrollerWidth = NSScroller.GetScrollerWidth(NSControlSize.Regular, NSScrollerStyle.Legacy);
			// The scroller sits at the right edge for the full height; the autoresizing mask keeps
			// it there as the view grows.
			var rect = new CGRect(Frame.Size.Width - scrollerWidth, 0, scrollerWidth, Frame.Size.Height);
			vscroll.Frame = rect;
			vscroll.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.HeightSizable;
			vscroll.Enabled = true;
			vscroll.Target = this;
			// Scroller clicks go to OnScrollerVertical through this exported selector.
			vscroll.Action = new Selector("onvscroll:");

			// FontName must be set here because GraphicsInit, which runs after this, matches a
			// typeface from it.
			FontName = DEFAULT_FONT;
			FontSize = 11;

			menu = new NSMenu();

			NSMenuItem copyItem = new NSMenuItem("Copy", OnMenuCopy);
			menu.AddItem(copyItem);

			NSMenuItem copyAllItem = new NSMenuItem("Copy All", OnMenuCopyAll);
			menu.AddItem(copyAllItem);

			NSMenuItem pasteItem = new NSMenuItem("Paste", OnMenuPaste);
			menu.AddItem(pasteItem);
			menu.AddItem(NSMenuItem.SeparatorItem);

			NSMenuItem resetItem = new NSMenuItem("Reset", OnMenuReset);
			menu.AddItem(resetItem);

			NSMenuItem clearScrollbackItem = new NSMenuItem("Clear Scrollback", OnMenuClearScrollback);
			menu.AddItem(clearScrollbackItem);
		}

		public override void DrawRect(CoreGraphics.CGRect dirtyRect)
		{
			try
			{
				base.DrawRect (dirtyRect);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Re-registers key-window observers for whatever window now holds the view, removing the
		/// previous ones first; with no window none are registered.
		/// </summary>
		public override void ViewDidMoveToWindow()
		{
			base.ViewDidMoveToWindow();

			if (didBecomeKeyNotification != null)
			{
				NSNotificationCenter.DefaultCenter.RemoveObserver(didBecomeKeyNotification);
				didBecomeKeyNotification = null;
			}

			if (didResignKeyNotification != null)
			{
				NSNotificationCenter.DefaultCenter.RemoveObserver(didResignKeyNotification);
				didResignKeyNotification = null;
			}

			if (Window != null)
			{
				didBecomeKeyNotification = NSWindow.Notifications.ObserveDidBecomeKey(Window, WindowDidBecomeKey);
				didResignKeyNotification = NSWindow.Notifications.ObserveDidResignKey(Window, WindowDidResignKey);
			}
		}

		/// <summary>
		/// Taking first responder always succeeds and shows the cursor as focused.
		/// </summary>
		public override bool BecomeFirstResponder()
		{
			DoFocusGained();
			return true;
		}

		/// <summary>
		/// The window becoming key only counts as focus when this view is its first responder.
		/// </summary>
		private void WindowDidBecomeKey(object sender, EventArgs e)
		{
			if (Window.FirstResponder == this)
			{
				DoFocusGained();
			}
		}

		private void WindowDidResignKey(object sender, EventArgs e)
		{
			DoFocusLost();
		}

		public override bool ResignFirstResponder()
		{
			DoFocusLost();
			return true;
		}

		public override bool AcceptsFirstResponder() => true;

		/// <summary>
		/// Skia paint callback; all drawing goes through DoPaintSurface with the surface canvas.
		/// </summary>
		protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
		{
			DoPaintSurface(e.Surface.Canvas);
		}

		public override CoreGraphics.CGRect Frame
		{
			get
			{
				return base.Frame;
			}

			// Any frame change recomputes the cell grid and horizontal scroller.
			set
			{
				base.Frame = value;
				AdjustSize();
			}
		}

		public override void SetFrameSize (CoreGraphics.CGSize newSize)
		{
			base.SetFrameSize (newSize);
			AdjustSize ();
		}

		/// <summary>
		/// Recomputes visible cells and terminal size for the current frame, then syncs the
		/// horizontal scroller; called on every frame change and scroller toggle.
		/// </summary>
		private void AdjustSize()
		{
			AdjustTerminalSize(GetViewSize());
			PlatformUpdateScrollerHorizontal();
		}

		/// <summary>
		/// Converts an event to view coordinates with the origin at the top-left, matching the
		/// top-down cell math.
		/// </summary>
		private SKPointI GetMouseLocation(NSEvent theEvent)
		{
			var pt = ConvertPointFromView(theEvent.LocationInWindow, null);
			return new SKPointI((int)pt.X, (int)(Frame.Height - pt.Y));
		}

		/// <summary>
		/// Every click first updates the cell under the mouse; the click count then chooses word
		/// (two) or line (three) selection, which expand around selectionMove set by the first
		/// click.
		/// </summary>
		public override void MouseDown(NSEvent theEvent)
		{
			var pt = GetMouseLocation(theEvent);
			SetMouseCoord(pt.X, pt.Y);

			if (theEvent.ClickCount == 3)
			{
				DoTripleClick();
			}
			else if (theEvent.ClickCount == 2)
			{
				DoDoubleClick();
			}
			else
			{
				DoMouseDown(pt.X, pt.Y);
			}
		}

		public override void MouseUp(NSEvent theEvent)
		{
			var pt = GetMouseLocation(theEvent);
			SetMouseCoord(pt.X, pt.Y);

			// AutoCopy decides whether the finished selection goes straight to the clipboard.
			DoMouseUp(pt.X, pt.Y, AutoCopy);
		}

		public override void MouseDragged(NSEvent theEvent)
		{
			var pt = GetMouseLocation(theEvent);
			SetMouseCoord(pt.X, pt.Y);
			DoMouseDrag(pt.X, pt.Y);
		}

		// Updates tracking area as the view moves to a new window.
		public override void ViewWillMoveToWindow(NSWindow newWindow)
		{
			base.ViewWillMoveToWindow(newWindow);
			if (newWindow == null)
			{
				if (trackingArea != null)
				{
					RemoveTrackingArea(trackingArea);
					trackingArea = null;
				}
			}
			else
			{
				// Full-frame area that is always active; UpdateTrackingAreas later swaps it for
				// one that leaves out the scrollers.
				trackingArea = new NSTrackingArea(Frame, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways, this, null);
				AddTrackingArea(trackingArea);
			}
		}

		// Ensures correct cursor in tracking region.
		public override void CursorUpdate(NSEvent theEvent)
		{
			NSCursor.IBeamCursor.Set();
		}

		// Ensures correct cursor in new region as the mouse moves in/out.
		public override void MouseEntered(NSEvent theEvent)
		{
			NSCursor.IBeamCursor.Set();
		}

		// Ensures correct cursor in new region as the mouse moves in/out.
		public override void MouseExited(NSEvent theEvent)
		{
			NSCursor.ArrowCursor.Set();
		}

		// Updates tracking area when needed.
		public override void UpdateTrackingAreas()
		{
			base.UpdateTrackingAreas();

			if (trackingArea != null)
			{
				RemoveTrackingArea(trackingArea);
			}

			// The area covers the cells only: the right scroller strip is removed, and with a
			// horizontal scroller the bottom strip too, shifting the origin up because AppKit's y
			// grows upward.
			var rect = new CGRect(new CGPoint(), Frame.Size);

			rect.Width -= scrollerWidth;

			if (hscroll != null)
			{
				rect.Height -= scrollerWidth;
				rect.Y += scrollerWidth;
			}

			trackingArea = new NSTrackingArea(rect, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.CursorUpdate | NSTrackingAreaOptions.ActiveWhenFirstResponder, this, null);
			AddTrackingArea(trackingArea);
		}

		/// <summary>
		/// The application gets first chance at right clicks when it asks for mouse reports and
		/// Ctrl is not held; otherwise right click either pastes or falls to the base class, which
		/// shows the menu from MenuForEvent.
		/// </summary>
		public override void RightMouseDown(NSEvent theEvent)
		{
			var pt = GetMouseLocation(theEvent);
			SetMouseCoord(pt.X, pt.Y);

			if (DoTerminalMouse(TerminalEvent.MOUSE_DOWN, TerminalButton.RIGHT))
			{
				return;
			}

			if (PasteOnRightClick)
			{
				PlatformPaste(this);
			}
			else
			{
				base.RightMouseDown(theEvent);
			}
		}

		public override void RightMouseUp(NSEvent theEvent)
		{
			var pt = GetMouseLocation(theEvent);
			SetMouseCoord(pt.X, pt.Y);

			if (DoTerminalMouse(TerminalEvent.MOUSE_UP, TerminalButton.RIGHT))
			{
				return;
			}

			base.RightMouseUp(theEvent);
		}

		/// <summary>
		/// Middle click: if the application does not take it, the current selection (when there is
		/// one) becomes the shared paste text, and that text is pasted, even with no selection in
		/// this view.
		/// </summary>
		public override void OtherMouseDown(NSEvent theEvent)
		{
			var pt = GetMouseLocation(theEvent);
			SetMouseCoord(pt.X, pt.Y);

			if (DoTerminalMouse(TerminalEvent.MOUSE_DOWN, TerminalButton.MIDDLE))
			{
				return;
			}

			if (selectionState != SelectionState.NONE)
			{
				middleButtonBuffer = GetSelectionOutput();
			}

			if (middleButtonBuffer != null)
			{
				DoPaste(middleButtonBuffer);
			}
		}

		public override void OtherMouseUp(NSEvent theEvent)
		{
			var pt = GetMouseLocation(theEvent);
			SetMouseCoord(pt.X, pt.Y);
			DoTerminalMouse(TerminalEvent.MOUSE_UP, TerminalButton.MIDDLE);
		}

		/// <summary>
		/// Turns a wheel event into whole lines: precise deltas such as trackpad scrolls are used
		/// as they come, while coarse deltas are divided by the size of the first notch in a burst.
		/// </summary>
		public override void ScrollWheel(NSEvent theEvent)
		{
			int delta;

			if (theEvent.HasPreciseScrollingDeltas)
			{
				delta = (int)(float)(theEvent.ScrollingDeltaY);
			}
			else
			{
				// Example: a first notch of 3 after a pause sets scrollScale to 3, so that and
				// each later delta of 3 become one line.
				if (theEvent.Timestamp - lastScrollTime > 1)
				{
					scrollScale = Math.Abs((float)theEvent.ScrollingDeltaY);
				}

				lastScrollTime = theEvent.Timestamp;
				delta = (int)(theEvent.ScrollingDeltaY / scrollScale);
			}

			var pt = GetMouseLocation(theEvent);
			// The sign is flipped so scrolling up gives a negative count, which scrolls back;
			// coordinates are passed without the pad.
			DoMouseWheel(-delta, 1, pt.X - Pad, pt.Y - Pad);
		}

		/// <summary>
		/// Accumulates pinch gestures at ten times their magnification and applies whole steps.
		/// Example: +0.08 then +0.05 give 1.3, so one step makes the font one point larger and 0.3
		/// carries over.
		/// </summary>
		public override void MagnifyWithEvent(NSEvent theEvent)
		{
			magnificationAmount += (float)theEvent.Magnification * 10.0f;

			if (magnificationAmount > 1 || magnificationAmount < -1)
			{
				var delta = (int)magnificationAmount;
				magnificationAmount = magnificationAmount - delta;
				DoMagnify(-delta);
			}
		}
		
		/// <summary>
		/// The context menu appears only for right mouse down events.
		/// </summary>
		public override NSMenu MenuForEvent(NSEvent theEvent)
		{
			if (theEvent.Type == NSEventType.RightMouseDown)
			{
				return menu;
			}

			return null;
		}

		/// <summary>
		/// Keeps terminalModifiers in step with Shift, Ctrl and Option, since mouse handlers read
		/// it: Ctrl overrides mouse reporting, Shift extends a selection and Option starts a block
		/// selection.
		/// </summary>
		public override void FlagsChanged(NSEvent theEvent)
		{
			base.FlagsChanged (theEvent);

			if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ShiftKeyMask))
			{
				terminalModifiers |= TerminalModifier.SHIFT;
			}
			else
			{
				terminalModifiers &= ~TerminalModifier.SHIFT;
			}
			
			if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ControlKeyMask))
			{
				terminalModifiers |= TerminalModifier.CTRL;
			}
			else
			{
				terminalModifiers &= ~TerminalModifier.CTRL;
			}
			
			if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.AlternateKeyMask))
			{
				terminalModifiers |= TerminalModifier.ALT;
			}
			else
			{
				terminalModifiers &= ~TerminalModifier.ALT;
			}
		}

		/// <summary>
		/// Passes the event through AppKit's text input system, which calls back into InsertText or
		/// SetMarkedText on this view.
		/// </summary>
		private void InterpretSingleKeyEvent(NSEvent theEvent)
		{
			this.InterpretKeyEvents (new NSEvent [] { theEvent });
		}

		/// <summary>
		/// Maps a key press to terminal input. Command shortcuts are handled locally, composition
		/// goes to the input method, special and function keys become terminal keys, Ctrl or Alt
		/// with a character below 256 is sent directly, and everything else goes through the text
		/// input system.
		/// </summary>
		public override void KeyDown(NSEvent theEvent)
		{
			// Repeats are not counted, so the counter stays at one per physical key held.
			if (!theEvent.IsARepeat)
			{
				isKeyDown++;
			}

			if (terminal == null)
			{
				return;
			}

			var chars = theEvent.CharactersIgnoringModifiers;
			var length = chars.Length;
			int unicode = 0;

			if (length > 0)
			{
				// Only the first character without modifiers is used to choose the key.
				unicode = chars[0];
			}

			// Jumps back to the live screen first when the user has scrolled up and
			// ResetScrollOnKey is on.
			ResetScroll();
		
			if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask)) // COMMAND modifier
			{
				// Copy and paste
				if (unicode == 'v')
				{
					PlatformPaste(this);
					return;
				}
				else if (unicode == 'c')
				{
					CopySelection();
					return;
				}
				else if (unicode == 'f')
				{
					base.KeyDown(theEvent);
					return;
				}
				else if (unicode == '-')
				{
					DoMagnify(1);
					return;
				}
				else if (unicode == '+' || (unicode == '=' && !theEvent.ModifierFlags.HasFlag(NSEventModifierMask.NumericPadKeyMask)))
				{
					DoMagnify(-1);
					return;
				}
			}

			var terminalInputModifier = TerminalModifier.NONE;

			if ((theEvent.ModifierFlags & NSEventModifierMask.ControlKeyMask) != 0)
			{
				terminalInputModifier |= TerminalModifier.CTRL;
			}

			if ((theEvent.ModifierFlags & NSEventModifierMask.AlternateKeyMask) != 0)
			{
				terminalInputModifier |= TerminalModifier.ALT;
			}

			if ((theEvent.ModifierFlags & NSEventModifierMask.ShiftKeyMask) != 0)
			{
				terminalInputModifier |= TerminalModifier.SHIFT;
			}

			// need to let OSX interpret input for floating text
			if (markedText.Length != 0)
			{
				InterpretSingleKeyEvent(theEvent);
				return;
			}

			// The first cases are Cocoa's back-tab, tab, delete, escape, keypad enter and return
			// characters; the rest are Cocoa function-key values.
			switch (unicode)
			{
				case 0x19:
				case 0x09:
					terminal.Send(TerminalKeys.TERMINAL_KEY_TAB, terminalInputModifier);
					return;

				case 0x7f:
					terminal.Send(TerminalKeys.TERMINAL_KEY_BACKSPACE, terminalInputModifier);
					return;

				case 0x1b:
					terminal.Send(TerminalKeys.TERMINAL_KEY_ESCAPE, terminalInputModifier);
					return;

				case 0x03:
					// Pressing Enter sets isKeyReset, so the next ActualizeData jumps back to the
					// live screen.
					isKeyReset = true;
					terminal.Send(TerminalKeys.TERMINAL_KEY_ENTER, terminalInputModifier & TerminalModifier.NUMPAD);
					return;

				case 0x0d:
					isKeyReset = true;
					terminal.Send(TerminalKeys.TERMINAL_KEY_ENTER, terminalInputModifier);
					return;

				case (int)NSFunctionKey.UpArrow:
					terminal.Send(TerminalKeys.TERMINAL_KEY_UP, terminalInputModifier);
					return;

				case (int)NSFunctionKey.DownArrow:
					terminal.Send(TerminalKeys.TERMINAL_KEY_DOWN, terminalInputModifier);
					return;

				case (int)NSFunctionKey.RightArrow:
					terminal.Send(TerminalKeys.TERMINAL_KEY_RIGHT, terminalInputModifier);
					return;

				case (int)NSFunctionKey.LeftArrow:
					terminal.Send(TerminalKeys.TERMINAL_KEY_LEFT, terminalInputModifier);
					return;
				
				case (int)NSFunctionKey.Delete:
					terminal.Send(TerminalKeys.TERMINAL_KEY_DELETE, terminalInputModifier);
					return;

				// When Send reports true for Page Up, the view pages back locally by one screen
				// height. Example: viewLine 100 with 24 rows goes to 76, and to 0 when under 24.
				case (int)NSFunctionKey.PageUp:
					if (terminal.Send(TerminalKeys.TERMINAL_KEY_PAGEUP, TerminalModifier.NONE))
					{
						var newLine = viewLine - viewCellCount.H;

						if (newLine < 0)
						{
							newLine = 0;
						}

						if (newLine == viewLine)
						{
							return;
						}

						DoScroll(newLine - viewLine);
					}

					return;

				// Pages forward at most to the last full screen. Example: 2024 total lines and 24
				// rows limit newLine to 2000.
				case (int)NSFunctionKey.PageDown:
					if (terminal.Send(TerminalKeys.TERMINAL_KEY_PAGEDOWN, TerminalModifier.NONE))
					{
						var newLine = viewLine + viewCellCount.H;

						if (newLine > totalLineCount - viewCellCount.H)
						{
							newLine = totalLineCount - viewCellCount.H;
						}

						if (newLine == viewLine)
						{
							return;
						}

						DoScroll(newLine - viewLine);
					}

					return;
				
				case (int)NSFunctionKey.Home:
					terminal.Send(TerminalKeys.TERMINAL_KEY_HOME, terminalInputModifier);
					return;

				case (int)NSFunctionKey.End:
					terminal.Send(TerminalKeys.TERMINAL_KEY_END, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F1:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F1, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F2:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F2, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F3:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F3, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F4:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F4, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F5:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F5, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F6:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F6, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F7:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F7, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F8:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F8, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F9:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F9, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F10:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F10, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F11:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F11, terminalInputModifier);
					return;

				case (int)NSFunctionKey.F12:
					terminal.Send(TerminalKeys.TERMINAL_KEY_F12, terminalInputModifier);
					return;

				case '+':
				case '-':
				case '.':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
				{
					// Digits and arithmetic keys count as keypad keys only when the event carries
					// the numeric pad flag; otherwise they fall through as ordinary characters.
					if ((theEvent.ModifierFlags & NSEventModifierMask.NumericPadKeyMask) != 0)
					{
						terminal.Send((char) unicode, terminalInputModifier & TerminalModifier.NUMPAD);
						return;
					}

					break;
				}
			}

			bool ctrl = (terminalInputModifier & TerminalModifier.CTRL) != 0;
			// Option counts as Alt only when SendOptionAsAlt is on; otherwise it is left to
			// produce composed characters through the text input system.
			bool alt = (terminalInputModifier & TerminalModifier.ALT) != 0 && SendOptionAsAlt;

			if (unicode < 256 && (ctrl | alt))
			{
				terminal.Send((char)unicode, terminalInputModifier);
				return;
			}

			InterpretSingleKeyEvent(theEvent);
		}

		/// <summary>
		/// Pairs with the increment in KeyDown.
		/// </summary>
		public override void KeyUp (NSEvent theEvent)
		{
			isKeyDown--;
		}

		/// <summary>
		/// The Find panel action is handed to the host through OnFindPanel.
		/// </summary>
		[ExportAttribute("performFindPanelAction:")]
		public void PerformFindPanelAction(NSObject sender)
		{
			OnFindPanel?.Invoke(sender, EventArgs.Empty);
		}

		public event EventHandler OnFindPanel;
	
		[ExportAttribute("onvscroll:")]
		private void OnScrollerVertical(NSScroller scroller)
		{
			var newPos = viewLine;
			var hitPart = vscroll.HitPart;

			if (hitPart == NSScrollerPart.Knob)
			{
				newPos = (int)(scroller.FloatValue * (totalLineCount - viewCellCount.H));
			}
			else if (hitPart == NSScrollerPart.DecrementPage)
			{
				newPos -= viewCellCount.H;

				if (newPos < 0)
				{
					newPos = 0;
				}
			}
			else if (hitPart == NSScrollerPart.IncrementPage)
			{
				newPos += viewCellCount.H;

				if (newPos > totalLineCount - viewCellCount.H)
				{
					newPos = totalLineCount - viewCellCount.H;
				}
			}

			if (newPos == viewLine)
			{
				return;
			}

			DoScroll(newPos - viewLine);
		}

		/// <summary>
		/// Same mapping for the horizontal scroller in columns; page clicks also move the knob
		/// here, since DoScrollHorizontal does not. Example: 200 columns, 80 visible, xOffset 50
		/// and an increment click give 120, the limit.
		/// </summary>
		[ExportAttribute("onhscroll:")]
		private void OnScrollerHorizontal(NSScroller scroller)
		{
			var newPos = xOffset;
			var hitPart = hscroll.HitPart;

			if (hitPart == NSScrollerPart.Knob)
			{
				newPos = (int)(scroller.FloatValue * (terminalCellCount.W - viewCellCount.W));
			}
			else if (hitPart == NSScrollerPart.DecrementPage)
			{
				newPos -= viewCellCount.W;

				if (newPos < 0)
				{
					newPos = 0;
				}

				hscroll.FloatValue = (float)newPos / (float)(terminalCellCount.W - viewCellCount.W);
			}
			else if (hitPart == NSScrollerPart.IncrementPage)
			{
				newPos += viewCellCount.W;

				if (newPos > terminalCellCount.W - viewCellCount.W)
				{
					newPos = terminalCellCount.W - viewCellCount.W;
				}

				hscroll.FloatValue = (float)newPos / (float)(terminalCellCount.W - viewCellCount.W);
			}

			if (newPos == xOffset)
			{
				return;
			}

			DoScrollHorizontal(newPos - xOffset);
		}

		private void OnMenuClearScrollback(object o, EventArgs a)
		{
			ClearScrollBack();
		}

		private void OnMenuCopy(object o, EventArgs a)
		{
			CopySelection();
		}

		private void OnMenuCopyAll(object o, EventArgs a)
		{
			CopyAll();
		}

		private void OnMenuPaste(object o, EventArgs a)
		{
			PlatformPaste(this);
		}

		private void OnMenuReset(object o, EventArgs a)
		{
			ResetTerminal();
		}

		/// <summary>
		/// Cell area in points: the frame minus the right scroller strip, and minus the bottom
		/// strip while hscroll exists.
		/// </summary>
		private SKSize GetViewSize()
		{
			var size = Frame.Size;
			var w = (float)size.Width - (float)scrollerWidth;
			var h = (float) ((hscroll != null) ?  size.Height - scrollerWidth : size.Height);

			return new SKSize(w, h);
		}

		/// <summary>
		/// Disables the horizontal scroller when every column fits; otherwise the knob shows the
		/// visible share. Example: 80 of 200 columns gives 0.4.
		/// </summary>
		private void SetHorizontalScroller()
		{
			if (viewCellCount.W >= terminalCellCount.W)
			{
				hscroll.Enabled = false;
				return;
			}

			hscroll.Enabled = true;
			var nw = (float)viewCellCount.W / (float)terminalCellCount.W;
			hscroll.KnobProportion = nw;
		}

		[ExportAttribute("_original_setFrame:")]
		private void SetOriginalFrame(CGRect frame)
		{
			Frame = frame;
		}

		/// <summary>
		/// The height is truncated to whole points, so 11.8 becomes 11; the font takes effect at
		/// the next Reconfig.
		/// </summary>
		public void SetFont(string fontName, float fontHeight)
		{
			FontName = fontName;
			FontSize = (int) fontHeight;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int FontSize
		{
			get
			{
				return fontSize;
			}

			// Clamped to 2 through 100; DoMagnify relies on this, since a clamped step leaves the
			// size unchanged and stops the zoom.
			set
			{
				fontSize = Clamp(value, 2, 100);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string FontName { get; set; }

		/// <summary>
		/// Rich-text attributes for one copied span: its colors, underline, and the bold or normal
		/// font on top of the base attributes.
		/// </summary>
		private NSMutableDictionary DictionaryFromSpan(Span span)
		{
			var attributes = new NSMutableDictionary(newLineAttributes);
			attributes.SetValueForKey(span.Background.ToNSColor(), NSStringAttributeKey.BackgroundColor);
			attributes.SetValueForKey(span.Foreground.ToNSColor(), NSStringAttributeKey.ForegroundColor);
			var underlineStyle = span.Underline ? NSNumber.FromInt32(1) : NSNumber.FromInt32(0);
			attributes.SetValueForKey(underlineStyle, NSStringAttributeKey.UnderlineStyle);
			var spanFont = span.Bold ? boldFont : normalFont;
			attributes.SetValueForKey(spanFont, NSStringAttributeKey.Font);

			return attributes;
		}

		/// <summary>
		/// Copies the 16 palette NSColors into the SKColor array that drawing reads.
		/// </summary>
		private void PlatformApplyColors()
		{
			for (var i = 0; i < 16; i++)
			{
				terminalColors[i] = TerminalColors[i].ToSKColor();
			}
		}

		/// <summary>
		/// Reads the general pasteboard string; the index argument is not used.
		/// </summary>
		protected string PlatformGetClipboard(int clipboardIndex)
		{
			return NSPasteboard.GeneralPasteboard.GetStringForType((string)NSPasteboardType.String.GetConstant());
		}

		private void PlatformInvalidate()
		{
			NeedsDisplay = true;
		}

		/// <summary>
		/// Converts a cell rectangle to view points and flips it to AppKit's bottom-up y. Example:
		/// cells 2 by 3 at column 5, row 4, with 7 by 14 point cells, Pad 2 and frame height 400,
		/// give x 37, width 14, height 42, and y 400 - 58 - 42 = 300.
		/// </summary>
		private void PlatformInvalidateCells(int x, int y, int w, int h)
		{
			var rect = new CGRect(x * ScaledCellWidth + Pad, y * ScaledCellHeight + Pad, w * ScaledCellWidth, h * ScaledCellHeight);
			rect.Y = Frame.Height - rect.Y - rect.Height;
			SetNeedsDisplayInRect(rect);
		}

		/// <summary>
		/// Forces redraw of this component.
		/// </summary>
		private void PlatformRedraw()
		{
			Display();
		}

		/// <summary>
		/// Font size in points is used as the Skia text size unchanged.
		/// </summary>
		private float PlatformTextSize(int fontSize)
		{
			return fontSize;
		}

		/// <summary>
		/// Queues the action on the main thread without waiting; used by timer callbacks, which
		/// System.Timers runs on the thread pool.
		/// </summary>
		protected void PlatformBeginInvoke(Action action)
		{
			BeginInvokeOnMainThread(action);
		}

		protected void PlatformInvoke(Action action)
		{
			InvokeOnMainThread(action);
		}

		/// <summary>
		/// Both scroll hooks repaint the whole view instead of moving pixels.
		/// </summary>
		private void PlatformScrollVertical(int scrollCount)
		{
			NeedsDisplay = true;
		}

		private void PlatformScrollHorizontal(int scrollCount)
		{
			NeedsDisplay = true;
		}

		/// <summary>
		/// Syncs the vertical scroller with the current view line: knob size is rows over total
		/// lines, position is viewLine over the scrollable range; a player also syncs the
		/// horizontal scroller.
		/// </summary>
		private void PlatformUpdateScroller()
		{
			if (viewCellCount.H < totalLineCount)
			{
				vscroll.Enabled = true;
				vscroll.KnobProportion = (NFloat)viewCellCount.H / (NFloat)totalLineCount;
			}
			else
			{
				vscroll.Enabled = false;
			}

			vscroll.FloatValue = (float)viewLine / (float)(totalLineCount - viewCellCount.H);

			if (isPlayer)
			{
				hscroll.KnobProportion = (NFloat)viewCellCount.W / (NFloat)terminalCellCount.W;
				hscroll.FloatValue = (float) xOffset / (float)(terminalCellCount.W - viewCellCount.W);
			}
		}

		/// <summary>
		/// Keeps the horizontal offset in step with the knob after a size change: the knob fraction
		/// times the column count gives the new offset, and the knob is set from that offset.
		/// </summary>
		private void PlatformUpdateScrollerHorizontal()
		{
			if (hscroll == null)
			{
				return;
			}

			SetHorizontalScroller();
			var newOffset = (int)(hscroll.FloatValue * terminalCellCount.W);
			DoScrollHorizontal(newOffset - xOffset);
			hscroll.FloatValue = (float)newOffset / (float)terminalCellCount.W;
		}

		/// <summary>
		/// Adds or removes the horizontal scroller, shrinking the vertical scroller and adding the
		/// corner filler as needed, then resizes the grid for the changed area; a request that
		/// matches the current state returns early.
		/// </summary>
		private void PlatformSetScrollerHorizontal(bool enabled)
		{
			if (enabled)
			{
				if (hscroll != null)
				{
					return;
				}

				// The temporary width is replaced by the full-width frame on the next line.
				var rect = new CGRect(0, 0, scrollerWidth * 5, scrollerWidth);
				hscroll = new NSScroller(rect);
				hscroll.Frame = new CGRect(0, 0, Frame.Width - scrollerWidth, scrollerWidth);
				hscroll.ScrollerStyle = NSScrollerStyle.Legacy;
				hscroll.AutoresizingMask = NSViewResizingMask.WidthSizable;
				hscroll.Enabled = true;
				hscroll.Target = this;
				hscroll.Action = new Selector("onhscroll:");
				AddSubview(hscroll);

				rect = vscroll.Frame;
				// The vertical scroller moves up by one strip so it does not overlap the
				// horizontal one at the bottom.
				rect.Y += scrollerWidth;
				rect.Height -= scrollerWidth;
				vscroll.Frame = rect;

				rect = new CGRect(Frame.Width - scrollerWidth, 0, scrollerWidth, scrollerWidth);
				corner = new NSScroller(rect);
				corner.ScrollerStyle = NSScrollerStyle.Legacy;
				corner.AutoresizingMask = NSViewResizingMask.MinXMargin;
				AddSubview(corner);
			}
			else
			{
				if (hscroll == null)
				{
					return;
				}

				hscroll.RemoveFromSuperview();
				hscroll = null;
				corner.RemoveFromSuperview();
				corner = null;

				var vscrollFrame = vscroll.Frame;
				vscrollFrame.Y = 0;
				vscrollFrame.Height = Frame.Height;
				vscroll.Frame = vscrollFrame;
			}

			AdjustSize();
		}

		/// <summary>
		/// Builds an attributed string from the selected lines and puts it on the pasteboard as
		/// plain text or RTF, depending on CopyAsPlainText; an empty selection leaves the
		/// pasteboard untouched.
		/// </summary>
		private void PlatformCopyToClipboard(TerminalScreen selectionScreen)
		{
			// Fonts and paragraph style are rebuilt on every copy from the current FontName and
			// FontSize, falling back to the system font when the name does not resolve.
			normalFont = NSFont.FromFontName(FontName, FontSize) ?? NSFont.SystemFontOfSize(FontSize);
			var fontManager = NSFontManager.SharedFontManager;
			boldFont = fontManager.ConvertFont(normalFont, NSFontTraitMask.Bold);
			paragraphStyle = new NSMutableParagraphStyle();
			paragraphStyle.SetParagraphStyle(NSParagraphStyle.Default);
			paragraphStyle.LineBreakMode = NSLineBreakMode.Clipping;
			paragraphStyle.ParagraphSpacing = 0;
			newLineAttributes = new NSDictionary(NSStringAttributeKey.Font, normalFont, NSStringAttributeKey.ParagraphStyle, paragraphStyle);
			lineFeed = new NSAttributedString("\n", newLineAttributes);
			var mutableAttrString = new NSMutableAttributedString();

			foreach (var line in selectionScreen)
			{
				foreach (var span in line)
				{
					// A width-zero span is the line-end marker that CopyRange and CopyBlock
					// append, so it becomes a newline.
					if (span.Width == 0)
					{
						mutableAttrString.Append(lineFeed);
						continue;
					}

					var attributes = DictionaryFromSpan(span);
					var textString = new NSMutableAttributedString(span.Text, attributes);
					mutableAttrString.Append(textString);
				}
			}

			if (mutableAttrString.Length == 0)
			{
				return;
			}

			// Clears the pasteboard only once there is something to put on it.
			NSPasteboard.GeneralPasteboard.ClearContents();

			if (CopyAsPlainText)
			{
				NSPasteboard.GeneralPasteboard.DeclareTypes(new[] { (string)NSPasteboardType.String.GetConstant() }, null);
				NSPasteboard.GeneralPasteboard.SetStringForType((string)(NSString)mutableAttrString.MutableString, (string)NSPasteboardType.String.GetConstant());
			}
			else
			{
				var range = new NSRange(0, mutableAttrString.Length);
				var documentAttributes = new NSAttributedStringDocumentAttributes();
				documentAttributes.DocumentType = NSDocumentType.RTF;
				var data = mutableAttrString.GetRtf(range, documentAttributes);
				NSPasteboard.GeneralPasteboard.SetDataForType(data, (string)NSPasteboardType.Rtf.GetConstant());
			}
		}

		/// <summary>
		/// Pastes the pasteboard's plain string; nothing happens when it is null or empty.
		/// </summary>
		public void PlatformPaste(NSObject sender)
		{
			var text = NSPasteboard.GeneralPasteboard.GetStringForType((string)NSPasteboardType.String.GetConstant());

			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			DoPaste(text);
		}

		/// <summary>
		/// Frame size in points that would show the requested cells; a zero dimension keeps the
		/// current frame size. Example: 80 columns, 7-point cells, Pad 2 and a 15-point scroller
		/// give 4 + 560 + 15 = 579.
		/// </summary>
		private SKSize PlatformSizeForTerminalCount(CellCount newCount)
		{
			var size = Frame.Size.ToSKSize();

			if (newCount.W > 0)
			{
				size.Width = Pad * 2 + (int) (newCount.W * cellWidth) + (float)scrollerWidth;
			}

			if (newCount.H > 0)
			{
				size.Height = Pad * 2 + (int) (newCount.H * cellHeight);

				if (hscroll != null)
				{
					size.Height += (float)scrollerWidth;
				}
			}

			return size;
		}

		#endregion

		/// <summary>
		/// Subclass hook that builds the Upper object CommonInit gives to the Terminal.
		/// </summary>
		internal abstract Core.Upper CreateUpper();
		
		internal Upper upper;

		protected bool disposed;

		/// <summary>
		/// Terminal text and attributes shared with the terminal; every read here takes
		/// lock(buffer).
		/// </summary>
		internal TerminalBuffer buffer = new TerminalBuffer();

		/// <summary>
		/// Log file currently open in the terminal, compared against LogFileName in Reconfig to
		/// decide whether to reopen.
		/// </summary>
		private string currentPrintFilePath;

		/// <summary>
		/// Last search text and options; Search reconfigures the buffer only when these change, so
		/// repeated calls go on to the next hit.
		/// </summary>
		private string currentSearch;
		private bool currentSearchCaseSensitive;
		private TextSearchType currentSearchType;

		/// <summary>
		/// Requested fixed size; both dimensions positive means fixed or fit mode.
		/// </summary>
		protected CellCount fixedCellCount;

		private readonly DynamicProperty<string> zmodemDownloadDirectory = new DynamicProperty<string>(null);
		private readonly DynamicProperty<string[]> zmodemUploadFiles = new DynamicProperty<string[]>(null);

		private bool hasLoggedFont;
		/// <summary>
		/// Starts a second in the past so the first OnNewData calls ActualizeData at once rather
		/// than waiting for the paint timer.
		/// </summary>
		private int lastActualize = Environment.TickCount - 1000;
		/// <summary>
		/// Canvas scale, 1 by 1 except in fit and player-fit modes, where it stretches the grid
		/// over the view.
		/// </summary>
		private SKPoint scale = new SKPoint(1, 1);
		/// <summary>
		/// URL highlighting item that Reconfig adds to the syntax items with the URL flag; null
		/// turns clickable links off.
		/// </summary>
		private SyntaxColoring.Item clickableUrl;
		private SyntaxColoringInternal syntax = new SyntaxColoringInternal();
		private string wordDelimiterString = string.Empty;

		/// <summary>
		/// Upper limits on grid size, applied when cells are computed from the view or set through
		/// FixedSize.
		/// </summary>
		private const int MAX_COLUMN_COUNT = 6000;
		private const int MAX_ROW_COUNT = 4000;

		#region Terminal UI

		/// <summary>
		/// Set when the terminal size changes, so the next ActualizeData finds the view line again
		/// from viewIndex and redraws everything.
		/// </summary>
		private bool isResized;

		/// <summary>
		/// Set by Enter or ResetScroll so the next ActualizeData jumps to the bottom even when
		/// scrolled up.
		/// </summary>
		private bool isKeyReset;

		/// <summary>
		/// Number of columns scrolled off the left side when the terminal is wider than the view.
		/// </summary>
		private int xOffset;

		/// <summary>
		/// True in fit mode, or for a player with PlayerFit; zooming is disabled then and the font
		/// is sized at 10 before scaling.
		/// </summary>
		private bool IsFit
		{
			get
			{
				if (!isPlayer)
				{
					return GetResizeMode() == ResizeMode.Fit;
				}

				return PlayerFit;
			}
		}

		private float ScaledCellWidth
		{
			get { return cellWidth * scale.X; }
		}

		private float ScaledCellHeight
		{
			get { return cellHeight * scale.Y; }
		}

		/// <summary>
		/// Brings the cached screen in line with the buffer under its lock: moves the view line,
		/// keeps selections valid, scrolls or clears cached rows, refills changed rows, and updates
		/// cursor and scroller state, then redraws.
		/// </summary>
		private void ActualizeData()
		{
			lock (buffer)
			{
				LockInfo lockInfo;
				// Locking the view returns how the buffer changed since the last lock; the fields
				// used below come from it.
				buffer.LockView(out lockInfo, isSpanFast);
				UpdatePalette();

				// Lines trimmed from the top of backscroll shift every line number down, so the
				// view line drops by the same count to stay on the same text.
				viewLine -= lockInfo.DeletedLineCount;
				cursor.Y -= lockInfo.NewLineCount;

				// Block selections are stored as line numbers and move with trimmed lines; a block
				// whose bottom has scrolled out, or lies below the first rewritten line, is
				// dropped.
				if (selectionState == SelectionState.BLOCK)
				{
					blockUpperLeft.Line -= lockInfo.DeletedLineCount;

					if (blockUpperLeft.Line < 0)
					{
						blockUpperLeft.Line = 0;
					}

					blockLowerRight.Line -= lockInfo.DeletedLineCount;

					if (blockLowerRight.Line < 0 || (buffer.InvalidatedLine >= 0 && buffer.InvalidatedLine < blockLowerRight.Line))
					{
						selectionState = SelectionState.NONE;
					}
				}
				else if (selectionState != SelectionState.NONE)
				{
					// Linear selections are text indexes and move with trimmed characters; the
					// selection is dropped when its end was trimmed or lies after the first
					// rewritten index.
					selectionStart -= lockInfo.DeletedCount;

					if (selectionStart < 0)
					{
						selectionStart = 0;
					}

					selectionEnd -= lockInfo.DeletedCount;

					if (selectionEnd < 0 || buffer.Invalidated.ti < selectionEnd)
					{
						selectionState = SelectionState.NONE;
					}
				}

				// Top line of the last full screen. Example: 100 backscroll lines, 24 rows and 24
				// visible rows give 100.
				var maxLine = lockInfo.BackscrollLineCount + lockInfo.RowCount - viewCellCount.H;

				if (maxLine < 0)
				{
					maxLine = 0;
				}

				int newViewLine = viewLine;

				// The choice of new view line has an order: a selection change redraws in place, a
				// resize finds the line again from viewIndex, a pending scroll moves by its
				// amount, and otherwise the view jumps to the bottom when following output or
				// reset by a key.
				if (selectionChanged)
				{
					selectionChanged = false;

					if (selectionState == SelectionState.NONE)
					{
						terminalScreen.Clear();
						PlatformInvalidate();
					}
					else if (selectionState == SelectionState.BLOCK)
					{
						terminalScreen.Clear();
						PlatformInvalidate();
					}
					else
					{
						terminalScreen.Clear();
						PlatformInvalidate();
					}
				}
				else if (isResized)
				{
					newViewLine = buffer.LineFromIndex(viewIndex);
					terminalScreen.Clear();
					PlatformInvalidate();
					isResized = false;
				}
				else if (pendingScroll != 0)
				{
					newViewLine += pendingScroll;
					pendingScroll = 0;

					// A pending scroll that reaches either end stops the drag auto-scroll timer.
					if (newViewLine <= 0 || newViewLine >= maxLine)
					{
						autoScrollDirection = 0;
						timerScroll.Enabled = false;
					}
				}
				else if (ResetScrollOnDisplay || !isScrolledUp || isKeyReset)
				{
					newViewLine = maxLine;
					isScrolledUp = false;
					isKeyReset = false;
				}

				if (newViewLine < 0)
				{
					newViewLine = 0;
				}
				else if (newViewLine >= maxLine)
				{
					newViewLine = maxLine;
				}

				var isNewAlternate = lockInfo.IsAlternate;

				// A switch between main and alternate screen, or a buffer redraw request,
				// invalidates every cached row; otherwise the cached rows shift by the change in
				// view line.
				if (isNewAlternate != isAlternate || lockInfo.NeedsRedraw)
				{
					terminalScreen.Clear();
					PlatformInvalidate();
				}
				else
				{
					var lineChange = newViewLine - viewLine;
					ScrollScreen(lineChange);
				}

				// When leaving the alternate screen, a selection extending past the main screen's
				// text is dropped.
				if (isAlternate && !isNewAlternate)
				{
					if (selectionState == SelectionState.BLOCK)
					{
						if (blockLowerRight.Line > lockInfo.BackscrollLineCount + lockInfo.RowCount)
						{
							selectionState = SelectionState.NONE;
						}
					}
					else if (selectionState != SelectionState.NONE)
					{
						if (selectionEnd > lockInfo.EndIndex)
						{
							selectionState = SelectionState.NONE;
						}
					}
				}

				int newDataRow;

				if (lockInfo.TailDeleteLine < 0)
				{
					newDataRow = terminalScreen.Count - 1;
				}
				else
				{
					newDataRow = lockInfo.TailDeleteLine - maxLine;
				}

				viewLine = newViewLine;

				// With syntax coloring, the line before the first changed index is recolored too,
				// and one more row is rebuilt so a match spanning that line is repainted.
				if (SyntaxColoring.IsActive && buffer.Invalidated.ai < buffer.Attributes.Count)
				{
					var index = buffer.Invalidated;

					if (index.ti < 0)
					{
						index.ti = 0;
						index.ai = 0;
					}

					buffer.PreviousLine(ref index);
					syntax.ClearSyntaxColoring(buffer, index);
					newDataRow--;
				}

				FillScreen(newDataRow);
				// Offset from terminal rows to view rows. Example: 100 backscroll lines and
				// viewLine 90 give 10, so cursor row 3 is drawn at view row 13.
				viewOffset = lockInfo.BackscrollLineCount - viewLine;

				// Both the old and new cursor cells are invalidated, two cells wide, so neither a
				// stale nor a missing cursor is left.
				if (lockInfo.CursorX != cursor.X || lockInfo.CursorY != cursor.Y || isCursorVisible != lockInfo.IsCursorVisible)
				{
					if (isCursorVisible)
					{
						PlatformInvalidateCells(cursor.X, cursor.Y + viewOffset, 2, 1);
					}

					if (lockInfo.IsCursorVisible)
					{
						PlatformInvalidateCells(lockInfo.CursorX, lockInfo.CursorY + viewOffset, 2, 1);
					}
				}

				SpanInfo cursorSpanInfo;
				buffer.GetCursorSpan(out cursorSpanInfo);
				cursorSpan = new Span(cursorSpanInfo.Text, cursorSpanInfo.CharCount);
				// Metrics are copied out after the view is unlocked and before the buffer lock is
				// released; the cursor invalidation above uses the old values, so they are stored
				// only now.
				buffer.UnlockView();
				totalLineCount = lockInfo.BackscrollLineCount + lockInfo.RowCount;
				terminalCellCount.H = lockInfo.RowCount;
				terminalCellCount.W = lockInfo.ColumnCount;
				isAlternate = lockInfo.IsAlternate;
				isCursorVisible = lockInfo.IsCursorVisible;
				cursor.X = lockInfo.CursorX;
				cursor.Y = lockInfo.CursorY;
				isScrolledUp = viewLine < maxLine;
			}

			// Time of this refresh; OnNewData uses it to throttle the next one.
			lastActualize = Environment.TickCount;
			PlatformUpdateScroller();
			PlatformRedraw();
		}

		/// <summary>
		/// Stretches the recorded grid over the padded view. Example: 80 by 24 cells of 7 by 14
		/// points make 560 by 336; a view of 1124 by 676 gives scale 2 by 2.
		/// </summary>
		protected void AdjustPlayerScale(bool invalidate)
		{
			var w = cellWidth * buffer.CellCount.W;
			var h = cellHeight * buffer.CellCount.H;
			var sw = viewSize.Width - Pad * 2;
			var sh = viewSize.Height - Pad * 2;
			scale = new SKPoint(sw / w, sh / h);

			if (invalidate)
			{
				PlatformInvalidate();
			}
		}

		/// <summary>
		/// Recomputes visible cells, then sizes buffer and terminal for the resize mode; reports
		/// whether the visible cell count or the terminal size changed.
		/// </summary>
		protected virtual void AdjustTerminalSize(out bool viewSizeChanged, out bool terminalSizeChanged)
		{
			terminalSizeChanged = false;
			viewSizeChanged = CalculateViewCellCount();

			switch (GetResizeMode())
			{
				case ResizeMode.Normal:
				{
					// Normal mode follows the view but never below 20 columns by 5 rows;
					// terminal.SetSize runs only when the buffer size changed.
					var w = Clamp(viewCellCount.W, 20, Int32.MaxValue);
					var h = Clamp(viewCellCount.H, 5, Int32.MaxValue);

					lock (buffer)
					{
						terminalSizeChanged = buffer.SetSize(w, h);

						if (terminalSizeChanged)
						{
							terminal.SetSize(w, h);
						}
					}

					scale = new SKPoint(1, 1);
					break;
				}

				case ResizeMode.Fixed:
					break;

				case ResizeMode.Fit:
				{
					// Fit mode keeps the fixed size and scales drawing so the whole grid fills the
					// view.
					var w = cellWidth * fixedCellCount.W;
					var h = cellHeight * fixedCellCount.H;
					var sw = viewSize.Width - Pad * 2;
					var sh = viewSize.Height - Pad * 2;

					lock (buffer)
					{
						terminalSizeChanged = buffer.SetSize(fixedCellCount.W, fixedCellCount.H);

						if (terminalSizeChanged)
						{
							terminal.SetSize(fixedCellCount.W, fixedCellCount.H);
						}
					}

					scale = new SKPoint(sw / w, sh / h);
					break;
				}

				case ResizeMode.PlayerFit:
				{
					AdjustPlayerScale(false);
					break;
				}

				case ResizeMode.Player:
					break;
			}
		}

		/// <summary>
		/// Stores the new view size and resizes; a terminal size change also refreshes the screen
		/// at once. Returns whether the visible cell count changed.
		/// </summary>
		private bool AdjustTerminalSize(SKSize newSize)
		{
			viewSize = newSize;

			AdjustTerminalSize(out var viewSizeChanged, out var terminalSizeChanged);

			if (terminalSizeChanged)
			{
				isResized = true;
				ActualizeData();
			}

			return viewSizeChanged;
		}

		/// <summary>
		/// Runs syntax matching over up to one screen of line groups, starting one line back from
		/// the index so a match crossing into it is found; stops early when the buffer has no more
		/// lines.
		/// </summary>
		private void ApplySyntaxColoring(TerminalBuffer.Index index)
		{
			var start = index;
			buffer.PreviousLine(ref start);
			int lines = 0;

			while (lines < buffer.CellCount.H)
			{
				int gotLines = buffer.NextLineGroup(ref index);

				if (gotLines == 0)
				{
					break;
				}

				syntax.SearchLine(buffer, start, index);

				lines += gotLines;
				start = index;
			}
		}

		/// <summary>
		/// Visible cells for the current mode: fixed size in fit mode, buffer size in player-fit
		/// mode, otherwise whole cells that fit inside the padded view, clamped to 1 through the
		/// maxima. Example: width 600, Pad 2 and 7-point cells give 85 columns. Returns true when
		/// the count changed.
		/// </summary>
		private bool CalculateViewCellCount()
		{
			int w, h;

			switch (GetResizeMode())
			{
				case ResizeMode.Fit:
					w = fixedCellCount.W;
					h = fixedCellCount.H;
					break;

				case ResizeMode.PlayerFit:
					w = buffer.CellCount.W;
					h = buffer.CellCount.H;
					break;

				default:
				{
					w = Clamp((int)((viewSize.Width - Pad * 2) / cellWidth), 1, MAX_COLUMN_COUNT);
					h = Clamp((int)((viewSize.Height - Pad * 2) / cellHeight), 1, MAX_ROW_COUNT);
					break;
				}
			}

			if (w != viewCellCount.W || h != viewCellCount.H)
			{
				viewCellCount.W = w;
				viewCellCount.H = h;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Clamps v into the range; when max is below min, min wins. Example: Clamp(5, 0, -1)
		/// returns 0.
		/// </summary>
		protected static int Clamp(int v, int min, int max)
		{
			if (max < min)
			{
				return min;
			}

			if (v < min)
			{
				return min;
			}

			if (v > max)
			{
				return max;
			}

			return v;
		}

		[MemberNotNull("SyntaxColoring", "upper", "terminal")]
		private void CommonInit()
		{
			upper = CreateUpper();
			terminal = new Terminal(buffer, upper);
			AutoWrapMode = true;
			BackscrollMax = 2000;
			BracketedPaste = TriState.Auto;
			LocalEcho = TriState.Auto;
			PasteDelay = 100;
			ResetScrollOnDisplay = true;
			SyntaxColoring = new SyntaxColoring();
			SendScrollWheel = true;
		}
		
		/// <summary>
		/// Copies the whole buffer; int.MaxValue as end covers every index.
		/// </summary>
		private void CopyAll()
		{
			CopyRange(0, int.MaxValue);
		}

		/// <summary>
		/// Copies a rectangular selection with attributes: each buffer line yields spans cut to the
		/// block's columns, trailing blanks are trimmed, and a width-zero span marks each line end.
		/// </summary>
		private void CopyBlock()
		{
			var selectionScreen = new TerminalScreen();

			lock (buffer)
			{
				buffer.LockBlock(blockUpperLeft.Line, blockLowerRight.Line);
				TerminalLine line = new TerminalLine();

				while (true)
				{
					SpanInfo spanInfo;
					var spanResult = buffer.GetBlockSpan(blockUpperLeft.X, blockLowerRight.X, out spanInfo);
					var span = new Span(spanInfo.Text, spanInfo.CharCount);
					SetSpanAttributes(span, spanInfo.Attribute);
					span.RemovePlaceHolders();

					if (span.Width > 0)
					{
						line.Add(span);
					}

					if (spanResult == TerminalSpanResult.TERMINAL_SPAN_LAST)
					{
						line.TrimEnd();
						selectionScreen.Add(line);
						break;
					}

					if (spanResult == TerminalSpanResult.TERMINAL_SPAN_NEW_LINE)
					{
						line.TrimEnd();
						line.Add(new Span(0));
						selectionScreen.Add(line);
						line = new TerminalLine();
					}
				}
			}

			PlatformCopyToClipboard(selectionScreen);
		}

		/// <summary>
		/// Copies a linear range with attributes; lines break at hard newlines, and also at wraps
		/// when PreserveFormatingOnCopy is on.
		/// </summary>
		private void CopyRange(int start, int end)
		{
			var selectionScreen = new TerminalScreen();

			lock (buffer)
			{
				buffer.LockSelection(start, end);
				var line = new TerminalLine();

				while (true)
				{
					SpanInfo info;
					var r = buffer.GetSpan(out info);
					var span = new Span(info.Text, info.CharCount);
					SetSpanAttributes(span, info.Attribute);
					span.RemovePlaceHolders();

					if (span.Width > 0)
					{
						line.Add(span);
					}

					if (r == TerminalSpanResult.TERMINAL_SPAN_LAST)
					{
						line.TrimEnd();
						selectionScreen.Add(line);
						break;
					}

					if ((r != TerminalSpanResult.TERMINAL_SPAN_NEW_LINE) && (!PreserveFormatingOnCopy || (r != TerminalSpanResult.TERMINAL_SPAN_WRAP)))
					{
						continue;
					}

					line.TrimEnd();
					line.Add(new Span(0));
					selectionScreen.Add(line);
					line = new TerminalLine();
				}
			}

			PlatformCopyToClipboard(selectionScreen);
		}

		/// <summary>
		/// Copies the current selection; nothing happens with no selection.
		/// </summary>
		private void CopySelection()
		{
			if (selectionState == SelectionState.NONE)
			{
				return;
			}

			if (selectionState == SelectionState.BLOCK)
			{
				CopyBlock();
			}
			else
			{
				CopyRange(selectionStart, selectionEnd);
			}
		}

		/// <summary>
		/// Multi-line text goes through MultilineWarning first when a handler is set; it can cancel
		/// the paste or supply replacement text.
		/// </summary>
		private void DoPaste(string text)
		{
			if (MultilineWarning != null && text.IndexOfAny(new[] { '\r', '\n' }) >= 0)
			{
				var (proceed, newText) = MultilineWarning(this, text);

				if (!proceed)
				{
					return;
				}

				text = newText;
			}

			terminal.SendPaste(text, false);
		}

		/// <summary>
		/// Plain text of a block selection, one line per buffer line, with trailing whitespace
		/// trimmed from the last span of each line.
		/// </summary>
		private string StringFromBlock()
		{
			var builder = new StringBuilder();

			lock (buffer)
			{
				buffer.LockBlock(blockUpperLeft.Line, blockLowerRight.Line);

				while (true)
				{
					SpanInfo spanInfo;
					var spanResult = buffer.GetBlockSpan(blockUpperLeft.X, blockLowerRight.X, out spanInfo);
					var span = new Span(spanInfo.Text, spanInfo.CharCount);
					span.RemovePlaceHolders();

					if (span.Width > 0)
					{
						if (spanResult == TerminalSpanResult.TERMINAL_SPAN_LAST || spanResult == TerminalSpanResult.TERMINAL_SPAN_NEW_LINE)
						{
							span.Text = span.Text.TrimEnd();
						}

						builder.Append(span.Text);
					}

					if (spanResult == TerminalSpanResult.TERMINAL_SPAN_LAST)
					{
						break;
					}

					if (spanResult == TerminalSpanResult.TERMINAL_SPAN_NEW_LINE)
					{
						builder.AppendLine();
					}
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Plain text of a text-index range; line breaks are added at hard newlines, and at wraps
		/// too when PreserveFormatingOnCopy is on, so wrapped lines otherwise join.
		/// </summary>
		private string StringFromRange(int start, int end)
		{
			var builder = new StringBuilder();

			lock (buffer)
			{
				buffer.LockSelection(start, end);

				while (true)
				{
					SpanInfo info;
					var r = buffer.GetSpan(out info);
					var span = new Span(info.Text, info.CharCount);
					span.RemovePlaceHolders();

					if (span.Width > 0)
					{
						builder.Append(span.Text);
					}

					if (r == TerminalSpanResult.TERMINAL_SPAN_LAST)
					{
						break;
					}

					if ((r != TerminalSpanResult.TERMINAL_SPAN_NEW_LINE) && (!PreserveFormatingOnCopy || (r != TerminalSpanResult.TERMINAL_SPAN_WRAP)))
					{
						continue;
					}

					builder.AppendLine();
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Shows or hides composition text at the cursor, moved left when it would run past the
		/// right edge. Example: 80 columns, cursor at 78 and width 4 start the text at column 76.
		/// </summary>
		public void SetFloatingText(string text)
		{
			var row = cursor.Y + viewOffset;
			var column = cursor.X;

			if (string.IsNullOrEmpty(text))
			{
				// When hiding, the cells the old text covered are invalidated so the terminal text
				// underneath repaints.
				if (floatingText != null)
				{
					if (column + floatingText.Width > viewCellCount.W)
					{
						column = viewCellCount.W - floatingText.Width;
					}

					PlatformInvalidateCells(column, row, floatingText.Width, 1);
				}

				floatingText = null;
				return;
			}

			floatingText = new Span(text);

			if (column + floatingText.Width > viewCellCount.W)
			{
				column = viewCellCount.W - floatingText.Width;
			}

			PlatformInvalidateCells(column, row, floatingText.Width, 1);
		}

		/// <summary>
		/// Turns cursor drawing on or off and repaints its cells.
		/// </summary>
		protected void ShowCursor(bool showCursor)
		{
			isCursorOn = showCursor;
			PlatformInvalidateCells(cursor.X, cursor.Y + viewOffset, cursorSpan.Width, 1);
		}

		/// <summary>
		/// Marks this view as a player: FixedSize is ignored from then on, resize mode follows
		/// PlayerFit, and the horizontal scroller is added.
		/// </summary>
		protected void SetAsPlayer()
		{
			isPlayer = true;
			PlatformSetScrollerHorizontal(true);
		}

		/// <summary>
		/// Double click: if the first press went to the application, this press is reported to it
		/// too; otherwise the word around the first click's position is selected and becomes the
		/// anchor for dragging.
		/// </summary>
		private void DoDoubleClick()
		{
			if (isSentLeftDown)
			{
				SendMouse(TerminalButton.LEFT, TerminalEvent.MOUSE_DOWN, mouseLast.X, mouseLast.Y);
				return;
			}

			lock (buffer)
			{
				var info = SelectWord(selectionMove);
				selectionAnchorLeft = info.StartIndex;
				selectionAnchorRight = info.EndIndex;
				UpdateSelection(selectionMove);
				selectionState = SelectionState.WORD;
			}

			selectionChanged = true;
			ActualizeData();
		}

		/// <summary>
		/// Guarded so repeated focus notifications do not restart the blink timer or invalidate
		/// again.
		/// </summary>
		private void DoFocusGained()
		{
			if (isFocused)
			{
				return;
			}

			isFocused = true;
			timerBlink.Enabled = CursorBlink;

			if (!isCursorVisible)
			{
				return;
			}

			PlatformInvalidateCells(cursor.X, cursor.Y + viewOffset, cursorSpan.Width, 1);
		}

		/// <summary>
		/// Stops blinking and makes the cursor visible, so the outline for an unfocused view is
		/// drawn steadily.
		/// </summary>
		private void DoFocusLost()
		{
			if (!isFocused)
			{
				return;
			}

			isFocused = false;
			timerBlink.Enabled = false;
			isBlinkedOut = false;

			if (!isCursorVisible)
			{
				return;
			}

			PlatformInvalidateCells(cursor.X, cursor.Y + viewOffset, cursorSpan.Width, 1);
		}

		/// <summary>
		/// Changes the font size by -delta points and resizes; ignored in fit modes or when
		/// DisableControlWheel is set. Example: delta 1 takes 11 to 10; at the 100-point limit a
		/// delta of -1 changes nothing and returns early.
		/// </summary>
		private void DoMagnify(int delta)
		{
			if (DisableControlWheel || IsFit)
			{
				return;
			}

			var oldSize = FontSize;
			FontSize -= delta;

			if (FontSize == oldSize)
			{
				return;
			}

			SetTerminalFontSize();

			// A changed terminal size needs a full refresh; a changed view only needs a repaint
			// and scroller sync.
			AdjustTerminalSize(out var viewSizeChanged, out var terminalSizeChanged);

			if (terminalSizeChanged)
			{
				isResized = true;
				ActualizeData();
			}
			else if (viewSizeChanged)
			{
				PlatformInvalidate();
				PlatformUpdateScroller();
				PlatformUpdateScrollerHorizontal();
			}
		}

		/// <summary>
		/// Starts a press: Ctrl overrides mouse reporting; otherwise the application gets the press
		/// when it asks for it. Shift extends an existing selection, Option starts a block
		/// selection, and a plain press sets the anchor for a linear one.
		/// </summary>
		private void DoMouseDown(int x, int y)
		{
			mouseDown.X = x;
			mouseDown.Y = y;
			mouseLast.X = mouse.X;
			mouseLast.Y = mouse.Y;
			isSelectOverride = (terminalModifiers & TerminalModifier.CTRL) != 0;
			isSentLeftDown = false;

			if (!isSelectOverride)
			{
				if (terminal.WantsMouse(TerminalEvent.MOUSE_DOWN))
				{
					isSentLeftDown = SendMouse(TerminalButton.LEFT, TerminalEvent.MOUSE_DOWN, mouse.X, mouse.Y);

					if (isSentLeftDown)
					{
						return;
					}
				}
			}

			if ((terminalModifiers & TerminalModifier.SHIFT) != 0)
			{
				if (ExtendSelection())
				{
					return;
				}
			}

			// Any older selection is cleared before a new one can start.
			if (selectionState != SelectionState.NONE)
			{
				selectionState = SelectionState.NONE;
				selectionChanged = true;
				ActualizeData();
			}

			if ((terminalModifiers & TerminalModifier.ALT) != 0)
			{
				// A selectionStart of -1 tells DoMouseDrag to build a block selection; the block
				// anchor is in buffer lines, so viewLine is added.
				selectionStart = -1;
				blockAnchor.X = mouse.X;
				blockMove.X = mouse.X;
				blockAnchor.Line = mouse.Y + viewLine;
				blockMove.Line = mouse.Y + viewLine;
				return;
			}

			lock (buffer)
			{
				selectionStart = buffer.IndexFromCoord(viewIndex, mouse.X, mouse.Y);

				// With PreserveFormatingOnCopy, a press in the blank area past a line's text
				// anchors on the whole blank run that SelectBlankEnd reports.
				if (PreserveFormatingOnCopy)
				{
					var info = SelectBlankEnd(mouse.X, selectionStart);
					selectionAnchorLeft = info.StartIndex;
					selectionAnchorRight = info.EndIndex;
				}
				else
				{
					selectionAnchorLeft = selectionStart;
					selectionAnchorRight = selectionStart;
				}
			}

			selectionMove = selectionStart;
		}

		/// <summary>
		/// Drag handling: reports drags to the application when it owns the press, starts or stops
		/// auto-scroll while the mouse is above or below the view, waits for a small movement
		/// before starting a selection, then extends it.
		/// </summary>
		private void DoMouseDrag(int x, int y)
		{
			if (isSentLeftDown)
			{
				if (terminal.WantsMouse(TerminalEvent.MOUSE_DRAG))
				{
					SendMouse(TerminalButton.LEFT, TerminalEvent.MOUSE_DRAG, mouse.X, mouse.Y);
				}

				return;
			}

			if (mouseOverflow.Y < 0)
			{
				// The timer is already running in the same direction, and a block's column has not
				// changed, so nothing needs updating.
				if (autoScrollDirection == mouseOverflow.Y && (selectionState != SelectionState.BLOCK || mouse.X == mouseLast.X))
				{
					return;
				}

				if (selectionStart >= 0)
				{
					// For linear selections the row edge is used during auto-scroll, column 0
					// going up and the last column going down.
					mouse.X = 0;
				}

				autoScrollDirection = mouseOverflow.Y;
				timerScroll.Enabled = true;
			}
			else if (mouseOverflow.Y > 0)
			{
				if (autoScrollDirection == mouseOverflow.Y && (selectionState != SelectionState.BLOCK || mouse.X == mouseLast.X))
				{
					return;
				}

				if (selectionStart >= 0)
				{
					mouse.X = viewCellCount.W - 1;
				}

				autoScrollDirection = mouseOverflow.Y;
				timerScroll.Enabled = true;
			}
			else
			{
				autoScrollDirection = 0;
				timerScroll.Enabled = false;
			}

			if (selectionState == SelectionState.NONE)
			{
				// Movement threshold: a quarter cell across or half a cell down, or reaching a new
				// cell. Example: 8 by 16 point cells need more than 2 points across or 8 down.
				if (Math.Abs(x - mouseDown.X) > ScaledCellWidth / 4 || Math.Abs(y - mouseDown.Y) > ScaledCellHeight / 2 || mouse.X != mouseLast.X || mouse.Y != mouseLast.Y)
				{
					selectionState = selectionStart < 0 ? SelectionState.BLOCK : SelectionState.NORMAL;
				}
				else
				{
					return;
				}
			}

			if (selectionState == SelectionState.BLOCK)
			{
				if (mouse.X + mouseOverflow.X == mouseLast.X && mouse.Y == mouseLast.Y)
				{
					return;
				}

				UpdateBlock(mouse.X, mouse.Y + viewLine);
			}
			else
			{
				if (mouse.X + mouseOverflow.X == mouseLast.X && mouse.Y == mouseLast.Y)
				{
					return;
				}

				lock (buffer)
				{
					var index = buffer.IndexFromCoord(viewIndex, mouse.X, mouse.Y);

					// Dragging left past the pad below the start ends the selection at the last
					// column of the previous row, so the row break is selected instead of the
					// first cell.
					if ((selectionState != SelectionState.LINE && mouseOverflow.X < 0) && (index > selectionStart && mouse.Y > 0))
					{
						mouse.X = viewCellCount.W - 1;
						mouse.Y--;
						index = buffer.IndexFromCoord(viewIndex, mouse.X, mouse.Y);
					}

					WordInfo info;

					// Normal mode extends by character, word mode by whole words, and line mode by
					// whole lines, picking the far edge of the unit on the side the mouse is on.
					if (selectionState == SelectionState.NORMAL)
					{
						if (PreserveFormatingOnCopy)
						{
							info = SelectBlankEnd(mouse.X, index);

							if (index < selectionAnchorLeft)
							{
								UpdateSelection(info.StartIndex);
							}
							else
							{
								UpdateSelection(info.EndIndex);
							}
						}
						else
						{
							UpdateSelection(index);
						}
					}
					else if (selectionState == SelectionState.WORD)
					{
						info = SelectWord(index);

						if (index < selectionAnchorLeft)
						{
							UpdateSelection(info.StartIndex);
						}
						else
						{
							UpdateSelection(info.EndIndex);
						}
					}
					else
					{
						info = SelectLine(index);

						if (index < selectionAnchorLeft)
						{
							UpdateSelection(info.StartIndex);
						}
						else
						{
							UpdateSelection(info.EndIndex);
						}
					}
				}
			}

			selectionChanged = true;
			ActualizeData();
			mouseLast.X = mouse.X;
			mouseLast.Y = mouse.Y;
		}

		/// <summary>
		/// Reports plain motion only when the application asked for move events.
		/// </summary>
		private void DoMouseMotion(int x, int y)
		{
			if (terminal.WantsMouse(TerminalEvent.MOUSE_MOVE))
			{
				SendMouse(TerminalButton.LEFT, TerminalEvent.MOUSE_MOVE, mouse.X, mouse.Y);
			}
		}

		/// <summary>
		/// Release: reports it to the application when it owned the press; otherwise finishes
		/// auto-scroll at the view edge, copies when auto-copy is on, or raises UrlClicked when the
		/// released cell is part of a marked URL.
		/// </summary>
		private void DoMouseUp(int x, int y, bool autoCopy)
		{
			if (isSentLeftDown && terminal.WantsMouse(TerminalEvent.MOUSE_UP))
			{
				SendMouse(TerminalButton.LEFT, TerminalEvent.MOUSE_UP, mouse.X, mouse.Y);
				return;
			}

			// While auto-scrolling, the selection is set to the visible edge in the scroll
			// direction before the timer stops, so its end matches what is shown.
			if (timerScroll.Enabled)
			{
				if (autoScrollDirection < 0)
				{
					if (selectionState == SelectionState.BLOCK)
					{
						UpdateBlock(mouseLast.X, viewLine);
					}
					else
					{
						UpdateSelection(viewIndex);
					}
				}
				else if (autoScrollDirection > 0)
				{
					if (selectionState == SelectionState.BLOCK)
					{
						UpdateBlock(mouseLast.X, viewLine + viewCellCount.H);
					}
					else
					{
						UpdateSelection(buffer.IndexFromCoord(viewIndex, viewCellCount.W - 1, viewCellCount.H - 1));
					}
				}
			}

			timerScroll.Stop();

			if (autoCopy && selectionState != SelectionState.NONE)
			{
				CopySelection();
				return;
			}

			if (UrlClicked != null)
			{
				string url = null;

				lock (buffer)
				{
					var index = buffer.IndexFromCoord(viewIndex, mouse.X, mouse.Y);

					// A zero code point means an empty cell, which cannot belong to a link.
					if (buffer.GetCodepoint(index) != 0)
					{
						var textIndex = buffer.IndexFromTextIndex(index);

						// The first attribute of the cell's attribute run carries the URL flag
						// that Reconfig gives to the clickable URL item.
						if ((buffer.Attributes.At(textIndex.ai)[0].Flags & CharacterAttribute.CA_URL) != 0)
						{
							var info = buffer.GetUrl(textIndex);
							url = StringFromRange(info.StartIndex, info.EndIndex);
						}
					}
				}

				if (url != null)
				{
					UrlClicked(this, new UrlClickedEventArgs { Url = url });
				}
			}
		}

		/// <summary>
		/// Wheel handling in order: Ctrl zooms; an application asking for mouse reports gets wheel
		/// button presses; on the alternate screen the wheel sends arrow keys; otherwise it scrolls
		/// backscroll. Example: a count of -3 sends three wheel-up presses or three UP keys.
		/// </summary>
		private void DoMouseWheel(int scrollCount, int scrollMultiplier, int x, int y)
		{
			if ((terminalModifiers & TerminalModifier.CTRL) != 0)
			{
				DoMagnify(scrollCount);
				return;
			}

			// Cell under the pointer, clamped into the grid, for the mouse reports.
			var mouseX = Clamp((int) (x / ScaledCellWidth), 0, viewCellCount.W - 1);
			var mouseY = Clamp((int) (y / ScaledCellHeight), 0, viewCellCount.H - 1);
			
			if (SendScrollWheel)
			{
				if (terminal.WantsMouse(TerminalEvent.MOUSE_DOWN))
				{
					if (scrollCount < 0)
					{
						for (int i = 0; i < -scrollCount; i++)
						{
							terminal.SendMouse(TerminalButton.WHEEL_UP, TerminalEvent.MOUSE_DOWN, mouseX, mouseY);
						}
					}
					else if (scrollCount > 0)
					{
						for (int i = 0; i < scrollCount; i++)
						{
							terminal.SendMouse(TerminalButton.WHEEL_DOWN, TerminalEvent.MOUSE_DOWN, mouseX, mouseY);
						}
					}
					
					return;
				}

				if (buffer.IsAlternate)
				{
					if (scrollCount < 0)
					{
						for (int i = 0; i < -scrollCount; i++)
						{
							terminal.Send(TerminalKeys.TERMINAL_KEY_UP, TerminalModifier.NONE);
						}
					}
					else if (scrollCount > 0)
					{
						for (int i = 0; i < scrollCount; i++)
						{
							terminal.Send(TerminalKeys.TERMINAL_KEY_DOWN, TerminalModifier.NONE);
						}
					}

					return;
				}
			}

			DoScroll(scrollCount * scrollMultiplier);
		}

		/// <summary>
		/// Scrolls horizontally only when the terminal and view widths differ.
		/// </summary>
		private void DoMouseWheelHorizontal(int scrollCount, int scrollMultiplier, int x, int y)
		{
			if (terminalCellCount.W == viewCellCount.W)
			{
				return;
			}

			DoScrollHorizontal(scrollCount * scrollMultiplier);
		}

		/// <summary>
		/// Paints in four passes over the cached rows: non-default backgrounds, selection, text,
		/// then cursor or composition text. The canvas is moved by the pad and the horizontal
		/// offset and scaled, so everything after is in unscaled cell units.
		/// </summary>
		private void DoPaintSurface(SKCanvas canvas)
		{
			SKPoint offset = new SKPoint(Pad - xOffset * cellWidth, Pad);
			backPaint.Color = normalBackground;
			backPaint.IsStroke = false;
			canvas.DrawPaint(backPaint);

			// Selection edges are rebuilt during this paint; X of -1 means not found.
			selectionStartPos = selectionEndPos = new CellCoord { X = -1 };
			canvas.Translate(offset);
			canvas.Scale(scale);
			var line = 0;
			var column = 0;

			var rect = new SKRect();

			// Draw span backgrounds.
			foreach (var terminalLine in terminalScreen)
			{
				rect.Top = line * cellHeight;
				rect.Bottom = rect.Top + cellHeight;
				rect.Left = 0;
				rect.Right = viewSize.Width;

				// Rows outside the dirty clip are skipped in each pass.
				if (!canvas.QuickReject(rect))
				{
					foreach (var span in terminalLine)
					{
						if (span.Background != normalBackground)
						{
							rect.Left = column * cellWidth;
							rect.Right = rect.Left + span.Width * cellWidth;
							backPaint.Color = span.Background;
							canvas.DrawRect(rect, backPaint);
						}

						column += span.Width;
					}
				}

				line++;
				column = 0;
			}

			// Draw selection.
			if (selectionState == SelectionState.BLOCK)
			{
				// Block rows are clamped to the visible range, so a block partly scrolled away is
				// drawn only where it shows.
				var x = Clamp(blockUpperLeft.Line - viewLine, 0, viewCellCount.H);
				var y = Clamp(blockLowerRight.Line - viewLine, 0, viewCellCount.H);
				rect.Left = blockUpperLeft.X * cellWidth;
				rect.Top = x * cellHeight;
				rect.Right = blockLowerRight.X * cellWidth;
				rect.Bottom = y * cellHeight;
				backPaint.Color = selectionBackground;
				canvas.DrawRect(rect, backPaint);
			}
			else if (selectionState != SelectionState.NONE)
			{
				line = 0;
				column = 0;

				foreach (var terminalLine in terminalScreen)
				{
					rect.Top = line * cellHeight;
					rect.Bottom = rect.Top + cellHeight;
					rect.Left = 0;
					rect.Right = viewSize.Width;

					if (!canvas.QuickReject(rect))
					{
						foreach (var span in terminalLine)
						{
							if (span.IsSelection)
							{
								if (span.IsSelectionStart)
								{
									selectionStartPos = new CellCoord
									{
										X = column,
										Y = line
									};
								}
								
								if (span.IsSelectionEnd)
								{
									selectionEndPos = new CellCoord
									{
										X = column + span.Width,
										Y = line
									};
								}

								rect.Left = column * cellWidth;
								rect.Right = (column + span.Width) * cellWidth;

								// In reverse mode the selection takes the text color as its
								// background.
								backPaint.Color = SelectionType == SelectionType.Reverse
									? span.Foreground
									: selectionBackground;

								canvas.DrawRect(rect, backPaint);
							}

							column += span.Width;
						}
					}

					line++;
					column = 0;
				}
			}

			// Draw foreground text.
			var isBoldNoColor = BoldText == BoldText.ChangeColor ? false : true;

			line = 0;
			column = 0;

			foreach (var terminalLine in terminalScreen)
			{
				rect.Top = line * cellHeight;
				rect.Bottom = rect.Top + cellHeight;
				rect.Left = 0;
				rect.Right = viewSize.Width;

				if (!canvas.QuickReject(rect))
				{
					foreach (var span in terminalLine)
					{
						rect.Left = column * cellWidth;
						rect.Right = rect.Left + span.Width * cellWidth;

						// Selected text uses the selection color, or in reverse mode the span's
						// background, unless the selection changes only the background.
						if (span.IsSelection && SelectionType != SelectionType.BackgroundOnly)
						{
							fontPaint.Color = SelectionType == SelectionType.Reverse ? span.Background : selectionForeground;
						}
						else
						{
							fontPaint.Color = span.Foreground;
						}

						// Fast spans come from monospaced fonts and are drawn in one call; the
						// rest are drawn one text element per cell.
						if (span.IsFast)
						{
							DrawFastSpan(canvas, span, rect.Left, rect.Bottom, isBoldNoColor);
						}
						else
						{
							DrawSpan(canvas, span, rect.Left, rect.Bottom, isBoldNoColor);
						}

						if (span.Underline)
						{
							canvas.DrawRect(rect.Left, rect.Bottom - 1, rect.Width, 1, fontPaint);
						}

						column += span.Width;
					}
				}

				line++;
				column = 0;
			}

			// Draw cursor.
			var drawCursor = cursor.Y + viewOffset;

			// A cursor scrolled below the view is not drawn, and painting ends here.
			if (drawCursor >= viewCellCount.H)
			{
				return;
			}

			// Composition text replaces the cursor: a rounded box in cursor colors with the text
			// on top, moved left to fit inside the row.
			if (floatingText != null)
			{
				var x = cursor.X;
				if (x + floatingText.Width > viewCellCount.W)
				{
					x = viewCellCount.W - floatingText.Width;
				}

				var p = new SKPoint(x * cellWidth, drawCursor * cellHeight);
				backPaint.Color = cursorBackground;
				var cr = cellWidth / 3;
				backPaint.IsAntialias = true;
				canvas.DrawRoundRect(p.X, p.Y, cellWidth * floatingText.Width, cellHeight, cr, cr, backPaint);
				backPaint.IsAntialias = false;
				fontPaint.Color = cursorForeground;
				DrawSpan(canvas, floatingText, p.X, p.Y + cellHeight, false);
			}
			else if (isCursorOn && isCursorVisible && !isBlinkedOut && cursor.X < terminalCellCount.W)
			{
				var p = new SKPoint(cursor.X * cellWidth, drawCursor * cellHeight);
				backPaint.Color = cursorBackground;

				// Without focus the cursor is an outline, whatever cursor type is set.
				if (!isFocused)
				{
					backPaint.IsStroke = true;
					canvas.DrawRect(p.X + 0.5f, p.Y + 0.5f, cellWidth * cursorSpan.Width - 1, cellHeight - 1, backPaint);
				}
				else if (CursorType == CursorType.BlockType)
				{
					backPaint.IsStroke = false;
					canvas.DrawRect(p.X, p.Y, cellWidth * cursorSpan.Width, cellHeight, backPaint);
					fontPaint.Color = cursorForeground;
					DrawSpan(canvas, cursorSpan, p.X, p.Y + cellHeight, isBoldNoColor);
				}
				else if (CursorType == CursorType.Underline)
				{
					backPaint.IsStroke = false;
					var cy = p.Y + cellHeight - 2;
					canvas.DrawRect(p.X, cy, cellWidth * cursorSpan.Width, 2, backPaint);
				}
				else if (CursorType == CursorType.VerticalLine)
				{
					backPaint.IsStroke = false;
					canvas.DrawRect(p.X, p.Y, 2, cellHeight, backPaint);
				}
			}
		}

		/// <summary>
		/// Scrolling is applied through ActualizeData as a pending scroll, so clamping and row
		/// reuse follow the same path as new data.
		/// </summary>
		private void DoScroll(int scrollCount)
		{
			if (scrollCount == 0)
			{
				return;
			}

			pendingScroll = scrollCount;
			ActualizeData();
		}

		/// <summary>
		/// Clamps a horizontal scroll to 0 through the extra columns, then repaints the strip that
		/// scrolled in. Example: xOffset 5 and -10 clamp to -5; if everything fits, any scroll
		/// right resets the offset to 0.
		/// </summary>
		private void DoScrollHorizontal(int scrollCount)
		{
			if (scrollCount == 0)
			{
				return;
			}

			if (scrollCount < 0)
			{
				if (-scrollCount > xOffset)
				{
					scrollCount = -xOffset;
				}
			}
			else
			{
				if (viewCellCount.W >= terminalCellCount.W)
				{
					scrollCount = -xOffset;
				}
				else if (scrollCount + xOffset > terminalCellCount.W - viewCellCount.W)
				{
					scrollCount = terminalCellCount.W - viewCellCount.W - xOffset;
				}
			}

			xOffset += scrollCount;
			PlatformScrollHorizontal(scrollCount);

			if (scrollCount > 0)
			{
				PlatformInvalidateCells(viewCellCount.W - scrollCount, 0, scrollCount, viewCellCount.H);
			}
			else
			{
				PlatformInvalidateCells(0, 0, -scrollCount, viewCellCount.H);
			}
		}

		/// <summary>
		/// Reports a right or middle button event when the application asks for it; Ctrl at press
		/// time keeps the event local. Returns true when the report was sent, so the caller skips
		/// local handling.
		/// </summary>
		private bool DoTerminalMouse(TerminalEvent terminalEvent, TerminalButton terminalButton)
		{
			if (terminalEvent == TerminalEvent.MOUSE_DOWN)
			{
				isSelectOverride = (terminalModifiers & TerminalModifier.CTRL) != 0;
			}

			return !isSelectOverride && terminal.WantsMouse(terminalEvent) && SendMouse(terminalButton, terminalEvent, mouse.X, mouse.Y);
		}

		/// <summary>
		/// Triple click: selects the whole line around the first click, or reports the press to the
		/// application when it owns the mouse.
		/// </summary>
		private void DoTripleClick()
		{
			if (isSentLeftDown)
			{
				SendMouse(TerminalButton.LEFT, TerminalEvent.MOUSE_DOWN, mouseLast.X, mouseLast.Y);
				return;
			}

			var info = SelectLine(selectionMove);
			selectionAnchorLeft = info.StartIndex;
			selectionAnchorRight = info.EndIndex;
			UpdateSelection(selectionMove);
			selectionState = SelectionState.LINE;
			selectionChanged = true;
			ActualizeData();
		}

		/// <summary>
		/// Draws a text element whose parts need several glyphs by drawing each code point at the
		/// same origin with the font that has it, so marks stack over the base character.
		/// </summary>
		private void DrawCombined(SKCanvas canvas, string combined, float x, float y, SKFont font)
		{
			var i = 0;
			var codepoint = Char.ConvertToUtf32(combined, i);
			var width = codepoint > 65535 ? 2 : 1;

			SetTypeface(codepoint);
			var firstChar = combined.Substring(i, width);
			canvas.DrawText(firstChar, x, y - font.Metrics.Descent, font, fontPaint);
			i += width;
			font.MeasureText(MemoryMarshal.Cast<char, ushort>(firstChar.AsSpan()), out var firstCharBounds, fontPaint);

			while (i < combined.Length)
			{
				codepoint = Char.ConvertToUtf32(combined, i);
				width = codepoint > 65535 ? 2 : 1;
				SetTypeface(codepoint);
				var charValue = combined.Substring(i, width);
				font.MeasureText(MemoryMarshal.Cast<char, ushort>(charValue.AsSpan()), out var textBounds, fontPaint);

				if (textBounds.Bottom < firstCharBounds.Top)
				{
					_ = firstCharBounds.Top - textBounds.Bottom - cellHeight / 8;
				}

				canvas.DrawText(charValue, x, y - font.Metrics.Descent, font, fontPaint);
				i += width;
			}
		}

		/// <summary>
		/// One draw call for a whole span in the main font, with emboldening and a slant for
		/// italic.
		/// </summary>
		private void DrawFastSpan(SKCanvas canvas, Span span, float x, float y, bool allowBold)
		{
			var font = fonts[0];
			font.Embolden = span.Bold && allowBold;
			font.SkewX = span.Italic ? -0.21f : 0;
			var text = span.Text;
			canvas.DrawText(text, x, y - font.Metrics.Descent, font, fontPaint);
		}

		/// <summary>
		/// Draws a span one text element per cell, skipping control characters and single spaces
		/// and choosing for each element a font that contains it; stops after Width elements.
		/// </summary>
		private void DrawSpan(SKCanvas canvas, Span span, float x, float y, bool allowBold)
		{
			var enumerator = StringInfo.GetTextElementEnumerator(span.Text);

			for (int w = 0; (w < span.Width) && enumerator.MoveNext(); w++)
			{
				var textElement = enumerator.GetTextElement();
				var i = textElement[0];

				if (i < 32)
				{
					continue;
				}

				if (i == 32  &&  textElement.Length == 1)
				{
					continue;
				}

				int codepoint = Char.ConvertToUtf32(textElement, 0);
				
				var font = SetTypeface(codepoint);
				font.Embolden = span.Bold && allowBold;
				font.SkewX = span.Italic ? -0.21f : 0;

				var cx = x + w * cellWidth;

				if (font.CountGlyphs(textElement) > 1)
				{
					DrawCombined(canvas, textElement, cx, y, font);
				}
				else
				{
					canvas.DrawText(textElement, cx, y - font.Metrics.Descent, font, fontPaint);
				}
			}
		}

		/// <summary>
		/// Shift-click: the selection keeps its far end as anchor and moves the near end to the
		/// mouse. Returns false with no selection, so DoMouseDown starts a new one.
		/// </summary>
		private bool ExtendSelection()
		{
			lock (buffer)
			{
				if (selectionState == SelectionState.BLOCK)
				{
					// Example: a block with columns 5 to 10 (exclusive) and a click at column 3
					// anchors at column 9.
					blockAnchor.X = (mouse.X <= blockUpperLeft.X) ? blockLowerRight.X - 1 : blockUpperLeft.X;

					var l = mouse.Y + viewLine;
					blockAnchor.Line = (l <= blockUpperLeft.Line) ? blockLowerRight.Line - 1 : blockUpperLeft.Line;
					
					UpdateBlock(mouse.X, l);
				}
				else if (selectionState != SelectionState.NONE)
				{
					int index = buffer.IndexFromCoord(viewIndex, mouse.X, mouse.Y);
					// A click before the start anchors on the last selected character, otherwise
					// on the start.
					int anchor = ((index <= selectionStart) ? selectionLastCombined : selectionStart);

					if (selectionState == SelectionState.NORMAL)
					{
						selectionAnchorLeft = anchor;
						selectionAnchorRight = anchor;
						UpdateSelection(index);
					}
					else if (selectionState == SelectionState.WORD)
					{
						var info = SelectWord(anchor);
						selectionAnchorLeft = info.StartIndex;
						selectionAnchorRight = info.EndIndex;
						info = SelectWord(index);

						if (index < selectionAnchorLeft)
						{
							UpdateSelection(info.StartIndex);
						}
						else
						{
							UpdateSelection(info.EndIndex);
						}
					}
					else
					{
						var info = SelectLine(anchor);
						selectionAnchorLeft = info.StartIndex;
						selectionAnchorRight = info.EndIndex;
						info = SelectLine(index);

						if (index < selectionAnchorLeft)
						{
							UpdateSelection(info.StartIndex);
						}
						else
						{
							UpdateSelection(info.EndIndex);
						}
					}
				}
				else
				{
					return false;
				}
			}

			selectionChanged = true;
			ActualizeData();

			return true;
		}

		/// <summary>
		/// Rebuilds cached rows from the first missing or invalidated one, reading spans from the
		/// buffer and splitting each at selection edges until the view is full or the buffer ends.
		/// </summary>
		private void FillScreen(int newDataRow)
		{
			var column = 0;
			var row = 0;

			// Rows already cached and not null are kept; rebuilding starts at the first gap or at
			// newDataRow, whichever comes first.
			for (; row < newDataRow; row++)
			{
				if (row >= terminalScreen.Count || terminalScreen[row].IsNull)
				{
					break;
				}
			}

			var startLine = viewLine + row;
			var index = buffer.SetViewStart(viewLine, startLine);

			if (SyntaxColoring.IsActive)
			{
				ApplySyntaxColoring(index);
			}

			// Text index of the view's first character, used to map mouse cells to indexes.
			viewIndex = index.ti;
			var line = new TerminalLine();

			while (row < viewCellCount.H)
			{
				SpanInfo info;
				var spanResult = buffer.GetSpan(out info);
				var span = new Span(info.Text, info.CharCount);
				SetSpanAttributes(span, info.Attribute);
				span.IsFast = info.IsFast;

				var extendsSelection = SetSpanSelection(span, info, column, row, out var left, out var right);

				if (left != null)
				{
					line.Add(left);
				}

				line.Add(span);

				if (right != null)
				{
					line.Add(right);
				}
				else if (spanResult == TerminalSpanResult.TERMINAL_SPAN_NEW_LINE && extendsSelection)
				{
					var fill = new Span(terminalCellCount.W - column - span.Width - (left != null ? left.Width : 0))
					{
						IsSelection = true,
						Background = normalBackground,
						Foreground = normalForeground
					};

					line.Add(fill);
				}

				if (spanResult == TerminalSpanResult.TERMINAL_SPAN_LAST)
				{
					SetScreenLine(row, line);
					return;
				}

				if (spanResult == TerminalSpanResult.TERMINAL_SPAN_NEW_LINE || spanResult == TerminalSpanResult.TERMINAL_SPAN_WRAP)
				{
					SetScreenLine(row, line);
					line = new TerminalLine();
					row++;
					column = 0;
				}
				else
				{
					// Other span results stay on the same row, and the column moves by the span's
					// cells.
					column += info.CharCount;
				}
			}
		}

		/// <summary>
		/// Cursor cell in scaled view points, allowing for the pad, the horizontal offset and the
		/// view offset.
		/// </summary>
		private SKRect GetCursorRect()
		{
			var origin = new SKPoint(Pad - xOffset * ScaledCellWidth, Pad);
			var position = new SKPoint(origin.X + cursor.X * ScaledCellWidth, origin.Y + (cursor.Y + viewOffset) * ScaledCellHeight);

			return SKRect.Create(position.X, position.Y, ScaledCellWidth, ScaledCellHeight);
		}

		/// <summary>
		/// Mode in order: a player uses PlayerFit or Player; a positive fixed size uses Fit or
		/// Fixed by FixedSizeOption; otherwise Normal.
		/// </summary>
		private ResizeMode GetResizeMode()
		{
			if (isPlayer)
			{
				return PlayerFit ? ResizeMode.PlayerFit : ResizeMode.Player;
			}

			if (fixedCellCount.W > 0 && fixedCellCount.H > 0)
			{
				return FixedSizeOption == FixedSizeOption.Fit ? ResizeMode.Fit : ResizeMode.Fixed;
			}

			return ResizeMode.Normal;
		}

		/// <summary>
		/// Shifts cached rows by a line change: up removes top rows and invalidates the bottom,
		/// down drops bottom rows, inserts null rows above for FillScreen to fill and moves the
		/// cached cursor row; a change of a whole screen or more clears the cache.
		/// </summary>
		private void ScrollScreen(int scrollCount)
		{
			if (Math.Abs(scrollCount) >= terminalScreen.Count)
			{
				terminalScreen.Clear();
				PlatformInvalidateCells(0, 0, viewCellCount.W, viewCellCount.H);
				return;
			}

			if (scrollCount > 0)
			{
				terminalScreen.RemoveRange(0, scrollCount);
				PlatformScrollVertical(scrollCount);
				PlatformInvalidateCells(0, viewCellCount.H - scrollCount, viewCellCount.W, scrollCount);
				return;
			}

			if (scrollCount < 0)
			{
				terminalScreen.RemoveRange(terminalScreen.Count + scrollCount, -scrollCount);

				for (var i = 0; i < -scrollCount; i++)
				{
					terminalScreen.Insert(0, TerminalLine.Null);
				}

				cursor.Y -= scrollCount;
				PlatformScrollVertical(scrollCount);
				PlatformInvalidateCells(0, 0, viewCellCount.W, -scrollCount);
			}
		}

		private void SelectAndScroll(int line, int selectionStart, int selectionEnd)
		{
			selectionState = SelectionState.NORMAL;
			this.selectionStart = selectionStart;
			this.selectionEnd = selectionEnd;

			if (line < viewLine || line >= viewLine + viewCellCount.H)
			{
				viewLine = Clamp(line - viewCellCount.H / 2, 0, totalLineCount - viewCellCount.H);
			}

			selectionChanged = true;
			ActualizeData();
		}

		/// <summary>
		/// A blank-run selection; when the buffer reports none, the index alone is used.
		/// </summary>
		private WordInfo SelectBlankEnd(int x, int index)
		{
			if (buffer.SelectBlankEnd(x, index, out WordInfo info) == 0)
			{
				info.StartIndex = index;
				info.EndIndex = index;
			}

			return info;
		}

		private WordInfo SelectLine(int index)
		{
			buffer.SelectLine(viewIndex, index, out WordInfo info);
			return info;
		}

		private WordInfo SelectWord(int index)
		{
			buffer.SelectWord(index, out WordInfo info);
			return info;
		}

		/// <summary>
		/// Mouse rows go to the terminal relative to its screen, so the view offset is removed.
		/// </summary>
		private bool SendMouse(TerminalButton button, TerminalEvent terminalEvent, int x, int y)
		{
			y -= viewOffset;
			return terminal.SendMouse(button, terminalEvent, x, y) != 0;
		}

		/// <summary>
		/// Maps a point to the cell under it and records by how much it lies outside the grid;
		/// mouseOverflow drives auto-scroll and edge handling in DoMouseDrag.
		/// </summary>
		private void SetMouseCoord(int x, int y)
		{
			if (x < Pad)
			{
				mouse.X = xOffset;
				mouseOverflow.X = -1;
			}
			else
			{
				mouse.X = xOffset + (int)((x - Pad) / ScaledCellWidth);

				if (mouse.X >= terminalCellCount.W)
				{
					mouse.X = terminalCellCount.W - 1;
					mouseOverflow.X = 1;
				}
				else
				{
					mouseOverflow.X = 0;
				}
			}

			if (y < Pad)
			{
				mouse.Y = 0;
				// Example: y -30, Pad 2 and 16-point rows give -32 / 16 - 1 = -3.
				mouseOverflow.Y = (y - Pad) / (int)ScaledCellHeight - 1;
				return;
			}

			mouse.Y = (int)((y - Pad) / ScaledCellHeight);

			if (mouse.Y >= viewCellCount.H)
			{
				mouse.Y = viewCellCount.H - 1;
				// Example: 24 rows of 16 points and y 406 give (406 - 2 - 384) / 16 + 1 = 2.
				mouseOverflow.Y = (y - Pad - (int)(viewCellCount.H * ScaledCellHeight)) / (int)ScaledCellHeight + 1;
				return;
			}

			mouseOverflow.Y = 0;
		}

		/// <summary>
		/// Stores a rebuilt row and invalidates only cells that differ from the cached row; a new
		/// row past the cache is invalidated in full.
		/// </summary>
		private void SetScreenLine(int row, TerminalLine line)
		{
			if (row < terminalScreen.Count)
			{
				var oldLine = terminalScreen[row];

				if (oldLine == null)
				{
					PlatformInvalidateCells(0, row, viewCellCount.W, 1);
				}
				else
				{
					var (start, end) = line.GetInvalidated(oldLine);

					if (start >= 0)
					{
						PlatformInvalidateCells(start, row, end - start, 1);
					}
				}

				terminalScreen[row] = line;
				return;
			}

			terminalScreen.Add(line);
			PlatformInvalidateCells(0, row, viewCellCount.W, 1);
		}

		/// <summary>
		/// Sets span colors and styles from attribute flags. The 0x800 and 0x400 bits choose
		/// highlight colors, 0x40 and 0x20 a palette or RGB color (RGB with 0x200 or 0x100), else
		/// the defaults.
		/// </summary>
		private void SetSpanAttributes(Span span, Core.Attribute attribute)
		{
			var flags = attribute.Flags;
			// Bit 0x1 with a non-default BoldText moves palette colors up by eight. Example:
			// TextColor 1 becomes palette index 9.
			var brightOffset = BoldText != default && (flags & 0x1u) != 0 ? 8 : 0;

			SKColor background;

			if ((flags & 0x800u) != 0)
			{
				background = (flags & 0x2000u) == 0
					? terminalColors[attribute.BackHighlightColor & 15]
					: new SKColor(attribute.BackHighlightR, attribute.BackHighlightG, attribute.BackHighlightB);
			}
			else if ((flags & 0x40u) == 0)
			{
				background = normalBackground;
			}
			else if ((flags & 0x200u) == 0)
			{
				background = terminalColors[attribute.BackColor & 15];
			}
			else
			{
				background = new SKColor(attribute.BackR, attribute.BackG, attribute.BackB);
			}

			SKColor foreground;

			if ((flags & 0x400u) != 0)
			{
				foreground = (flags & 0x1000u) == 0
					? terminalColors[attribute.TextHighlightColor & 15]
					: new SKColor(attribute.TextHighlightR, attribute.TextHighlightG, attribute.TextHighlightB);
			}
			else if ((flags & 0x20u) == 0)
			{
				foreground = brightOffset != 0 ? boldForeground : normalForeground;
			}
			else if ((flags & 0x100u) == 0)
			{
				foreground = terminalColors[(attribute.TextColor | brightOffset) & 15];
			}
			else
			{
				foreground = new SKColor(attribute.TextR, attribute.TextG, attribute.TextB);
			}

			// Bit 0x8 swaps foreground and background unless a highlight color is set.
			if ((flags & 0x8u) != 0 && (flags & 0xC00u) == 0)
			{
				span.Background = foreground;
				span.Foreground = background;
			}
			else
			{
				span.Background = background;
				span.Foreground = foreground;
			}

			// Either bit in each mask sets the style, so two different flags can each turn on
			// underline or bold.
			if ((flags & 0x12u) != 0)
			{
				span.Underline = true;
			}

			if ((flags & 0x81u) != 0)
			{
				span.Bold = true;
			}

			if ((flags & 0x4u) != 0)
			{
				span.Italic = true;
			}
		}

		/// <summary>
		/// Splits a span at the selection edges: the unselected left and right parts come back
		/// through the out values, and the span keeps the selected middle. Returns true when a
		/// linear selection runs past the span's text, so FillScreen fills the rest of the row.
		/// </summary>
		private bool SetSpanSelection(Span span, SpanInfo info, int column, int row, out Span left, out Span right)
		{
			left = null;
			right = null;

			if (selectionState == SelectionState.NONE)
			{
				return false;
			}

			var extendsPastEnd = false;
			var textStart = 0;
			var textEnd = span.Text.Length;
			int selectedLeft;
			int selectedRight;

			if (selectionState == SelectionState.BLOCK)
			{
				if (blockUpperLeft.Line > row + viewLine || blockLowerRight.Line <= row + viewLine)
				{
					return false;
				}

				if (blockUpperLeft.X > column + info.CharCount || blockLowerRight.X < column)
				{
					return false;
				}

				selectedLeft = Clamp(blockUpperLeft.X - column, 0, span.Width);
				selectedRight = Clamp(blockLowerRight.X - column, 0, span.Width);
			}
			else
			{
				if (selectionEnd < info.TextIndex || selectionStart > info.TextIndex + info.Text.Length)
				{
					return false;
				}

				// Selection edges are turned from text offsets into cell widths through the
				// buffer, so wide characters count as more cells.
				var startOffset = selectionStart - info.TextIndex;
				selectedLeft = startOffset > 0 ? buffer.GetWidthForSize(info.TextIndex, startOffset, out _) : 0;

				var endOffset = selectionEnd - info.TextIndex;

				if (endOffset < info.Text.Length)
				{
					selectedRight = buffer.GetWidthForSize(info.TextIndex, endOffset, out _);
				}
				else
				{
					if (endOffset > info.Text.Length)
					{
						extendsPastEnd = true;
					}

					selectedRight = span.Width;
				}
			}

			// Walks text elements to turn cell counts into string positions. Example: "abcdef"
			// selected from cell 2 to 4 gives left "ab", middle "cd" and right "ef".
			if (selectedLeft < span.Width)
			{
				var enumerator = StringInfo.GetTextElementEnumerator(span.Text);
				var hasElement = enumerator.MoveNext();

				if (selectedLeft > 0)
				{
					left = new Span(span, selectedLeft);

					for (var i = 0; i < selectedLeft; i++)
					{
						hasElement = enumerator.MoveNext();
					}

					if (hasElement)
					{
						textStart = enumerator.ElementIndex;
						left.Text = span.Text.Substring(0, textStart);
					}
					else
					{
						left.Text = span.Text;
					}
				}

				if (selectedRight < span.Width)
				{
					right = new Span(span, span.Width - selectedRight);

					for (var i = selectedLeft; i < selectedRight; i++)
					{
						hasElement = enumerator.MoveNext();
					}

					if (hasElement)
					{
						textEnd = enumerator.ElementIndex;
						right.Text = span.Text.Substring(textEnd);
					}
					else
					{
						right.Text = string.Empty;
					}
				}
			}
			else if (selectedLeft > 0)
			{
				textStart = span.Text.Length;
				textEnd = span.Text.Length;
				left = new Span(span, selectedLeft) { Text = span.Text };
			}

			if (left != null || right != null)
			{
				span.Text = span.Text.Substring(textStart, textEnd - textStart);
				span.Width = selectedRight - selectedLeft;
			}

			span.IsSelection = true;

			// Start and end flags are set on linear selections only.
			if (selectionState != SelectionState.BLOCK)
			{
				if (left != null || info.TextIndex == selectionStart)
				{
					span.IsSelectionStart = true;
				}

				if (right != null || info.TextIndex + info.Text.Length == selectionEnd)
				{
					span.IsSelectionEnd = true;
				}
			}

			return extendsPastEnd;
		}

		/// <summary>
		/// Applies palette changes from the buffer; index 255 resets all 16 entries from
		/// TerminalColors.
		/// </summary>
		private void UpdatePalette()
		{
			foreach (var (index, red, green, blue) in buffer.GetColorPaletteChange())
			{
				if (index == 255)
				{
					PlatformApplyColors();
				}
				else
				{
					terminalColors[index] = new SKColor(red, green, blue);
				}
			}
		}

		/// <summary>
		/// Length of the family name when the font name starts with it, ignoring case; otherwise 0.
		/// </summary>
		private static int FontMatchesFamily(string fontName, string familyName)
		{
			var length = familyName.Length;

			if (fontName.Length < length)
			{
				return 0;
			}

			var prefix = fontName.Substring(0, length);

			if (prefix == familyName)
			{
				return length;
			}

			if (string.Compare(familyName, prefix, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return length;
			}

			return 0;
		}

		private static bool FieldMatchesStyle(string field, string style)
		{
			return field.ToUpperInvariant().Contains(style.ToUpperInvariant());
		}

		/// <summary>
		/// Finds the typeface: the family with the longest name prefix wins, and the words after it
		/// set weight, width and slant. Example: "Menlo Bold Italic" gives Menlo with Bold weight
		/// and Italic slant.
		/// </summary>
		private SKTypeface MatchFont()
		{
			var fontManager = SKFontManager.Default;
			var fontName = FontName;
			var weight = SKFontStyleWeight.Normal;
			var width = SKFontStyleWidth.Normal;
			var slant = SKFontStyleSlant.Upright;
			string bestFamily = null;
			var bestLength = 0;

			foreach (var family in fontManager.FontFamilies)
			{
				var matchLength = FontMatchesFamily(fontName, family);

				if (matchLength > bestLength)
				{
					bestFamily = family;
					bestLength = matchLength;
				}
			}

			if (bestFamily == null)
			{
				return fontManager.MatchFamily(DEFAULT_FONT);
			}

			// A name that is exactly a family name is matched directly, with no style words.
			if (bestFamily.Length == fontName.Length)
			{
				return fontManager.MatchFamily(fontName);
			}

			foreach (var field in fontName.Substring(bestFamily.Length + 1).Split(' '))
			{
				// Longer names are checked before the shorter ones they contain, such as
				// ExtraLight before Light and SemiBold before Bold, since matching is by
				// substring.
				if (FieldMatchesStyle(field, "Invisible"))
				{
					weight = SKFontStyleWeight.Invisible;
				}
				else if (FieldMatchesStyle(field, "Thin"))
				{
					weight = SKFontStyleWeight.Thin;
				}
				else if (FieldMatchesStyle(field, "ExtraLight"))
				{
					weight = SKFontStyleWeight.ExtraLight;
				}
				else if (FieldMatchesStyle(field, "Light"))
				{
					weight = SKFontStyleWeight.Light;
				}
				else if (FieldMatchesStyle(field, "Medium"))
				{
					weight = SKFontStyleWeight.Medium;
				}
				else if (FieldMatchesStyle(field, "SemiBold"))
				{
					weight = SKFontStyleWeight.SemiBold;
				}
				else if (FieldMatchesStyle(field, "ExtraBold"))
				{
					weight = SKFontStyleWeight.ExtraBold;
				}
				else if (FieldMatchesStyle(field, "Bold"))
				{
					weight = SKFontStyleWeight.Bold;
				}
				else if (FieldMatchesStyle(field, "ExtraBlack"))
				{
					weight = SKFontStyleWeight.ExtraBlack;
				}
				else if (FieldMatchesStyle(field, "Black"))
				{
					weight = SKFontStyleWeight.Black;
				}
				else if (FieldMatchesStyle(field, "UltraCondensed"))
				{
					width = SKFontStyleWidth.UltraCondensed;
				}
				else if (FieldMatchesStyle(field, "ExtraCondensed"))
				{
					width = SKFontStyleWidth.ExtraCondensed;
				}
				else if (FieldMatchesStyle(field, "SemiCondensed"))
				{
					width = SKFontStyleWidth.SemiCondensed;
				}
				else if (FieldMatchesStyle(field, "Condensed"))
				{
					width = SKFontStyleWidth.Condensed;
				}
				else if (FieldMatchesStyle(field, "SemiExpanded"))
				{
					width = SKFontStyleWidth.SemiExpanded;
				}
				else if (FieldMatchesStyle(field, "ExtraExpanded"))
				{
					width = SKFontStyleWidth.ExtraExpanded;
				}
				else if (FieldMatchesStyle(field, "UltraExpanded"))
				{
					width = SKFontStyleWidth.UltraExpanded;
				}
				else if (FieldMatchesStyle(field, "Expanded"))
				{
					width = SKFontStyleWidth.Expanded;
				}
				else if (FieldMatchesStyle(field, "Italic"))
				{
					slant = SKFontStyleSlant.Italic;
				}
				else if (FieldMatchesStyle(field, "Oblique"))
				{
					slant = SKFontStyleSlant.Oblique;
				}
			}

			using var style = new SKFontStyle(weight, width, slant);
			var typeface = fontManager.MatchFamily(bestFamily, style);

			if (typeface == null)
			{
				return fontManager.MatchFamily(DEFAULT_FONT);
			}

			return typeface;
		}

		/// <summary>
		/// Rebuilds the font list from the matched typeface; size 12 is only a start value, which
		/// SetTerminalFontSize replaces.
		/// </summary>
		private void SetTerminalFont()
		{
			fonts.Clear();

			var font = new SKFont(MatchFont() ?? SKTypeface.Default, 12, 1, 0)
			{
				Edging = TextAntialiasing ? (TextSubpixel ? SKFontEdging.SubpixelAntialias : SKFontEdging.Antialias) : SKFontEdging.Alias,
				Subpixel = TextSubpixel
			};

			fonts.Add(font);
			// Monospaced fonts allow whole-span drawing, which the buffer is told through
			// LockView.
			isSpanFast = font.Typeface.IsFixedPitch;
		}

		/// <summary>
		/// Sets every cached font's size and derives the cell from the main font: half the width of
		/// "MW" and the rounded-up line spacing. Example: "MW" measuring 14 gives 7-point cells.
		/// </summary>
		private void SetTerminalFontSize()
		{
			// Fit modes draw at size 10 and scale the canvas instead.
			var size = IsFit ? 10 : PlatformTextSize(FontSize);

			foreach (var font in fonts)
			{
				font.Size = size;
			}

			var mainFont = fonts[0];
			cellWidth = mainFont.MeasureText("MW") / 2;
			cellHeight = (float)Math.Ceiling(mainFont.Spacing);
		}

		/// <summary>
		/// First cached font with the glyph; otherwise a system fallback for the character is added
		/// to the cache, or the main font when none exists.
		/// </summary>
		private SKFont SetTypeface(int codepoint)
		{
			foreach (var font in fonts)
			{
				if (font.ContainsGlyph(codepoint))
				{
					return font;
				}
			}

			var fallback = new SKFont(SKFontManager.Default.MatchCharacter(fonts[0].Typeface.FamilyName, codepoint), fonts[0].Size, 1, 0)
			{
				Edging = TextAntialiasing ? (TextSubpixel ? SKFontEdging.SubpixelAntialias : SKFontEdging.Antialias) : SKFontEdging.Alias,
				Subpixel = TextSubpixel
			};

			if (fallback.Typeface != null)
			{
				fonts.Add(fallback);
			}
			else
			{
				fallback = fonts[0];
			}

			return fallback;
		}

		/// <summary>
		/// Turns anchor and mouse cells into an exclusive block. Example: anchor (5, 10) and mouse
		/// (2, 12) give upper-left (2, 10) and lower-right (6, 13).
		/// </summary>
		private void UpdateBlock(int x, int line)
		{
			blockMove.X = x;
			blockMove.Line = line;

			if (blockMove.X >= blockAnchor.X)
			{
				blockUpperLeft.X = blockAnchor.X;
				blockLowerRight.X = blockMove.X + 1;
			}
			else
			{
				blockLowerRight.X = blockAnchor.X + 1;
				blockUpperLeft.X = blockMove.X;
			}

			if (blockMove.Line >= blockAnchor.Line)
			{
				blockUpperLeft.Line = blockAnchor.Line;
				blockLowerRight.Line = blockMove.Line + 1;
			}
			else
			{
				blockLowerRight.Line = blockAnchor.Line + 1;
				blockUpperLeft.Line = blockMove.Line;
			}
		}

		/// <summary>
		/// Moves the free end of a linear selection, keeping the anchor range selected. The end
		/// adds the size of the character under the mouse. Example: anchor 10 to 10 and a move to
		/// 20 with a one-unit character give start 10 and end 21.
		/// </summary>
		private void UpdateSelection(int index)
		{
			selectionMove = index;

			if (selectionMove < selectionAnchorLeft)
			{
				selectionStart = selectionMove;
				selectionLastCombined = selectionAnchorRight;
			}
			else if (selectionMove > selectionAnchorRight)
			{
				selectionStart = selectionAnchorLeft;
				selectionLastCombined = selectionMove;
			}
			else
			{
				selectionStart = selectionAnchorLeft;
				selectionLastCombined = selectionAnchorRight;
			}

			lock (buffer)
			{
				selectionEnd = selectionLastCombined + buffer.GetCharSize(selectionMove);
			}
		}
		
		public struct CellCount
		{
			public int W;
			public int H;

			public CellCount(int width, int height)
			{
				W = width;
				H = height;
			}
		}

		private struct CellCoord
		{
			public int X;
			public int Y;
		}

		private struct CellPos
		{
			public int X;
			public int Line;
		}

		/// <summary>
		/// A run of cells with one set of attributes; Width counts cells, which can differ from the
		/// text length.
		/// </summary>
		private class Span
		{
			public Span(ReadOnlyMemory<char> text, int charCount)
			{
				Background = SKColor.Empty;
				Foreground = SKColor.Empty;

				// Text starting with NUL stays empty and is drawn as blank cells.
				if (text.Length > 0 && text.Span[0] != 0)
				{
					Text = new String(text.Span);
				}

				Width = charCount;
			}

			public Span(int width)
			{
				Background = SKColor.Empty;
				Foreground = SKColor.Empty;
				Width = width;
			}

			public Span(Span source, int width)
			{
				Background = source.Background;
				Bold = source.Bold;
				Italic = source.Italic;
				Foreground = source.Foreground;
				IsFast = source.IsFast;
				Underline = source.Underline;
				Width = width;
			}

			/// <summary>
			/// Width is the number of text elements, one cell each.
			/// </summary>
			public Span(string text)
			{
				Background = SKColor.Empty;
				Foreground = SKColor.Empty;
				Text = text;
				Width = 0;

				if (text.Length <= 0)
				{
					return;
				}

				var enumerator = StringInfo.GetTextElementEnumerator(text);

				while (enumerator.MoveNext())
				{
					Width++;
				}
			}

			public SKColor Background { get; set; }

			public bool Bold { get; set; }

			public SKColor Foreground { get; set; }

			public bool IsFast { get; set; }

			public bool IsSelection { get; set; }

			public bool IsSelectionEnd { get; set; }

			public bool IsSelectionStart { get; set; }

			public bool Italic { get; set; }

			public string Text { get; set; } = string.Empty;

			public bool Underline { get; set; }

			public int Width { get; set; }

			/// <summary>
			/// Compared cell by cell in GetInvalidated; IsFast and the selection edge flags are not
			/// part of it.
			/// </summary>
			public bool IsAttributeDifferent(Span span)
			{
				return Foreground != span.Foreground
				       || Background != span.Background
				       || Underline != span.Underline
				       || Bold != span.Bold
				       || Italic != span.Italic
				       || IsSelection != span.IsSelection;
			}

			/// <summary>
			/// Removes every U+0010 character from the text before it is copied or returned.
			/// </summary>
			public void RemovePlaceHolders()
			{
				if (Text.Length <= 0)
				{
					return;
				}

				var split = Text.Split('\u0010');
				Text = string.Concat(split);
			}
		}

		private class TerminalLine : List<Span>
		{
			/// <summary>
			/// Marker for rows ScrollScreen inserted and FillScreen must rebuild.
			/// </summary>
			public static TerminalLine Null { get; } = new TerminalLine { IsNull = true };

			public bool IsNull { get; private set; }

			/// <summary>
			/// Finds the first differing cell and where the last differing run ended by walking
			/// both rows cell by cell; a row that runs out counts as empty cells. Example: "abc"
			/// against "abd" gives (2, 3); no difference gives (-1, -1).
			/// </summary>
			public (int start, int end) GetInvalidated(TerminalLine oldLine)
			{
				int start = -1;
				int end = -1;
				bool isDifferent = false;
				int cell = 0;
				int newSpanIndex = 0;
				int newSpanEnd = 0;
				int oldSpanIndex = 0;
				int oldSpanEnd = 0;
				Span newSpan = null;
				Span oldSpan = null;
				TextElementEnumerator newElements = null;
				TextElementEnumerator oldElements = null;

				for (int remaining = 2; remaining > 0; cell++)
				{
					if (cell >= newSpanEnd)
					{
						if (newSpanIndex < Count)
						{
							newSpan = this[newSpanIndex++];
							newSpanEnd = cell + newSpan.Width;
							newElements = StringInfo.GetTextElementEnumerator(newSpan.Text);
						}
						else
						{
							remaining--;
							newSpan = new Span(0);
							newSpanEnd = int.MaxValue;
							newElements = StringInfo.GetTextElementEnumerator(string.Empty);
						}
					}

					if (cell >= oldSpanEnd)
					{
						if (oldSpanIndex < oldLine.Count)
						{
							oldSpan = oldLine[oldSpanIndex++];
							oldSpanEnd = cell + oldSpan.Width;
							oldElements = StringInfo.GetTextElementEnumerator(oldSpan.Text);
						}
						else
						{
							remaining--;
							oldSpan = new Span(0);
							oldSpanEnd = int.MaxValue;
							oldElements = StringInfo.GetTextElementEnumerator(string.Empty);
						}
					}

					string newElement = newElements.MoveNext() ? newElements.GetTextElement() : string.Empty;
					string oldElement = oldElements.MoveNext() ? oldElements.GetTextElement() : string.Empty;

					if (string.Equals(newElement, oldElement, StringComparison.Ordinal) && !newSpan.IsAttributeDifferent(oldSpan))
					{
						if (isDifferent)
						{
							end = cell;
							isDifferent = false;
						}
					}
					else
					{
						if (start < 0)
						{
							start = cell;
						}
						
						isDifferent = true;
					}
				}

				return (start, end);
			}

			/// <summary>
			/// Trims trailing whitespace from the end of the row, removing spans that become empty,
			/// and stops at the first span with text left.
			/// </summary>
			public void TrimEnd()
			{
				for (var i = Count - 1; i >= 0; i--)
				{
					var span = this[i];
					span.Text = span.Text.TrimEnd();

					if (span.Text.Length > 0)
					{
						break;
					}

					RemoveAt(i);
				}
			}
		}

		private class TerminalScreen : List<TerminalLine>
		{
		}

		private enum ResizeMode
		{
			Normal,
			Fixed,
			Fit,
			Player,
			PlayerFit
		}

		private enum SelectionState
		{
			NONE,
			NORMAL,
			WORD,
			LINE,
			BLOCK
		}

		/// <summary>
		/// Lines per auto-scroll step: negative up, positive down, zero off.
		/// </summary>
		private int autoScrollDirection;

		private SKPaint backPaint;
		/// <summary>
		/// Block selection corners in cells and buffer lines; the lower-right is exclusive.
		/// </summary>
		private CellPos blockAnchor;

		private CellPos blockLowerRight;
		private CellPos blockMove;
		private CellPos blockUpperLeft;
		private SKColor boldBackground;
		private SKColor boldForeground;
		private float cellHeight;
		private float cellWidth;
		private SKColor cursorBackground;
		private SKColor cursorForeground;
		/// <summary>
		/// The cell under the cursor, drawn in cursor colors for the block cursor.
		/// </summary>
		private Span cursorSpan;
		private CellCoord cursor;
		/// <summary>
		/// Composition text shown at the cursor; null when none.
		/// </summary>
		private Span floatingText;
		private SKPaint fontPaint;
		private int fontSize;
		private bool isAlternate;
		private bool isBlinkedOut;
		private bool isCursorOn;
		private bool isCursorVisible;
		private bool isFocused;
		private bool isPlayer;
		private bool isScrolledUp;
		private bool isSelectOverride;
		private bool isSentLeftDown;
		private bool isSpanFast;
		/// <summary>
		/// Mouse cell in the grid; mouseOverflow holds how far outside it the pointer is, in cells.
		/// </summary>
		private CellCoord mouse;
		private SKPointI mouseDown;
		private CellCoord mouseLast;
		private CellCoord mouseOverflow;

		private SKColor normalBackground;
		private SKColor normalForeground;

		/// <summary>
		/// Lines the next ActualizeData should scroll; reset to zero once applied.
		/// </summary>
		private int pendingScroll;
		/// <summary>
		/// Range kept selected whatever side the free end is on; one index for a character, a word
		/// or line range otherwise.
		/// </summary>
		private int selectionAnchorLeft;
		private int selectionAnchorRight;
		private SKColor selectionBackground;
		private bool selectionChanged;
		private int selectionEnd;
		private CellCoord selectionEndPos;
		private SKColor selectionForeground;
		/// <summary>
		/// Index of the last selected character, used as the anchor when Shift-clicking before the
		/// start.
		/// </summary>
		private int selectionLastCombined;
		private int selectionMove;
		private int selectionStart;
		private CellCoord selectionStartPos;
		private SelectionState selectionState;
		/// <summary>
		/// Cached rows for the visible screen, reused between refreshes; ActualizeData and
		/// FillScreen keep it, and painting reads it.
		/// </summary>
		private TerminalScreen terminalScreen;
		private CellCount terminalCellCount;
		private SKColor[] terminalColors;
		private TerminalModifier terminalModifiers;
		private Timer timerBlink;
		private Timer timerPaint;
		private Timer timerScroll;
		private int totalLineCount;
		private List<SKFont> fonts;

		protected CellCount viewCellCount;

		/// <summary>
		/// Text index of the view's first cell, first buffer line shown, and the terminal-to-view
		/// row offset.
		/// </summary>
		private int viewIndex;
		private int viewLine;
		private int viewOffset;
		private SKSize viewSize;

		/// <summary>
		/// Matches http and https links that do not follow a letter, digit, underscore, ampersand
		/// or hyphen, and ends on a character that is not closing punctuation.
		/// </summary>
		private const string regexUrl = @"(?<![A-Za-z0-9_&-])(https?://[A-Za-z0-9._~:/?#\[\]@!$&'()*+,;=%{}-]*[A-Za-z0-9_~/#%=+-])(?![A-Za-z0-9_-])";

		/// <summary>
		/// Sets drawing state: single-shot timers for blink (500 ms), paint throttle (50 ms) and
		/// auto-scroll (10 ms), the font list and cell size, paints, and an initial cell count for
		/// an empty view.
		/// </summary>
		[MemberNotNull("terminalScreen", "cursorSpan", "timerBlink", "timerPaint", "timerScroll", "fonts", "fontPaint", "backPaint", "terminalColors", "viewSize")]
		void GraphicsInit()
		{
			terminalScreen = new TerminalScreen();
			cursorSpan = new Span(1);
			CursorBlinkRate = 1000;
			timerBlink = new Timer(500);
			timerBlink.AutoReset = false;
			timerBlink.Elapsed += OnBlinkEvent;
			timerPaint = new Timer(50);
			timerPaint.AutoReset = false;
			timerPaint.Elapsed += OnPaintEvent;
			timerScroll = new Timer(10);
			timerScroll.AutoReset = false;
			timerScroll.Elapsed += OnScrollEvent;
			fonts = new List<SKFont>();

			SetTerminalFont();
			fontPaint = new SKPaint();
			SetTerminalFontSize();
			backPaint = new SKPaint();
			terminalColors = new SKColor[16];
			BackscrollMax = 2000;
			ResetScrollOnDisplay = true;
			viewSize = default;

			CalculateViewCellCount();
		}

		/// <summary>
		/// Runs on the main thread; each tick toggles the cursor and re-arms only while CursorBlink
		/// stays on, since AutoReset is off.
		/// </summary>
		void OnBlinkEvent(object source, ElapsedEventArgs e)
		{
			PlatformBeginInvoke(() =>
			{
				if (isFocused)
				{
					isBlinkedOut = !isBlinkedOut;
					PlatformInvalidateCells(cursor.X, cursor.Y + viewOffset, cursorSpan.Width, 1);
					PlatformRedraw();
					timerBlink.Enabled = CursorBlink;
				}
			});
		}

		/// <summary>
		/// The throttled refresh runs OnNewData again on the main thread.
		/// </summary>
		void OnPaintEvent(object source, ElapsedEventArgs e)
		{
			PlatformBeginInvoke(OnNewData);
		}

		/// <summary>
		/// Auto-scroll step on the main thread: scrolls by the direction, stretches the selection
		/// to the buffer's first or last position, refreshes, and re-arms while the direction is
		/// non-zero.
		/// </summary>
		void OnScrollEvent(object source, ElapsedEventArgs e)
		{
			PlatformBeginInvoke(() =>
			{
				pendingScroll = autoScrollDirection;

				if (autoScrollDirection < 0)
				{
					if (selectionState == SelectionState.BLOCK)
					{
						UpdateBlock(mouseLast.X, 0);
					}
					else
					{
						UpdateSelection(0);
					}
				}
				else if (autoScrollDirection > 0)
				{
					if (selectionState == SelectionState.BLOCK)
					{
						UpdateBlock(mouseLast.X, int.MaxValue);
					}
					else
					{
						UpdateSelection(int.MaxValue);
					}
				}

				ActualizeData();

				if (autoScrollDirection != 0)
				{
					timerScroll.Enabled = true;
				}
			});
		}

		/// <summary>
		/// Entry for new terminal data: refreshes at once when the last refresh was over 50 ms ago,
		/// else starts the paint timer. Example: data 20 ms after a refresh waits for the timer.
		/// </summary>
		protected void OnNewData()
		{
			if (disposed)
			{
				return;
			}

			if (Activity != null && !isFocused)
			{
				Activity(this, EventArgs.Empty);
			}

			if (Environment.TickCount - lastActualize > 50)
			{
				ActualizeData();
			}
			else
			{
				timerPaint.Start();
			}
		}

		protected void OnBell()
		{
			if (disposed)
			{
				return;
			}

			Bell?.Invoke(this, EventArgs.Empty);
		}

		protected void OnIconNameChange(string iconName)
		{
			if (disposed)
			{
				return;
			}

			IconName?.Invoke(this, iconName);
		}

		/// <summary>
		/// The first log after Reconfig also writes the font in use at verbose levels, once.
		/// </summary>
		protected void OnLog(LogType logType, string text)
		{
			Log?.Invoke(this, logType, text);

			if (!hasLoggedFont)
			{
				hasLoggedFont = true;

				if (VerboseLevel != 0)
				{
					Log?.Invoke(this, LogType.LOG_TYPE_VERBOSE, $"Terminal font: {FontName} [{fonts[0].Typeface.FamilyName}, fixed={fonts[0].Typeface.IsFixedPitch}]\r\n");
				}
			}
		}

		/// <summary>
		/// Hands terminal settings to upper under numeric keys, and links upper to the terminal
		/// last. The terminal type defaults to xterm-256color, and an empty culture name becomes
		/// null.
		/// </summary>
		internal void SetupXterm(Upper upper)
		{
			var culture = Culture ?? CultureInfo.CurrentUICulture;
			var cultureName = culture.Name;

			if (string.IsNullOrEmpty(cultureName))
			{
				cultureName = null;
			}

			upper.SetString(57, Answerback);
			upper.SetString(42, CodePage);
			upper.SetString(40, PingText);
			upper.SetString(67, cultureName);
			upper.SetString(39, string.IsNullOrEmpty(TerminalType) ? "xterm-256color" : TerminalType);
			upper.SetDynamicProperty(63, zmodemDownloadDirectory);
			upper.SetDynamicProperty(64, zmodemUploadFiles);
			upper.SetValue(18, (long)BracketedPaste);
			upper.SetValue(67, TrimTrailingOnPaste);
			upper.SetValue(41, (long)FunctionKeys);
			upper.SetValue(37, NoApplicationKeys);
			upper.SetValue(36, AutoWrapMode);
			upper.SetValue(33, !BackspaceIsDelete);
			upper.SetValue(38, NoDestructiveBackspace);
			upper.SetValue(34, !ApplicationCursorKeys);
			upper.SetValue(35, !ApplicationKeypad);
			upper.SetValue(39, CRImpliesLF);
			upper.SetValue(40, LFImpliesCR);
			upper.SetValue(32, RXVTHomeEnd);
			upper.SetValue(56, (long)PasteDelay);
			upper.SetValue(42, (long)PasteLineCount);
			upper.SetValue(26, (long)PingInterval);
			upper.SetValue(46, !IgnoreSubstituteCharacter);
			upper.SetValue(55, SendScrollWheel);
			upper.SetValue(19, (long)BackscrollMax);
			upper.SetValue(48, (long)LocalEcho);
			upper.SetValue(63, (long)(ZModemUploadFiles == null ? 0 : ZModemUploadFiles.Length));
			upper.Terminal = terminal;
		}

		protected void OnNewRecordData()
		{
			NewRecordData?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// A remote size request: in fit mode it changes the fixed size and rescales; otherwise the
		/// host gets the pixel size needed through SizeChange.
		/// </summary>
		protected void OnRemoteResize(CellCount request)
		{
			if (GetResizeMode() == ResizeMode.Fit)
			{
				if (request.W > 0)
				{
					fixedCellCount.W = request.W;
				}

				if (request.H > 0)
				{
					fixedCellCount.H = request.H;
				}

				AdjustTerminalSize(out var a, out var b);
			}
			else
			{
				var size = PlatformSizeForTerminalCount(request);
				SizeChange?.Invoke(this, (int)size.Width, (int)size.Height);
			}
		}

		/// <summary>
		/// Stores the result before raising SequenceComplete so handlers can read it.
		/// </summary>
		protected void OnSequenceComplete(CompletionCode result)
		{
			SequenceResult = result;
			SequenceComplete?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Clears the upload list once a transfer finishes.
		/// </summary>
		protected void OnTranferCompleted()
		{
			if (disposed)
			{
				return;
			}

			ZModemUploadFiles = null;
		}

		protected void OnWindowTitleChange(string windowTitle)
		{
			if (disposed)
			{
				return;
			}

			WindowTitle?.Invoke(this, windowTitle);
		}

		public void SetClickableUrl()
		{
			SetClickableUrl(-1, -1, true, false);
		}

		/// <summary>
		/// Highlighting for links found by regexUrl, case-insensitive, with palette indexes; -1
		/// presumably means no color change. The default overload only underlines.
		/// </summary>
		public void SetClickableUrl(int foreground, int background, bool underline, bool bold)
		{
			clickableUrl = new SyntaxColoring.Item
			{
				ForegroundColor = foreground,
				BackgroundColor = background,
				IsUnderlined = underline,
				IsBold = bold,
				Keyword = regexUrl,
				IsRegex = true,
				IsCaseSensitive = false
			};
		}

		public void SetClickableUrl(SKColor? foreground, SKColor? background, bool underline, bool bold)
		{
			clickableUrl = new SyntaxColoring.Item()
			{
				IsUnderlined = underline,
				IsBold = bold,
				Keyword = regexUrl,
				IsRegex = true,
				IsCaseSensitive = false
			};

			clickableUrl.SetTextColor(foreground);
			clickableUrl.SetBackColor(background);
		}

		public void SetClickableUrlDisabled()
		{
			clickableUrl = null;
		}

		/// <summary>
		/// Rebuilds the terminal key map from KeyMaps, skipping entries without a key or sequence;
		/// sequences go as UTF-8 bytes.
		/// </summary>
		protected void SetupKeyMap()
		{
			terminal.KeyMapClear();

			if (KeyMaps == null)
			{
				return;
			}

			foreach (var keyMap in KeyMaps)
			{
				if (string.IsNullOrEmpty(keyMap.Sequence) || keyMap.Key == TerminalKeys.TERMINAL_KEY_NONE)
				{
					continue;
				}

				var sequenceData = Encoding.UTF8.GetBytes(keyMap.Sequence);
				terminal.KeyMapAdd('\0', keyMap.Key, keyMap.Modifier, TerminalModifier.CTRL | TerminalModifier.ALT | TerminalModifier.SHIFT, sequenceData);
			}
		}

		/// <summary>
		/// Applies settings: syntax items, URL highlighting, antialiasing and colors, the log file,
		/// horizontal scroller, blink timing and font, then resizes and redraws the whole screen.
		/// </summary>
		protected void Reconfig(bool isConnecting)
		{
			syntax.Items.Clear();

			foreach (var syntaxItem in SyntaxColoring.Items)
			{
				// Items whose conversion throws are left out so one bad item does not stop the
				// rest.
				try
				{
					var newItem = new SyntaxColoringInternal.Item(syntaxItem);
					syntax.Items.Add(newItem);
				}
				catch
				{
				}
			}

			if (clickableUrl != null)
			{
				try
				{
					var item = new SyntaxColoringInternal.Item(clickableUrl);
					item.attributes.Flags |= CharacterAttribute.CA_URL;
					syntax.Items.Add(item);
				}
				catch
				{
				}
			}

			fontPaint.IsAntialias = TextAntialiasing;
			
			PlatformApplyColors();

			if (HasPrintableOutputLog())
			{
				// The log file is reopened when connecting or when its name changed; an overwrite
				// prompt runs only when the file exists and a handler is set.
				if (isConnecting || currentPrintFilePath != LogFileName)
				{
					bool overwrite = false;

					if (LogOverwrite != null && File.Exists(LogFileName))
					{
						overwrite = LogOverwrite(this) == LogOverwriteResponse.Overwrite;
					}

					terminal.Config(LogFileName, overwrite);
					currentPrintFilePath = LogFileName;
				}
			}
			else if (!isConnecting && currentPrintFilePath != null)
			{
				terminal.Config(null, false);
				currentPrintFilePath = null;
			}

			// Fixed and player modes can be wider than the view, so they get the horizontal
			// scroller.
			var horizontalScrollBar = GetResizeMode() == ResizeMode.Fixed || GetResizeMode() == ResizeMode.Player;
			PlatformSetScrollerHorizontal(horizontalScrollBar);

			// Each blink phase is half the rate, held to 100 through 1000 ms. Example: the default
			// 1000 gives 500 ms.
			int blinkRate = CursorBlinkRate / 2;

			if (blinkRate < 100)
			{
				blinkRate = 100;
			}
			else if (blinkRate > 1000)
			{
				blinkRate = 1000;
			}

			timerBlink.Interval = blinkRate;
			timerBlink.Enabled = CursorBlink;
			isBlinkedOut = CursorBlink;

			hasLoggedFont = false;
			SetTerminalFont();
			SetTerminalFontSize();
			AdjustTerminalSize(out var viewSizeChanged, out var terminalSizeChanged);
			isResized = true;
			ActualizeData();
		}

		public byte[] RecordGet()
		{
			return terminal.GetRecordData();
		}

		public void RecordStart(string recordPath)
		{
			IsRecording = true;
			RecordPath = recordPath;
			terminal.StartRecording(recordPath, RecordingFormat);
		}

		public void RecordStop()
		{
			IsRecording = false;
			terminal.StopRecording();
		}

		/// <summary>
		/// Jumps to the live screen on a key press when ResetScrollOnKey is on and the view is
		/// scrolled up.
		/// </summary>
		public void ResetScroll()
		{
			if (!ResetScrollOnKey)
			{
				return;
			}

			if (isScrolledUp)
			{
				isKeyReset = true;
				ActualizeData();
			}
		}

		/// <summary>
		/// Resets the terminal on a background task so the caller does not wait.
		/// </summary>
		public void ResetTerminal()
		{
			Task.Factory.StartNew(() => terminal.Reset());
		}

		/// <summary>
		/// Finds the next match in the given direction, selecting and centering it; matching
		/// restarts only when the text or options change.
		/// </summary>
		public void Search(string text, TextSearchDirection direction, TextSearchType searchType, bool isCaseSensitive)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			lock (buffer)
			{
				if (currentSearch == null || currentSearch != text ||
				    currentSearchCaseSensitive != isCaseSensitive || currentSearchType != searchType)
				{
					currentSearch = text;
					currentSearchType = searchType;
					currentSearchCaseSensitive = isCaseSensitive;
					buffer.SearchSetup(text, isCaseSensitive, searchType);
				}
				
				if (buffer.SearchNext(direction, out SearchInfo info))
				{
					SelectAndScroll(info.Line, info.Start, info.End);
					return;
				}
			}
		}

		public void SearchClear()
		{
			currentSearch = null;
			buffer.SearchClear();
		}

		/// <summary>
		/// Sends text as a one-step command sequence with an optional delay.
		/// </summary>
		public void Send(string text, int delay = 0)
		{
			var sequence = new CommandSequence();
			sequence.AddCommand(text, delay);
			Send(sequence);
		}

		public void Send(CommandSequence sequence)
		{
			ArgumentNullException.ThrowIfNull(sequence, nameof(sequence));
			terminal.SendSequence(sequence);
		}

		public void Send(TerminalKeys key, TerminalModifier modifier)
		{
			terminal.Send(key, modifier);
		}

		#endregion
	}
}
