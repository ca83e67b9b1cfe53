/*
 * Wraps a Core.Sftp session behind a client that offers two ways to run each operation. A
 * synchronous method queues a transfer and returns its id as an IntPtr, with IntPtr.Zero meaning
 * refused. An async method awaits the transfer's own completion source. Connect pushes the
 * property values into the Upper instance through Setup, and Upper reports back through
 * OnCallback, which updates connection state, progress records and the queue of completed results,
 * and raises the public events. Id-based transfers are tracked in two dictionaries that
 * AddProgressTransfer fills together and that CompletedTransfers or GetCompletedTransfer prune;
 * most access to state, the session and these collections happens under one lock, with events
 * raised outside it.
 */
using Daldevel.Protocols.Core;
using Callback = Daldevel.Protocols.Core.Callback;
using System.Collections.Concurrent;

namespace Daldevel.Protocols;

/// <summary>
/// State moves from Disconnected to Connecting in Connect, to Connected in OnConnected, to
/// Disconnecting in Disconnect or AbortAll, and back to Disconnected in OnDisconnected or Dispose.
/// </summary>
public class SftpClient: IDaldevelProtocolsRemoteCopyClient
{
	public event EventHandler? Completed;
	public event EventHandler? Connected;
	public event EventHandler? Disconnected;
	public event FileExistsEventHandler? FileExist;
	public event InteractiveHandler? Interactive;
	public event LogEventHandler? Log;
	public event MultiProgressEventHandler? Progress;
	public event SshServerAuthenticationHandler? SshServerAuthentication;
	public event SslCertificateVerifyHandler? SslCertificateVerify;

	/// <summary>
	/// Counts results waiting to be drained; reading it removes nothing.
	/// </summary>
	public int CompletedTransferCount
	{
		get
		{
			lock (mutex)
			{
				return completedTransfers.Count;
			}
		}
	}

	/// <summary>
	/// Reading this property drains the queue: it returns every waiting result and empties the
	/// list. Results of non-resumable transfers also drop their ids from both tracking maps, while
	/// resumable ones stay mapped so Resume and the pause calls can still find them. Example: three
	/// waiting results, one resumable, give a three-element array, an empty queue and two ids
	/// removed from each map.
	/// </summary>
	public SftpResult[] CompletedTransfers
	{
		get
		{
			lock (mutex)
			{
				int size = completedTransfers.Count;
				SftpResult[] results = new SftpResult[size];

				for (int i = 0; i < size; i++)
				{
					SftpResult result = completedTransfers[i];
					results[i] = result;

					if (!result.IsResumable)
					{
						inProgressTransfers.Remove(result.Id);
						idTransferMap.Remove(result.Id);
					}
				}

				// Copy and removal happen under the same lock, so no result added by
				// OnTransferCompleted can fall between them and be lost.
				completedTransfers.RemoveRange(0, size);
				return results;
			}
		}
	}

	public bool Compression { set; get; }

	/// <summary>
	/// Counts entries in inProgressTransfers, which keeps finished transfers (marked Completed)
	/// until their results are drained, so this can be larger than the number still running.
	/// </summary>
	public int CurrentTransfers
	{
		get
		{
			lock (mutex)
			{
				return inProgressTransfers.Count;
			}
			
		}
	}

	/// <summary>
	/// The last exception recorded by Upper; OnDisconnected also uses it to fault a pending
	/// ConnectAsync.
	/// </summary>
	public Exception? DisconnectionCause => upper.LastException;

	public SymbolicLinkAction DownloadLinkAction { set; get; }

	public bool GssapiAuthentication { set; get; }

	public bool GssapiDelegation { set; get; }

	public string? GssapiServerName { set; get; }

	/// <summary>
	/// Null whenever there is no session object, such as before Connect or after OnDisconnected.
	/// </summary>
	public string? HomeDir => sftp?.GetHomeDir();

	public string? Host { set; get; }

	public bool IsShowingHiddenFiles { set; get; }

	public NetworkFamilyHint InternetProtocol { set; get; }

	public SshJump[]? Jumps { set; get; }

	public bool IsPauseTransferSupported => true;

	public SecretString? Password { set; get; }

	public SecretString? Pin { set; get; }

	public int PingInterval { set; get; }

	public bool PingHiLevel { set; get; }

	public int Port { set; get; }

	public string? PreConnectionBlob { set; get; }

	public bool PreserveTime { set; get; }

	public string? ProxyConnectCommand { set; get; }

	public string? ProxyHost { set; get; }

	public SecretString? ProxyPassword { set; get; }

	public int ProxyPort { set; get; }

	public ProxyResolveHint ProxyResolveHint { set; get; }

	public ProxyType ProxyType { set; get; }

	public string? ProxyUser { set; get; }

	public SshAlgorithms? SelectedAlgorithms { set; get; }

	public string? ServerCommand { set; get; }

	public ServerType ServerType { set; get; }

	public SetSmartCardCertificateMethod SmartcardMethod { set; get; }

	public string? SshKeyData { set; get; }

	public string? SshCertificateData { set; get; }

	public SecretString? SshKeyPassword { set; get; }

	public string? SshKeyPath { set; get; }

	public ConnectionState State => state;

	public uint TransferBufferSize { set; get; }

	public int TransferChannelCount => 1;

	public TransferType TransferType { set; get; }

	public bool TrySmartCardCertificateAuthentication { set; get; }

	public SymbolicLinkAction UploadLinkAction { set; get; }

	public bool UseAgent { set; get; }

	public bool UseEmptyPassword { set; get; }

	public string? User { set; get; }

	public string? UserSpecifiedServerName { set; get; }

	public short VerboseLevel { set; get; }

	/// <summary>
	/// Non-null only while a ConnectAsync call is pending; OnConnected completes it instead of
	/// raising Connected, and OnDisconnected faults it instead of raising Disconnected while it is
	/// still open.
	/// </summary>
	private TaskCompletionSource? connectionCompletion;
	/// <summary>
	/// Results appended by OnTransferCompleted and held until drained.
	/// </summary>
	private readonly List<SftpResult> completedTransfers = new();
	/// <summary>
	/// Live progress records keyed by transfer id; shares its keys with idTransferMap, since
	/// AddProgressTransfer fills both.
	/// </summary>
	private readonly Dictionary<IntPtr, TransferProgress>  inProgressTransfers = new();
	/// <summary>
	/// Transfer objects by id, looked up by Abort, the pause calls and Resume; resumable entries
	/// survive draining.
	/// </summary>
	private readonly Dictionary<IntPtr, Transfer> idTransferMap = new();
	/// <summary>
	/// Guards state, sftp and the three collections.
	/// </summary>
	private readonly Lock mutex = new();
	/// <summary>
	/// Created anew by each Connect and set to null on disconnect or dispose; every submit method
	/// refuses work while it is null.
	/// </summary>
	private Core.Sftp? sftp;
	/// <summary>
	/// Optional link set by SetLink; Connect passes its Get() result to sftp.Connect, and
	/// OnDisconnected calls SetDisconnected on it.
	/// </summary>
	private SftpLink? sftpLink;
	private SshDestination? destination;
	private ConnectionState state;
	/// <summary>
	/// Created once in the constructor with OnCallback as its callback, then cleared and refilled
	/// by Setup for every connection.
	/// </summary>
	private readonly Upper upper;
	/// <summary>
	/// Line ending applied to text files downloaded to local disk: CRLF on Windows, LF elsewhere.
	/// RemoteLineEnd plays the same role for uploads.
	/// </summary>
	public LineEndType LocalLineEnd = OperatingSystem.IsWindows() ? LineEndType.CRLF : LineEndType.LF;
	public LineEndType RemoteLineEnd = LineEndType.LF;

	/// <summary>
	/// Handed to file get and put transfers together with TransferType.
	/// </summary>
	public string[] TextExtensions { get; set; } = [".txt"];

	/// <summary>
	/// Sent to Upper as Id.TIMEOUT during Setup.
	/// </summary>
	public int Timeout { get; set; } = 300;

	/// <summary>
	/// Defaults are any IP family, port 22, a 50,000-byte transfer buffer and the Disconnected
	/// state.
	/// </summary>
	public SftpClient()
	{
		InternetProtocol = NetworkFamilyHint.IPV_ANY;
		Port = 22;
		TransferBufferSize = 50_000;
		state = ConnectionState.Disconnected;
		upper = new Upper(OnCallback);
	}

	/// <summary>
	/// Calls Dispose(false), which does nothing in this class, so the finalizer never touches the
	/// session.
	/// </summary>
	~SftpClient()
	{
		Dispose(false);
	}

	/// <summary>
	/// Finds only transfers registered by the synchronous methods; an unknown id or a Disconnected
	/// client is ignored without error.
	/// </summary>
	public void Abort(IntPtr transferId)
	{
		lock (mutex)
		{
			if (state == ConnectionState.Disconnected)
			{
				return;
			}

			if (idTransferMap.TryGetValue(transferId, out Transfer? transfer))
			{
				sftp?.Abort(transfer);
			}
		}
	}

	/// <summary>
	/// Passing null aborts everything. The state becomes Disconnecting, which makes every submit
	/// method refuse new work until the state changes again.
	/// </summary>
	public void AbortAll()
	{
		lock (mutex)
		{
			if (state == ConnectionState.Disconnected)
			{
				return;
			}

			state = ConnectionState.Disconnecting;
			sftp?.Abort(null);
		}
	}

	/// <summary>
	/// Returns FAIL_ALREADY_CONNECTED unless the client is fully Disconnected, so a second Connect
	/// during Connecting or Disconnecting is refused. SUCCESS only means the attempt has started;
	/// the Connected state arrives later through OnConnected.
	/// </summary>
	public CompletionCode Connect()
	{
		lock (mutex)
		{
			if (state != ConnectionState.Disconnected)
			{
				return CompletionCode.FAIL_ALREADY_CONNECTED;
			}

			sftp = new Core.Sftp(upper);
			// A buffer size above int.MaxValue wraps to a negative int under the default unchecked
			// conversion.
			sftp.SetTransferBufferSize((int)TransferBufferSize);

			// The gateway form of the destination is used only when both UserSpecifiedServerName
			// and PreConnectionBlob are non-empty; otherwise plain User, Host and Port are used.
			if (!string.IsNullOrEmpty(UserSpecifiedServerName) && !string.IsNullOrEmpty(PreConnectionBlob))
			{
				destination = SshDestination.FromSshGatewayCreds(User, Host, Port, UserSpecifiedServerName);
			}
			else
			{
				destination = SshDestination.FromSshCreds(User, Host, Port);
			}
			
			// Setup must run after destination is assigned, because it reads the host name,
			// address, user and port from it.
			Setup(upper);
			sftp.Connect(sftpLink?.Get());
			// State becomes Connecting only after sftp.Connect returns. OnConnected takes the same
			// lock and promotes only from Connecting, so a connect callback on another thread
			// waits for this lock and then finds Connecting.
			state = ConnectionState.Connecting;
		}

		return CompletionCode.SUCCESS;
	}

	/// <summary>
	/// Only one ConnectAsync may be pending: CompareExchange installs this call's completion source
	/// only if the field is empty, and otherwise throws InvalidOperationException. The task ends
	/// when OnConnected sets its result, or faults with the disconnection exception from
	/// OnDisconnected.
	/// </summary>
	public async Task ConnectAsync()
	{
		var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

		if (Interlocked.CompareExchange(ref connectionCompletion, completion, null) != null)
		{
			throw new InvalidOperationException();
		}

		try
		{
			// A refused Connect also throws InvalidOperationException; the finally block still
			// clears the field.
			if (Connect() != CompletionCode.SUCCESS)
			{
				throw new InvalidOperationException();
			}	
			
			await completion.Task;
		}
		finally
		{
			// Clears the field only if it still holds this call's source, so it never removes a
			// source that belongs to a later call.
			Interlocked.CompareExchange(ref connectionCompletion, null, completion);
		}	
	}

	public IntPtr Copy(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
	{
		return Copy(new[] {remotePath}, remoteDestinationDirectoryPath, transferMode);
	}

	/// <summary>
	/// Shared pattern of the synchronous submit methods: work is accepted while Connecting or
	/// Connected, once a session exists. It is queued under the lock and registered in both
	/// tracking maps, and its id is returned.
	/// </summary>
	public IntPtr Copy(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
	{
		ArgumentNullException.ThrowIfNull(remotePaths);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			// Remote copies always keep symbolic links as links, whatever UploadLinkAction and
			// DownloadLinkAction say.
			var transfer = new TransferCopy(remotePaths, remoteDestinationDirectoryPath, transferMode)
			{
				linkAction = SymbolicLinkAction.PRESERVE
			};
			sftp.Copy(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	/// <summary>
	/// Shared pattern of the async methods: the transfer carries its own cancel and completion
	/// sources and is never added to the tracking maps, so id-based Abort, pause and Resume do not
	/// see it. When not connected, a FAIL_NOT_CONNECTED result is returned at once and nothing is
	/// awaited.
	/// </summary>
	public async Task<SftpResult> CopyAsync(string[] remotePaths, string remoteDestinationDirectoryPath, CancellationTokenSource cancel)
	{
		var transfer = new TransferCopy(remotePaths, remoteDestinationDirectoryPath, TransferMode.TRANSFER_MODE_NORMAL)
		{
			linkAction = SymbolicLinkAction.PRESERVE,
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously)
		};

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.Copy(transfer);
		}

		// Awaited outside the lock so other calls and callbacks can run.
		// RunContinuationsAsynchronously keeps this continuation off the thread that sets the
		// result.
		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	public IntPtr Delete(string remotePath)
	{
		return Delete(new[] {remotePath});
	}

	public IntPtr Delete(string[] remotePaths)
	{
		ArgumentNullException.ThrowIfNull(remotePaths);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			var transfer = new TransferDelete(remotePaths)
			{
				linkAction = SymbolicLinkAction.PRESERVE
			};
			sftp.Delete(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> DeleteAsync(string[] remotePaths, CancellationTokenSource cancel)
	{
		var transfer = new TransferDelete(remotePaths)
		{
			linkAction = SymbolicLinkAction.PRESERVE,
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously)
		};

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.Delete(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	/// <summary>
	/// Only marks Disconnecting and asks the session to close. The state reaches Disconnected in
	/// OnDisconnected, so Connect keeps failing until then.
	/// </summary>
	public void Disconnect()
	{
		lock (mutex)
		{
			if (state == ConnectionState.Disconnected || state == ConnectionState.Disconnecting || sftp == null)
			{
				return;
			}

			state = ConnectionState.Disconnecting;
			sftp.Disconnect();
		}
	}

	public IntPtr Download(string remotePath, byte[] data)
	{
		ArgumentNullException.ThrowIfNull(data);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			// A MemoryStream built over an existing array cannot grow, so data.Length bounds how
			// many bytes can be written into it.
			var transfer = new TransferMemGet(new MemoryStream(data), remotePath);
			sftp.GetToMem(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> DownloadAsync(string remotePath, byte[] data, IProgress<double> progress, CancellationTokenSource cancel, PauseSource pause)
	{
		var transfer = new TransferMemGet(new MemoryStream(data), remotePath)
		{
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously),
			caller = progress
		};

		// The pause source is attached before the connection check, so it refers to this transfer
		// even when the call returns FAIL_NOT_CONNECTED.
		pause.SetTransfer(transfer);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.GetToMem(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	/// <summary>
	/// Builds a single-path get to destinationPath; isPreserveTime is not assigned here, unlike the
	/// directory overload below.
	/// </summary>
	public IntPtr DownloadToFile(string remotePath, string destinationPath)
	{
		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			var transfer = new TransferGet(new[] {remotePath}, destinationPath)
			{
				linkAction = DownloadLinkAction, 
				textExtensionList = TextExtensions,
				transferType = TransferType,
				lineEndType = LocalLineEnd
			};

			sftp.Get(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> DownloadToFileAsync(string remotePath, string destinationPath, IProgress<double> progress, CancellationTokenSource cancel, PauseSource pause)
	{
		var transfer = new TransferGet(new[] {remotePath}, destinationPath)
		{
			linkAction = DownloadLinkAction, 
			textExtensionList = TextExtensions,
			transferType = TransferType,
			lineEndType = LocalLineEnd,
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously),
			caller = progress
		};

		pause.SetTransfer(transfer);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.Get(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	public IntPtr Download(string remotePath, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
	{
		return Download(new[] {remotePath}, destinationDirectoryPath, transferMode);
	}

	public IntPtr Download(string[] remotePaths, string destinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
	{
		ArgumentNullException.ThrowIfNull(remotePaths);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			// Text-mode conversion of downloads uses LocalLineEnd.
			var transfer = new TransferGet(remotePaths, destinationDirectoryPath, transferMode)
			{
				isPreserveTime = PreserveTime,
				linkAction = DownloadLinkAction, 
				textExtensionList = TextExtensions,
				transferType = TransferType,
				lineEndType = LocalLineEnd
			};

			sftp.Get(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> DownloadAsync(string[] remotePaths, string destinationDirectoryPath, IProgress<double> progress, CancellationTokenSource cancel, PauseSource pause, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
	{
		var transfer = new TransferGet(remotePaths, destinationDirectoryPath, transferMode)
		{
			isPreserveTime = PreserveTime,
			linkAction = DownloadLinkAction,
			textExtensionList = TextExtensions,
			transferType = TransferType,
			lineEndType = LocalLineEnd,
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously),
			caller = progress
		};

		pause.SetTransfer(transfer);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.Get(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	public IntPtr Execute(string command)
	{
		ArgumentNullException.ThrowIfNull(command);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			// Passes no password and false; the overloads that take a password pass its string
			// form and true.
			var transfer = new TransferCommand(command, null, false);
			sftp.Execute(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> ExecuteAsync(string command, CancellationTokenSource cancel)
	{
		var transfer = new TransferCommand(command, null, false)
		{
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously)
		};

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.Execute(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	public IntPtr Execute(string command, SecretString? password)
	{
		ArgumentNullException.ThrowIfNull(command);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			// A null password reaches the transfer as a null string.
			var transfer = new TransferCommand(command, password?.ToString(), true);
			sftp.Execute(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> ExecuteAsync(string command, SecretString? password, CancellationTokenSource cancel)
	{
		var transfer = new TransferCommand(command, password?.ToString(), true)
		{
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously)
		};

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.Execute(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	/// <summary>
	/// Removes the first result with this id from the queue and returns it, or returns null if none
	/// is waiting. The id leaves idTransferMap only for non-resumable results; its
	/// inProgressTransfers entry stays.
	/// </summary>
	public IDaldevelProtocolsResult? GetCompletedTransfer(IntPtr transferId)
	{
		lock (mutex)
		{
			int size = completedTransfers.Count;

			for (int i = 0; i < size; i++)
			{
				SftpResult result = completedTransfers[i];

				if (result.Id == transferId)
				{
					completedTransfers.RemoveAt(i);

					if (idTransferMap.TryGetValue(transferId, out Transfer? transfer) && !result.IsResumable)
					{
						idTransferMap.Remove(transferId);
					}

					return result;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Goes through CompletedTransfers, so it drains the queue and prunes the maps exactly as that
	/// property does.
	/// </summary>
	public IDaldevelProtocolsResult[] GetCompletedTransfers()
	{
		var transfers = CompletedTransfers;
		return transfers.OfType<IDaldevelProtocolsResult>().ToArray() ?? [];
	}

	public IntPtr List(string path)
	{
		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			// Listings follow symbolic links and include hidden entries only when
			// IsShowingHiddenFiles is set.
			var transfer = new TransferList(path, false)
			{
				isShowHidden = IsShowingHiddenFiles,
				linkAction = SymbolicLinkAction.FOLLOW
			};
			sftp.QueryList(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> ListAsync(string path, CancellationTokenSource cancel)
	{
		var transfer = new TransferList(path, false)
		{
			isShowHidden = IsShowingHiddenFiles,
			linkAction = SymbolicLinkAction.FOLLOW,
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously)
		};

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.QueryList(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	public IntPtr Move(string remotePath, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
	{
		return Move(new[] {remotePath}, remoteDestinationDirectoryPath, transferMode);
	}

	public IntPtr Move(string[] remotePaths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
	{
		ArgumentNullException.ThrowIfNull(remotePaths);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			var transfer = new TransferMove(remotePaths, remoteDestinationDirectoryPath, transferMode)
			{
				linkAction = SymbolicLinkAction.PRESERVE
			};
			sftp.Move(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> MoveAsync(string[] remotePaths, string remoteDestinationDirectoryPath, CancellationTokenSource cancel)
	{
		var transfer = new TransferMove(remotePaths, remoteDestinationDirectoryPath, TransferMode.TRANSFER_MODE_NORMAL)
		{
			linkAction = SymbolicLinkAction.PRESERVE,
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously)
		};

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.Move(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	public IntPtr NewDir(string path)
	{
		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			var transfer = new TransferNewDir(path);
			sftp.NewDir(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> NewDirAsync(string path, CancellationTokenSource cancel)
	{
		var transfer = new TransferNewDir(path)
		{
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously)
		};

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.NewDir(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	/// <summary>
	/// Sets a flag on the transfer object only and sends nothing to the session here. Non-resumable
	/// transfers and unknown ids are ignored, and the call is refused while Disconnecting, which
	/// UnpauseTransfer allows.
	/// </summary>
	public void PauseTransfer(IntPtr transferId)
	{
		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected)
			{
				return;
			}

			if (idTransferMap.TryGetValue(transferId, out Transfer? transfer))
			{
				if (transfer is TransferResumable resumableTransfer)
				{
					resumableTransfer.isPaused = true;
				}
			}
		}
	}

	/// <summary>
	/// Returns the shared record, not a copy, so later updates by OnProgress and
	/// OnTransferCompleted show through it. Returns null once the id has been drained or if it was
	/// never registered.
	/// </summary>
	public ITransferProgress? PeekTransferProgress(IntPtr transferId)
	{
		lock (mutex)
		{
			if (inProgressTransfers.TryGetValue(transferId, out TransferProgress? transferProgress))
			{
				return transferProgress;
			}
		}

		return null;
	}

	public IntPtr Rename(string path, string newName, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
	{
		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			var transfer = new TransferRename(path, newName, transferMode);
			sftp.Rename(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> RenameAsync(string path, string newName, CancellationTokenSource cancel)
	{
		var transfer = new TransferRename(path, newName, TransferMode.TRANSFER_MODE_NORMAL)
		{
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously)
		};

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.Rename(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	/// <summary>
	/// Allowed while Disconnecting, unlike the submit methods. The transfer returned by sftp.Resume
	/// is registered under its own id (a null return is ignored), and the caller gets back the id
	/// it passed in. Only overwritePaths are named here; ResumeOverwriteAll passes true with no
	/// list, and ResumeSkipAll passes false with no list.
	/// </summary>
	public IntPtr Resume(IntPtr transferId, string[] overwritePaths)
	{
		ArgumentNullException.ThrowIfNull(overwritePaths);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			if (idTransferMap.TryGetValue(transferId, out var transfer))
			{
				if (transfer is TransferResumable resumableTransfer)
				{
					transfer = sftp.Resume(resumableTransfer, false, overwritePaths);
					AddProgressTransfer(transfer);
					return transferId;
				}
			}

			return IntPtr.Zero;
		}
	}

	/// <summary>
	/// Same lookup and registration as Resume, with overwrite-all set and no path list.
	/// </summary>
	public IntPtr ResumeOverwriteAll(IntPtr transferId)
	{
		lock (mutex)
		{
			if (state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			if (idTransferMap.TryGetValue(transferId, out var transfer))
			{
				if (transfer is TransferResumable resumableTransfer)
				{
					transfer = sftp.Resume(resumableTransfer, true, null);
					AddProgressTransfer(transfer);
					return transferId;
				}
			}

			return IntPtr.Zero;
		}
	}

	/// <summary>
	/// Same lookup and registration as Resume, with overwrite-all off and no path list.
	/// </summary>
	public IntPtr ResumeSkipAll(IntPtr transferId)
	{
		lock (mutex)
		{
			if (state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			if (idTransferMap.TryGetValue(transferId, out var transfer))
			{
				if (transfer is TransferResumable resumableTransfer)
				{
					transfer = sftp.Resume(resumableTransfer, false, null);
					AddProgressTransfer(transfer);
					return transferId;
				}
			}

			return IntPtr.Zero;
		}
	}

	/// <summary>
	/// Clears the pause flag; only the Disconnected state is rejected.
	/// </summary>
	public void UnpauseTransfer(IntPtr transferId)
	{
		lock (mutex)
		{
			if (state == ConnectionState.Disconnected)
			{
				return;
			}

			if (idTransferMap.TryGetValue(transferId, out Transfer? transfer))
			{
				if (transfer is TransferResumable resumableTransfer)
				{
					resumableTransfer.isPaused = false;
				}
			}
		}
	}

	public IntPtr Upload(byte[] data, string remotePath)
	{
		ArgumentNullException.ThrowIfNull(data);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			var transfer = new TransferMemPut(remotePath, data);
			sftp.PutFromMem(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> UploadAsync(byte[] data, string remotePath, IProgress<double> progress, CancellationTokenSource cancel, PauseSource pause)
	{
		var transfer = new TransferMemPut(remotePath, data)
		{
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously),
			caller = progress
		};

		pause.SetTransfer(transfer);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.PutFromMem(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	public IntPtr Upload(string path, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
	{
		return Upload(new[] {path}, remoteDestinationDirectoryPath, transferMode);
	}

	public IntPtr Upload(string[] paths, string remoteDestinationDirectoryPath, TransferMode transferMode = TransferMode.TRANSFER_MODE_NORMAL)
	{
		ArgumentNullException.ThrowIfNull(paths);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				return IntPtr.Zero;
			}

			// Uploads use UploadLinkAction and convert text files to RemoteLineEnd.
			var transfer = new TransferPut(paths, remoteDestinationDirectoryPath, transferMode)
			{
				isPreserveTime = PreserveTime, 
				linkAction = UploadLinkAction, 
				textExtensionList = TextExtensions,
				transferType = TransferType,
				lineEndType = RemoteLineEnd
			};
			sftp.Put(transfer);
			AddProgressTransfer(transfer);
			return transfer.id;
		}
	}

	public async Task<SftpResult> UploadAsync(string[] paths, string remoteDestinationDirectoryPath, IProgress<double> progress, CancellationTokenSource cancel, PauseSource pause)
	{
		var transfer = new TransferPut(paths, remoteDestinationDirectoryPath, TransferMode.TRANSFER_MODE_NORMAL)
		{
			isPreserveTime = PreserveTime,
			linkAction = UploadLinkAction,
			textExtensionList = TextExtensions,
			transferType = TransferType,
			lineEndType = RemoteLineEnd,
			cancel = cancel,
			completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously),
			caller = progress
		};

		pause.SetTransfer(transfer);

		lock (mutex)
		{
			if (state == ConnectionState.Disconnecting || state == ConnectionState.Disconnected || sftp == null)
			{
				transfer.result = CompletionCode.FAIL_NOT_CONNECTED;
				return new SftpResult(transfer);
			}

			sftp.Put(transfer);
		}

		await transfer.completion.Task;
		return new SftpResult(transfer);
	}

	/// <summary>
	/// Dispose(true) aborts and drops the session, then the finalizer is suppressed because nothing
	/// is left for it to do.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Per-transfer progress record; Progress and Size come from the session's unsigned counters
	/// cast to long.
	/// </summary>
	public class TransferProgress : ITransferProgress
	{
		public bool Completed { get; set; } = false;
		public long Progress { get; set; } = 0;
		public long Size { get; set; } = 0;

	}

	/// <summary>
	/// With disposing true and a session present, it aborts all transfers, drops the session and
	/// sets Disconnected directly, without waiting for a disconnect callback and without raising
	/// Disconnected. With disposing false it does nothing.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (sftp != null && disposing)
		{
			sftp.Abort(null);
			sftp = null;
			state = ConnectionState.Disconnected;
		}
	}

	/// <summary>
	/// Handles callbacks delivered through the delegate given to Upper; unknown method ids, and
	/// arguments of an unexpected type, are ignored.
	/// </summary>
	private void OnCallback(Callback args)
	{
		switch (args.MethodId)
		{
			case Callback.Method.DISCONNECTED:
			{
				OnDisconnected();
				break;
			}
			case Callback.Method.LOG:
			{
				if (args is CallbackLog log)
				{
					// CRLF is appended to each log text.
					Log?.Invoke(this, log.Type, log.Text + "\r\n");
				}
				
				break;
			}
			case Callback.Method.FILE_EXISTS:
			{
				if (args is CallbackFileExists fileExists)
				{
					// With no handler the answer is OVERWRITE_YES. With several handlers, the
					// delegate returns the last handler's value.
					fileExists.Response = FileExist?.Invoke(this, fileExists.Path) ?? FileExistsResponse.OVERWRITE_YES;
				}

				break;
			}
			case Callback.Method.SSH_SERVER_AUTHENTICATION:
			{
				if (args is CallbackSshServerAuthentication sshAuthentication)
				{
					// With no handler the answer is NO; SSL certificate verification below follows
					// the same rule.
					sshAuthentication.Response = SshServerAuthentication?.Invoke(this, sshAuthentication.Code, sshAuthentication.FingerPrint) ?? SshServerAuthenticationResponse.NO;
				}

				break;
			}
			case Callback.Method.INTERACTIVE:
			{
				if (args is CallbackInteractive interactive)
				{
					Interactive?.Invoke(this, interactive.Interactive);
				}

				break;
			}
			case Callback.Method.SSL_CERTIFICATE_VERIFY:
			{
				if (args is CallbackSslCertificateVerify sslCertificateVerify)
				{
					sslCertificateVerify.Response = SslCertificateVerify?.Invoke(this, sslCertificateVerify.Reason, sslCertificateVerify.Certificate) ?? SslCertificateVerifyResponse.NO;
				}

				break;
			}
			case Callback.Method.CONNECTED:
			{
				OnConnected();
				break;
			}
			case Callback.Method.TRANSFER_COMPLETED:
			{
				if (args is CallbackCompleted completed)
				{
					OnTransferCompleted(completed.Transfer);
				}

				break;
			}
			case Callback.Method.PROGRESS:
			{
				if (args is CallbackProgress progress)
				{
					OnProgress(progress.Transfer, progress.Progress, progress.Size);
				}

				break;
			}
			default:
			{
				break;
			}
		}
	}

	/// <summary>
	/// Replaces any existing entries for the same id with a fresh zeroed record. Callers already
	/// hold the mutex.
	/// </summary>
	private void AddProgressTransfer(Transfer? transfer)
	{
		if (transfer == null)
		{
			return;
		}

		var id = transfer.id;
		inProgressTransfers[id] = new TransferProgress();
		idTransferMap[id] = transfer;
	}

	private void OnConnected()
	{
		// This is set under the mutex, like OnDisconnected, and only while still Connecting.
		lock (mutex)
		{
			if (state == ConnectionState.Connecting)
			{
				state = ConnectionState.Connected;
			}
		}

		// While a ConnectAsync is pending, completing its task replaces the Connected event.
		if (connectionCompletion == null)
		{
			Connected?.Invoke(this, EventArgs.Empty);
		}
		else
		{
			connectionCompletion.SetResult();
		}
	}

	/// <summary>
	/// Runs both when a connection attempt fails and when an established session drops: it clears
	/// the session and tells the link. A still-open ConnectAsync task faults with Upper's last
	/// exception, or with a plain Exception if there is none, and Disconnected is not raised. With
	/// no pending call, or one already completed, Disconnected is raised instead.
	/// </summary>
	private void OnDisconnected()
	{
		lock (mutex)
		{
			state = ConnectionState.Disconnected;
			sftp = null;
			sftpLink?.SetDisconnected();
		}

		var completion = connectionCompletion;

		if (completion == null || !completion.TrySetException(upper.LastException ?? new Exception()))
		{
			Disconnected?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Updates the record only for registered ids, then raises Progress for every transfer with the
	/// raw unsigned values.
	/// </summary>
	private void OnProgress(Transfer transfer, ulong progress, ulong size)
	{
		lock (mutex)
		{
			if (inProgressTransfers.TryGetValue(transfer.id, out var transferProgress))
			{
				transferProgress.Progress = (long)progress;
				transferProgress.Size = (long)size;
			}
		}

		Progress?.Invoke(this, transfer.id, progress, size);
	}

	/// <summary>
	/// Queues a result for every completed transfer and marks its record Completed. For resumable
	/// transfers, the final size and progress are taken from the transfer object rather than from
	/// the last progress callback.
	/// </summary>
	private void OnTransferCompleted(Transfer transfer)
	{
		lock (mutex)
		{
			var completedTransfer = new SftpResult(transfer);
			completedTransfers.Add(completedTransfer);

			if (inProgressTransfers.TryGetValue(transfer.id, out var transferProgress))
			{
				transferProgress.Completed = true;

				if (transfer is TransferResumable transferResumable)
				{
					transferProgress.Size = transferResumable.size;
					transferProgress.Progress = transferResumable.progress;
				}
			}
		}

		// Completed carries no arguments, so handlers read results through CompletedTransfers or
		// GetCompletedTransfer.
		Completed?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Takes effect at the next Connect, which is where the link is read.
	/// </summary>
	public void SetLink(SftpLink sftpLink)
	{
		this.sftpLink = sftpLink;
	}

	/// <summary>
	/// Clears Upper first and then writes every connection setting, so each Connect sends only the
	/// current property values.
	/// </summary>
	private void Setup(Upper upper)
	{
		upper.Clear();
		// When SelectedAlgorithms is null, a default SshAlgorithms instance is sent.
		upper.SetSshAlgorithms(SelectedAlgorithms ?? new SshAlgorithms());
		upper.SetString(Id.GSS_SERVER_NAME, GssapiServerName);
		upper.SetString(Id.HOSTNAME, destination?.HostName);
		upper.SetString(Id.HOST_ADDRESS, destination?.HostAddress);

		// Each jump's settings are written under ids indexed by position; two jumps, for example,
		// write JUMP_HOST and the other fields for indices 0 and 1.
		if (Jumps != null)
		{
			for (var i = 0; i < Jumps.Length; i++)
			{
				upper.SetString(Helper.IndexedId(Id.JUMP_HOST, i), Jumps[i].Host);
				upper.SetString(Helper.IndexedId(Id.JUMP_PASSWORD, i), Jumps[i].Password);
				upper.SetString(Helper.IndexedId(Id.JUMP_SSH_CERT, i), Jumps[i].CertificateData);
				upper.SetString(Helper.IndexedId(Id.JUMP_SSH_KEY_PASSWORD, i), Jumps[i].KeyFilePassword);
				upper.SetString(Helper.IndexedId(Id.JUMP_SSH_KEY_PATH, i), Jumps[i].KeyFilePath);
				upper.SetString(Helper.IndexedId(Id.JUMP_SSH_KEY_DATA, i), Jumps[i].KeyData);
				upper.SetString(Helper.IndexedId(Id.JUMP_USER, i), Jumps[i].User);
				upper.SetValue(Helper.IndexedId(Id.JUMP_PORT, i), Jumps[i].Port);
			}
		}
		
		// UseEmptyPassword sends SecretString.Empty in place of Password.
		upper.SetString(Id.PASSWORD, UseEmptyPassword ? SecretString.Empty : Password);
		upper.SetString(Id.PIN, Pin);
		upper.SetString(Id.PRE_CONNECTION_BLOB, PreConnectionBlob);
		upper.SetString(Id.PROXY_ADDRESS, ProxyHost);
		upper.SetString(Id.PROXY_PASSWORD, ProxyPassword);
		upper.SetString(Id.PROXY_USER, ProxyUser);
		upper.SetString(Id.SERVER_COMMAND, ServerCommand);
		upper.SetString(Id.SMART_CARD_METHOD, DaldevelProtocols.StringFromSmartCardMethod(SmartcardMethod));
		upper.SetString(Id.SSH_CERT_DATA, SshCertificateData);
		upper.SetString(Id.SSH_KEY_PASSPHRASE, SshKeyPassword);
		upper.SetString(Id.SSH_KEY_PATH, SshKeyPath);
		upper.SetString(Id.SSH_KEY_DATA, SshKeyData);
		upper.SetString(Id.PROXY_CONNECT_CMD, ProxyConnectCommand);
		upper.SetString(Id.USER, destination?.User);
		upper.SetValue(Id.COMPRESSION, Compression);
		upper.SetValue(Id.GSS_AUTH_DELEGATION, GssapiDelegation);
		upper.SetValue(Id.IP_PROTOCOL, (int)InternetProtocol);
		upper.SetValue(Id.PING_HILEVEL, PingHiLevel);
		upper.SetValue(Id.PING_INTERVAL, PingInterval);
		// The port comes from destination and falls back to 0 only when there is no destination.
		upper.SetValue(Id.PORT, destination?.Port ?? 0);
		upper.SetValue(Id.PRESERVE_TIME, PreserveTime);
		upper.SetValue(Id.PROXY_PORT, ProxyPort);
		upper.SetValue(Id.PROXY_RESOLVE, (int)ProxyResolveHint);
		upper.SetValue(Id.PROXY_TYPE, (int)ProxyType);
		upper.SetValue(Id.SERVER, (int)ServerType);
		upper.SetValue(Id.TIMEOUT, Timeout);
		upper.SetValue(Id.USE_AGENT, UseAgent);
		upper.SetValue(Id.WITH_GSSAPI, GssapiAuthentication);
		upper.SetValue(Id.WITH_SMARTCARD, TrySmartCardCertificateAuthentication);
		// The verbose level is set as a property on Upper rather than as an id value.
		upper.VerboseLevel = VerboseLevel;
	}
}
