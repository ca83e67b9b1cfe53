/*
 * Launches an external broker process, sends it one JSON request and turns its JSON-lines output
 * into an AuthBrokerResult. RunAsync runs in a fixed order: a signature check before launch,
 * starting the process, a post-launch check, then arming a kill for the caller token and a host
 * timeout. It then writes the request, reads stdout events until a "result" event arrives, and
 * waits briefly for exit and for stderr. Every failure is returned as a result with an error code
 * rather than thrown, except a null request.
 */
using System.Diagnostics;
using System.Runtime;
using System.Text;
using System.Text.Json;

namespace Daldevel.AuthBroker.Sdk;

public sealed class AuthBrokerClient
{
    private static readonly JsonSerializerOptions JsonOptions = AuthBrokerJson.Options;

    private readonly string brokerExecutablePath;
    private readonly Action<AuthBrokerEvent>? eventSink;

    public AuthBrokerClient(string brokerExecutablePath, Action<AuthBrokerEvent>? eventSink = null)
    {
        this.brokerExecutablePath = brokerExecutablePath ?? throw new ArgumentNullException(nameof(brokerExecutablePath));
        this.eventSink = eventSink;
    }

    public async Task<AuthBrokerResult> RunAsync(AuthBrokerRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        // The broker path is checked before any process exists; on failure nothing is launched and
        // the result carries exit code 1.
        if (!BrokerSignatureVerifier.IsTrusted(this.brokerExecutablePath))
        {
            return new AuthBrokerResult
            {
                Ok = false,
                Error = "spawn-failed",
                Message = "Broker code-signature verification failed; refusing to launch.",
                ExitCode = 1,
            };
        }

        // A .dll broker is a framework-dependent managed assembly, not a native
        // executable: run it through `dotnet`.
        var isManagedBroker = this.brokerExecutablePath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase);

        // Output streams are redirected so the request and the events travel over pipes. The
        // working directory is the broker's own folder, or an empty string when the path has no
        // directory part.
        var startInfo = new ProcessStartInfo
        {
            FileName = isManagedBroker ? "dotnet" : this.brokerExecutablePath,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true,
            WorkingDirectory = Path.GetDirectoryName(this.brokerExecutablePath) ?? string.Empty,
        };

        if (isManagedBroker)
        {
            startInfo.ArgumentList.Add(this.brokerExecutablePath);
        }

        var process = new Process
        {
            StartInfo = startInfo,
            EnableRaisingEvents = true,
        };

        try
        {
            process.Start();
        }
        catch (Exception ex)
        {
            // A process that failed to start is disposed here because the finally block further
            // down only covers the run after a successful start.
            process.Dispose();
            return new AuthBrokerResult
            {
                Ok = false,
                Error = "spawn-failed",
                Message = ex.Message,
                ExitCode = 1,
            };
        }

        // Managed brokers run inside `dotnet` and skip the post-launch signature check.
        var processCheck = isManagedBroker
            ? BrokerProcessCheck.Skipped
            : BrokerProcessValidator.Check(
                process.Id,
                BrokerSignatureVerifier.GetPinnedRequirement() ?? string.Empty);
        // The check outcome reaches the event sink before any broker output, including when the
        // check was skipped for a managed broker.
        this.eventSink?.Invoke(new AuthBrokerEvent
        {
            Event = "log",
            Message = $"broker post-launch signature check: {processCheck}",
        });
        // Only a Revoked outcome aborts; any other outcome lets the run continue.
        if (processCheck == BrokerProcessCheck.Revoked)
        {
            try
            {
                process.Kill(entireProcessTree: true);
            }
            catch (Exception ex) when (ex is InvalidOperationException or System.ComponentModel.Win32Exception)
            {
                // Best-effort: process may have exited or kill not permitted.
            }

            process.Dispose();
            return new AuthBrokerResult
            {
                Ok = false,
                Error = "spawn-failed",
                Message = "Broker process failed its code-signature check after launch; refusing to use it.",
                ExitCode = 1,
            };
        }

        // A zero or negative TimeoutSeconds falls back to 600, so 0 gives a 600-second limit and
        // 30 gives 30 seconds.
        var timeoutSeconds = request.TimeoutSeconds > 0 ? request.TimeoutSeconds : 600;
        using var hostTimeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds));
        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, hostTimeoutCts.Token);

        // Kill the broker when the caller cancels or the host timeout elapses.
        var capturedProcess = process;
        // When either the caller token or the host timeout fires, the whole process tree is
        // killed. The process is passed as state, so the static callback captures nothing. Kill
        // errors are ignored because the process may already be gone.
        using var linkedRegistration = linkedCts.Token.Register(static state =>
        {
            var p = (Process)state!;
            try
            {
                if (!p.HasExited)
                {
                    p.Kill(entireProcessTree: true);
                }
            }
            catch (Exception)
            {
            }
        }, capturedProcess);

        var stderrBuffer = new StringBuilder();
        // Stderr is drained on its own task while stdout is read, and is kept only for the failure
        // message built further down.
        var stderrTask = Task.Run(async () =>
        {
            try
            {
                string? line;
                while ((line = await process.StandardError.ReadLineAsync().ConfigureAwait(false)) != null)
                {
                    stderrBuffer.AppendLine(line);
                }
            }
            catch
            {
            }
        });

        try
        {
            var requestJson = JsonSerializer.Serialize(request, JsonOptions);
            // The request goes out as a single JSON document without a trailing newline. Stdin is
            // then closed, so no further input can be sent.
            await process.StandardInput.WriteAsync(requestJson).ConfigureAwait(false);
            await process.StandardInput.FlushAsync().ConfigureAwait(false);
            process.StandardInput.Close();

            AuthBrokerResult? result = null;
            var reader = process.StandardOutput;
            while (true)
            {
                string? line;
                try
                {
                    // Cancellation of the linked token ends reading, and the outcome is classified
                    // after the loop. End of stream also ends it.
                    line = await reader.ReadLineAsync(linkedCts.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                if (line is null)
                {
                    break;
                }

                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                AuthBrokerEvent? evt;
                try
                {
                    // Lines that are not valid JSON, or that deserialize to null, are skipped
                    // silently. Each parsed event, including the result, is passed to the sink.
                    evt = JsonSerializer.Deserialize<AuthBrokerEvent>(line, JsonOptions);
                }
                catch (JsonException)
                {
                    continue;
                }

                if (evt is null)
                {
                    continue;
                }

                this.eventSink?.Invoke(evt);

                // The first "result" event stops reading, and any later output is not read. A
                // missing Ok becomes false, and ExitCode is filled in after exit.
                if (string.Equals(evt.Event, "result", StringComparison.Ordinal))
                {
                    result = new AuthBrokerResult
                    {
                        Ok = evt.Ok ?? false,
                        Data = evt.Data,
                        Error = evt.Error,
                        Message = evt.Message,
                    };
                    break;
                }
            }

            // The broker gets up to 5 seconds to exit on its own. If it is still running, the exit
            // code falls back to 1.
            using var gracefulExitCts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            try
            {
                await process.WaitForExitAsync(gracefulExitCts.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }

            try
            {
                // Stderr gets its own 5-second wait so the buffer holds its final text before it
                // is read.
                await stderrTask.WaitAsync(TimeSpan.FromSeconds(5)).ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
            }

            var exitCode = process.HasExited ? process.ExitCode : 1;

            if (result is null)
            {
                string error;
                string message;

                // Causes are checked in order: caller cancel first, then host timeout, then exit
                // code 2. For example, a caller cancel that lands after the timeout has also fired
                // still reports user-cancelled.
                if (cancellationToken.IsCancellationRequested)
                {
                    error = "user-cancelled";
                    message = "Broker cancelled by caller.";
                }
                else if (hostTimeoutCts.IsCancellationRequested)
                {
                    error = "timeout";
                    message = $"Broker timed out after {timeoutSeconds} seconds.";
                }
                else if (exitCode == 2)
                {
                    error = "user-cancelled";
                    message = "Broker window closed before a result was received.";
                }
                else
                {
                    error = "navigation-error";
                    message = "Broker exited without a result event.";
                }

                // Stderr text is appended only on this no-result path; a received result never
                // carries it.
                var capturedStderr = stderrBuffer.ToString();
                if (!string.IsNullOrWhiteSpace(capturedStderr))
                {
                    message = message + " stderr: " + capturedStderr.Trim();
                }

                return new AuthBrokerResult
                {
                    Ok = false,
                    Error = error,
                    Message = message,
                    ExitCode = exitCode,
                };
            }

            // The exit code observed here replaces any value from the event.
            result.ExitCode = exitCode;
            return result;
        }
        catch (IOException ex)
        {
            // Pipe failures while writing the request or reading output are reported as
            // spawn-failed instead of being thrown.
            return new AuthBrokerResult
            {
                Ok = false,
                Error = "spawn-failed",
                Message = "Broker process I/O failed: " + ex.Message,
                ExitCode = 1,
            };
        }
        finally
        {
            // Once the process has started, every path through the try block disposes it here.
            process.Dispose();
        }
    }
}
