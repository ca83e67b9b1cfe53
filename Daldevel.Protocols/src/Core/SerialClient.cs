/*
 * Runs a serial-port session in the background and feeds received bytes to a Terminal. Connect
 * starts DoSessionAsync on the thread pool. It initialises the terminal, opens a WindowsPort built
 * on Win32 overlapped I/O on Windows or a StandardPort wrapping SerialPort elsewhere, sets the
 * port as the terminal's server, reports Connected, then runs DoInputLoopAsync until cancellation
 * or a zero-byte read. Port settings come from Upper callbacks, and Abort and Disconnect stop the
 * session through Upper's Cancel and Graceful token sources. Once the loop ends or opening fails,
 * the port is detached from the terminal and disposed before Disconnected is reported.
 */
using System;
using System.ComponentModel;
using System.Buffers;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core;

class SerialClient
{ 
    readonly Terminal terminal;
    readonly Upper upper;

    /// <summary>
    /// Gives Upper the terminal; nothing is opened until Connect.
    /// </summary>
    public SerialClient(Terminal terminal, Upper upper)
    {
        this.terminal = terminal;
        this.upper = upper;
        this.upper.Terminal = terminal;
    }

    /// <summary>
    /// Cancels upper.Cancel at once, skipping the graceful step that Disconnect takes first.
    /// </summary>
    public void Abort()
    {
        upper.Cancel.Cancel();
    }

    public void Connect()
    {
        _ = Task.Run(DoSessionAsync);
    }

    /// <summary>
    /// Signals a graceful stop first and schedules the hard cancel 500 ms later, giving the session
    /// that long to wind down on its own.
    /// </summary>
    public void Disconnect()
    {
        upper.Graceful.Cancel();
        upper.Cancel.CancelAfter(500);
    }

    async Task DoInputLoopAsync(Stream stream)
    {
        // Bytes the terminal does not consume stay at the front of this buffer and are parsed
        // again together with the next read.
        var ioBuffer = new WorkBuffer(4000);
        try
        {
            while (upper.Combined.IsCancellationRequested is false)
            {
                // Use a pending ReadAsync across idle periods instead of issuing a new read
                // after each wake-up.
                Task<int> readTask = stream.ReadAsync(ioBuffer.AvailableMemory(), upper.Cancel.Token).AsTask();

                // Waits in 500 ms slices, so a cancellation of Combined is noticed within about
                // half a second even while no data arrives; the same readTask is kept across
                // slices.
                while (upper.Combined.IsCancellationRequested is false)
                {
                    // Linked, disposable wake-up so user disconnect cancels promptly.
                    using var wake = CancellationTokenSource.CreateLinkedTokenSource(upper.Combined.Token);
                    Task wakeTask = Task.Delay(500, wake.Token);

                    // When the read finishes first, the delay is cancelled so its timer is
                    // released, and the inner loop is left.
                    if (await Task.WhenAny(wakeTask, readTask) != wakeTask)
                    {
                        wake.Cancel();
                        break;
                    }
                    // Reached only when the delay won; if Combined was cancelled during the delay,
                    // this await throws OperationCanceledException, which the outer catch swallows
                    // to end the loop quietly.
                    await wakeTask;
                }

                // A read that failed throws here and is logged by the catch below.
                int result = await readTask;

                // Zero bytes means end of stream; WindowsPort also returns zero when it has no
                // handle.
                if (result == 0)
                {
                    break;
                }

                // Marks the bytes just read as filled, so Span covers them after any unparsed
                // leftovers.
                ioBuffer.AvailableCommit(result);
                // ParseData returns how many leading bytes it consumed; e.g. 10 buffered bytes
                // with 7 parsed leave 3 for the next round.
                int parsed = terminal.ParseData(ioBuffer.Span);
                if (parsed > 0)
                {
                    ioBuffer.Delete(0, parsed);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // Errors other than cancellation are logged here and end the loop, after which the
            // session closes the port.
            upper.LogException(ex, false, nameof(DoInputLoopAsync));
        }
    }

    async Task DoSessionAsync()
    {
        Port? port = null;
        try
        {
            terminal.Init();

            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose(
                    $"Starting Serial, verbose level: {upper.VerboseLevel}");
            }

            // Windows gets the overlapped-I/O port and other systems the SerialPort-based one;
            // both read their settings from Upper in Open.
            port = OperatingSystem.IsWindows() ? new WindowsPort() : new StandardPort();
            port.Open(upper);

            terminal.SetServer(port, (_, _) => { });

            // Connected is reported only after Open succeeded; an Open failure goes to the catch
            // instead.
            upper.Connected();

            await DoInputLoopAsync(port);
        }
        catch (Exception e)
        {
            // Errors from setup or Open are logged and handed to SendResult; errors inside the
            // input loop are caught there and never reach this catch.
            upper.LogMessage(e.Message);
            upper.SendResult(e);
        }
        finally
        {
            // The terminal is detached first and the port disposed after; port is still null when
            // a step before its creation failed.
            terminal.SetServer(null, null);
            port?.Dispose();
        }

        upper.Disconnected();
    }

    /// <summary>
    /// Minimal non-seekable Stream base for both port types that adds Open, which reads the
    /// settings from Upper; the length, position and seek members throw.
    /// </summary>
    abstract class Port : Stream
    {
        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => throw new NotImplementedException();

        public override long Position
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public abstract void Open(Upper upper);
    }

    /// <summary>
    /// Wraps System.IO.Ports.SerialPort and forwards reads and writes to its BaseStream, which is
    /// available only after Open.
    /// </summary>
    class StandardPort : Port
    {
        SerialPort port = new SerialPort();

        public override void Flush()
        {
            port.BaseStream.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                port.Dispose();
            }

            base.Dispose(disposing);
        }

        public override void Open(Upper upper)
        {
            // A missing name from the callback becomes empty and is rejected before any port
            // setting is applied.
            var portName = upper.String((int)CallbackId.GET_SERIAL_PORT_NAME, 0) ?? string.Empty;
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentException("Serial port name is empty");
            }

            port.PortName = portName;
            port.BaudRate = (int)upper.Value((int)CallbackId.GET_SERIAL_BAUD_RATE, 0);
            port.DataBits = (int)upper.Value((int)CallbackId.GET_SERIAL_DATA_BITS, 0);

            // Callback value 2 maps to one stop bit, 4 to two, and anything else to one and a
            // half; WindowsPort.Open uses the same mapping.
            port.StopBits = upper.Value((int)CallbackId.GET_SERIAL_STOP_BITS, 0) switch
            {
                2 => StopBits.One,
                4 => StopBits.Two,
                _ => StopBits.OnePointFive,
            };

            // Cast to C# SerialParity enum.
            port.Parity = (SerialParity)(int)upper.Value((int)CallbackId.GET_SERIAL_PARITY, 0) switch
            {
                SerialParity.None => Parity.None,
                SerialParity.Odd => Parity.Odd,
                SerialParity.Even => Parity.Even,
                SerialParity.Mark => Parity.Mark,
                SerialParity.Space => Parity.Space,
                _ => Parity.None,
            };

            port.Open();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return port.BaseStream.Read(buffer, offset, count);
        }

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
        {
            return await port.BaseStream.ReadAsync(buffer, default);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            port.BaseStream.Write(buffer, offset, count);
        }

        public override async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default)
        {
            await port.BaseStream.WriteAsync(buffer, default);
        }
    }

    /// <summary>
    /// Managed mirror of the Win32 DCB structure; field order and sizes must match the native
    /// layout, and its bit-field flags are packed into Flags and edited through the f* masks below.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct DCB
    {
        public uint DCBlength;
        public uint BaudRate;
        public uint Flags;
        public ushort Reserved;
        public ushort XonLim;
        public ushort XoffLim;
        public byte ByteSize;
        public byte Parity;
        public byte StopBits;
        public sbyte XonChar;
        public sbyte XoffChar;
        public sbyte ErrorChar;
        public sbyte EofChar;
        public sbyte EvtChar;
        public ushort Reserved1;
    }

    /// <summary>
    /// Mirror of Win32 COMMTIMEOUTS, with every value in milliseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COMMTIMEOUTS
    {
        public uint ReadIntervalTimeout;
        public uint ReadTotalTimeoutMultiplier;
        public uint ReadTotalTimeoutConstant;
        public uint WriteTotalTimeoutMultiplier;
        public uint WriteTotalTimeoutConstant;
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern unsafe bool CancelIoEx(Microsoft.Win32.SafeHandles.SafeFileHandle hFile, NativeOverlapped* lpOverlapped);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern Microsoft.Win32.SafeHandles.SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess,
        uint dwShareMode, nint lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes,
        nint hTemplateFile);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool GetCommState(Microsoft.Win32.SafeHandles.SafeFileHandle hFile, ref DCB lpDCB);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern unsafe bool ReadFile(Microsoft.Win32.SafeHandles.SafeFileHandle hFile, byte* lpBuffer,
        int nNumberOfBytesToRead, out int lpNumberOfBytesRead, NativeOverlapped* lpOverlapped);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool SetCommState(Microsoft.Win32.SafeHandles.SafeFileHandle hFile, [In] ref DCB lpDCB);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool SetCommTimeouts(Microsoft.Win32.SafeHandles.SafeFileHandle hFile, [In] ref COMMTIMEOUTS lpCommTimeouts);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern unsafe bool WriteFile(Microsoft.Win32.SafeHandles.SafeFileHandle hFile, byte* lpBuffer,
        int nNumberOfBytesToWrite, out int lpNumberOfBytesWritten, NativeOverlapped* lpOverlapped);

    /// <summary>
    /// Win32 access, creation and flag values passed to CreateFile, plus the error code that marks
    /// an overlapped call as started rather than failed.
    /// </summary>
    const uint GENERIC_READ = 0x80000000;
    const uint GENERIC_WRITE = 0x40000000;
    const uint OPEN_EXISTING = 3;
    const uint FILE_ATTRIBUTE_NORMAL = 0x80;
    const uint FILE_FLAG_OVERLAPPED = 0x40000000;
    const int ERROR_IO_PENDING = 997;

    /// <summary>
    /// Bit positions within DCB.Flags; the two-bit DTR and RTS control fields are cleared with
    /// their mask before a new mode is set.
    /// </summary>
    const uint fBinary = 1 << 0;
    const uint fParity = 1 << 1;
    const uint fOutxCtsFlow = 1 << 2;
    const uint fOutxDsrFlow = 1 << 3;
    const uint fDtrControl_mask = 3 << 4;
    const uint fDtrControl_enable = 1 << 4;
    const uint fDtrControl_handshake = 2 << 4;
    const uint fDsrSensitivity = 1 << 6;
    const uint fTXContinueOnXoff = 1 << 7;
    const uint fOutX = 1 << 8;
    const uint fInX = 1 << 9;
    const uint fErrorChar = 1 << 10;
    const uint fNull = 1 << 11;
    const uint fRtsControl_mask = 3 << 12;
    const uint fRtsControl_enable = 1 << 12;
    const uint fRtsControl_handshake = 2 << 12;
    const uint fAbortOnError = 1 << 14;

    /// <summary>
    /// Serial port on a raw Win32 handle opened for overlapped I/O and bound to the thread pool, so
    /// each read or write completes through a callback that finishes a Task. pendingCount counts
    /// operations in flight so Dispose can wait for them.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    class WindowsPort : Port
    {
        Microsoft.Win32.SafeHandles.SafeFileHandle? handle;
        ThreadPoolBoundHandle? boundHandle;
        int pendingCount;
        readonly object writeLock = new();
        /// <summary>
        /// Tail of the chain of writes queued by the synchronous Write; it is read and replaced
        /// only under writeLock.
        /// </summary>
        Task writeTail = Task.CompletedTask;

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => throw new NotImplementedException();

        public override long Position
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        protected override unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (handle is not null)
                {
                    // A null overlapped pointer cancels every outstanding I/O request on the
                    // handle, so pending reads and writes complete with an error and their
                    // callbacks run.
                    _ = CancelIoEx(handle, null);

                    // Wait for all pending reads/writes to complete.
                    while (Volatile.Read(ref pendingCount) > 0)
                    {
                        Thread.Sleep(1);
                    }
                }

                // The bound handle and the file handle are released only after the count reaches
                // zero, because each completion callback still uses boundHandle to free its
                // overlapped structure.
                boundHandle?.Dispose();
                boundHandle = null;

                handle?.Dispose();
                handle = null;
            }

            base.Dispose(disposing);
        }

        public override void Flush() { }

        public override void Open(Upper upper)
        {
            var portName = upper.String((int)CallbackId.GET_SERIAL_PORT_NAME, 0) ?? string.Empty;
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentException("Serial port name is empty");
            }
            // Names not already starting with a backslash get the Win32 device prefix, e.g. COM12
            // becomes \\.\COM12, while \\.\COM3 is kept as is.
            if (portName[0] != '\\')
            {
                portName = @"\\.\" + portName;
            }

            var baudRate = (uint)upper.Value((int)CallbackId.GET_SERIAL_BAUD_RATE, 0);
            var dataBits = (byte)upper.Value((int)CallbackId.GET_SERIAL_DATA_BITS, 0);
            var stopBits = upper.Value((int)CallbackId.GET_SERIAL_STOP_BITS, 0);
            var parity = (SerialParity)(int)upper.Value((int)CallbackId.GET_SERIAL_PARITY, 0);
            var flowControl = (SerialFlowControl)(int)upper.Value((int)CallbackId.GET_SERIAL_FLOW_CONTROL, 0);

            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose($"Opening {portName}");
            }

            // FILE_FLAG_OVERLAPPED performs asynchronous read/write operations.
            handle = CreateFile(portName, GENERIC_READ | GENERIC_WRITE | FILE_ATTRIBUTE_NORMAL, 0, 0, OPEN_EXISTING, FILE_FLAG_OVERLAPPED, 0);
            // An invalid handle means the device could not be opened; share mode 0 asks for
            // exclusive access, so a port held elsewhere also fails here.
            if (handle.IsInvalid)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Unable to open serial port");
            }

            // GetCommState fills the block with the current settings, and only the fields and bits
            // set below change before it is written back; DCBlength must hold the structure size.
            var devBlock = new DCB { DCBlength = (uint)Marshal.SizeOf<DCB>() };
            if (GetCommState(handle, ref devBlock))
            {
                // Binary mode on; DTR and RTS held on; software flow control, DSR sensitivity,
                // error and null handling, abort-on-error and CTS/DSR output flow all cleared, so
                // None ends up with no handshaking.
                devBlock.Flags |= fBinary;

                devBlock.Flags &= ~fDtrControl_mask;
                devBlock.Flags |= fDtrControl_enable;

                devBlock.Flags &= ~fDsrSensitivity;
                devBlock.Flags &= ~fTXContinueOnXoff;
                devBlock.Flags &= ~fOutX;
                devBlock.Flags &= ~fInX;
                devBlock.Flags &= ~fErrorChar;
                devBlock.Flags &= ~fNull;

                devBlock.Flags &= ~fRtsControl_mask;
                devBlock.Flags |= fRtsControl_enable;

                devBlock.Flags &= ~fAbortOnError;
                devBlock.Flags &= ~fOutxCtsFlow;
                devBlock.Flags &= ~fOutxDsrFlow;

                devBlock.BaudRate = baudRate;
                devBlock.ByteSize = dataBits;

                // Win32 uses 0 for one, 1 for one and a half and 2 for two stop bits, matching
                // StandardPort's mapping of callback values 2 and 4.
                devBlock.StopBits = stopBits switch
                {
                    2 => 0,
                    4 => 2,
                    _ => 1,
                };

                // Win32 parity codes 0 to 4 are none, odd, even, mark and space; unknown values
                // fall back to none.
                devBlock.Parity = parity switch
                {
                    SerialParity.None => 0,
                    SerialParity.Odd => 1,
                    SerialParity.Even => 2,
                    SerialParity.Mark => 3,
                    SerialParity.Space => 4,
                    _ => 0,
                };

                // Each mode turns on only its own flags on top of the cleared defaults; a value
                // outside the listed cases leaves no flow control, as None does.
                switch (flowControl)
                {
                    case SerialFlowControl.XonXoff:
                        devBlock.Flags |= fOutX;
                        devBlock.Flags |= fInX;
                        break;

                    case SerialFlowControl.RtsCts:
                        devBlock.Flags &= ~fRtsControl_mask;
                        devBlock.Flags |= fRtsControl_handshake;
                        devBlock.Flags |= fOutxCtsFlow;
                        break;

                    case SerialFlowControl.DsrDtr:
                        devBlock.Flags &= ~fDtrControl_mask;
                        devBlock.Flags |= fDtrControl_handshake;
                        devBlock.Flags |= fOutxDsrFlow;
                        break;

                    case SerialFlowControl.None:
                        break;
                }

                if (upper.VerboseLevel > 1)
                {
                    upper.LogVerbose(
                        $"Setting {baudRate}-{dataBits}-{stopBits}-parity={parity}-flowcontrol={flowControl}");
                }

                if (!SetCommState(handle, ref devBlock))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "Unable to setup serial port: error");
                }

                // ReadIntervalTimeout 1 with zero totals lets a read return once more than 1 ms
                // passes between bytes after the first arrives, so a read waits for data but not
                // for a full buffer; zero write values mean writes have no timeout.
                var timeOuts = new COMMTIMEOUTS
                {
                    ReadIntervalTimeout = 1,
                    ReadTotalTimeoutMultiplier = 0,
                    ReadTotalTimeoutConstant = 0,
                    WriteTotalTimeoutMultiplier = 0,
                    WriteTotalTimeoutConstant = 0
                };

                if (!SetCommTimeouts(handle, ref timeOuts))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "Unable to setup serial port timeouts");
                }

                // Until this binding succeeds, ReadBufferAsync and WriteBufferAsync return 0
                // because boundHandle is null.
                boundHandle = ThreadPoolBoundHandle.BindHandle(handle);
            }
            else
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Unable to configure serial port");
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException();
        }

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
        {

            // The count rises before the read starts and falls only after it completes, which is
            // what Dispose waits on.
            Interlocked.Increment(ref pendingCount);
            try
            {
                // Pinning keeps the buffer at one address for the whole overlapped read; the fixed
                // block in ReadBufferAsync pins it only while ReadFile is being called.
                using var memoryHandle = buffer.Pin();
                return await ReadBufferAsync(buffer);
            }
            finally
            {
                Interlocked.Decrement(ref pendingCount);
            }
        }

        unsafe Task<int> ReadBufferAsync(Memory<byte> buffer)
        {
            if (handle is null || boundHandle is null)
            {
                return Task.FromResult(0);
            }

            // Note that we don't respect CancellationToken here, want to avoid using CancelIoEx.

            var tcs = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);

            // The callback runs on a pool thread, frees the overlapped structure, and completes
            // the task with an IOException or the byte count; continuations run asynchronously, so
            // awaiting code does not run on that callback thread.
            var overlapped = boundHandle.AllocateNativeOverlapped((errorCode, numBytes, overlappedPtr) =>
            {
                boundHandle.FreeNativeOverlapped(overlappedPtr);

                if (errorCode != 0)
                {
                    tcs.SetException(new IOException("Read failed", new Win32Exception((int)errorCode)));
                }
                else
                {
                    tcs.SetResult((int)numBytes);
                }
            }, state: null, pinData: null); // No per-IO state needed

            fixed (byte* bufPtr = &buffer.Span.GetPinnableReference())
            {
                // A true return, or false with ERROR_IO_PENDING, means the read was queued and the
                // callback will complete the task; any other error means it never started, so the
                // overlapped structure is freed here and the error thrown.
                if (!ReadFile(handle, bufPtr, buffer.Length, out _, overlapped))
                {
                    int err = Marshal.GetLastWin32Error();
                    if (err != ERROR_IO_PENDING)
                    {
                        boundHandle.FreeNativeOverlapped(overlapped);
                        throw new Win32Exception(err);
                    }
                }
            }

            return tcs.Task;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Returns at once. The bytes are copied and written in call order on a pool thread, and
            // any error there is not seen by this caller.
            var data = buffer.AsSpan(offset, count).ToArray();
            // The lock makes reading and replacing writeTail one step, so concurrent calls cannot
            // chain onto the same predecessor and lose their order.
            lock (writeLock)
            {
                // ContinueWith runs whether the previous write succeeded or failed, so one failed
                // write does not stop later ones; Unwrap makes the tail wait for the async write
                // itself.
                writeTail = writeTail.ContinueWith(_ => WriteAsync(data).AsTask(), TaskScheduler.Default).Unwrap();
            }
        }

        public override async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default)
        {
            // Loops until every byte is written; e.g. 10 bytes with 6 accepted slice the buffer to
            // its last 4 and write again.
            int toWrite = buffer.Length;
            while (toWrite > 0)
            {
                // Counted per chunk, so Dispose waits for each write in flight.
                Interlocked.Increment(ref pendingCount);
                try
                {
                    using var memoryHandle = buffer.Pin();
                    int written = await WriteBufferAsync(buffer);
                    // Zero bytes written, which is also the result when the port has no handle,
                    // throws instead of looping forever.
                    if (written == 0)
                    {
                        throw new IOException("Unable to write to serial port");
                    }

                    toWrite -= written;
                    buffer = buffer.Slice(written);
                }
                finally
                {
                    Interlocked.Decrement(ref pendingCount);
                }
            }
        }

        /// <summary>
        /// Works like ReadBufferAsync with WriteFile: the same callback, pinning and
        /// started-versus-failed handling.
        /// </summary>
        unsafe Task<int> WriteBufferAsync(ReadOnlyMemory<byte> buffer)
        {
            if (handle is null || boundHandle is null)
            {
                return Task.FromResult(0);
            }

            // Note that we don't respect CancellationToken here, want to avoid using CancelIoEx.

            var tcs = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);

            var overlapped = boundHandle.AllocateNativeOverlapped((errorCode, numBytes, overlappedPtr) =>
            {
                boundHandle.FreeNativeOverlapped(overlappedPtr);

                if (errorCode != 0)
                {
                    tcs.SetException(new IOException("Read failed", new Win32Exception((int)errorCode)));
                }
                else
                {
                    tcs.SetResult((int)numBytes);
                }
            }, state: null, pinData: null); // No per-IO state needed

            fixed (byte* bufPtr = &buffer.Span.GetPinnableReference())
            {
                if (!WriteFile(handle, bufPtr, buffer.Length, out _, overlapped))
                {
                    int err = Marshal.GetLastWin32Error();
                    if (err != ERROR_IO_PENDING)
                    {
                        boundHandle.FreeNativeOverlapped(overlapped);
                        throw new Win32Exception(err);
                    }
                }
            }

            return tcs.Task;
        }
    }
}
