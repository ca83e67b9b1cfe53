/*
 * Collects an ordered list of command steps, read by other code through Steps, along with a
 * cancellation token and a completion source. Each AddCommand overload turns a plain string into a
 * single text segment and copies the segments. It then clamps the timing value and appends either
 * a fixed-delay step or a step that waits for an expected prompt.
 */
namespace Daldevel.Protocols;

public class CommandSequence
{
    internal CancellationToken cancel;

    internal IReadOnlyList<Step> Steps => steps;

    public CommandSequence()
    {
        cancel = CancellationToken.None;
    }

    internal CommandSequence(CancellationToken cancel)
    {
        this.cancel = cancel;
    }

    private readonly List<Step> steps = new();

    internal TaskCompletionSource tcs = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public void AddCommand(string? command, int preCommandDelay)
    {
        if (command == null)
        {
            command = string.Empty;
        }

        AddCommand(new[] { new Segment.Text(command) }, preCommandDelay);
    }

    public void AddCommand(IReadOnlyList<Segment> command, int preCommandDelay)
    {
        // The delay is kept between 50 and 99999999, so an input of 0 or 10 becomes 50.
        if (preCommandDelay < 50)
        {
            preCommandDelay = 50;
        }

        if (preCommandDelay > 99999999)
        {
            preCommandDelay = 99999999;
        }

        // ToArray copies the caller's segment list, so later edits to that list do not change the
        // stored step.
        NormalStep buffer = new()
        {
            Command = command.ToArray(),
            Delay = preCommandDelay
        };

        steps.Add(buffer);
    }

    public void AddCommand(string? command, string? expectedPrompt, int timeout, bool abortSequenceOnTimeout)
    {
        if (command == null)
        {
            command = string.Empty;
        }

        AddCommand(new[] { new Segment.Text(command) }, expectedPrompt, timeout, abortSequenceOnTimeout);
    }

    public void AddCommand(IReadOnlyList<Segment> command, string? expectedPrompt, int timeout, bool abortSequenceOnTimeout)
    {
        // A null or empty prompt turns this into a plain delay step. The timeout and abort flag
        // are dropped, and the delay of 0 is raised to 50.
        if (string.IsNullOrEmpty(expectedPrompt))
        {
            AddCommand(command, 0);
            return;
        }

        // The timeout is kept between 1000 and 99999999, so an input of 0 or 500 becomes 1000.
        if (timeout > 99999999)
        {
            timeout = 99999999;
        }
        else
        {
            if (timeout < 1000)
            {
                timeout = 1000;
            }
        }

        PromptStep buffer = new()
        {
            Command = command.ToArray(),
            ExpectedPrompt = expectedPrompt,
            Timeout = timeout,
            AbortSequenceOnTimeout = abortSequenceOnTimeout
        };

        steps.Add(buffer);
    }

    public abstract record Segment
    {
        public record Text(string text) : Segment;

        public record Clipboard(bool isPrimary = false) : Segment;
    }

    internal class Step
    {
        public Segment[] Command { get; set; } = Array.Empty<Segment>();
    }

    internal class NormalStep : Step
    {
        public int Delay { get; set; }
    }

    internal class PromptStep : Step
    {
        public int Timeout { get; set; }
        public string ExpectedPrompt { get; set; } = string.Empty;
        public bool AbortSequenceOnTimeout { get; set; }
    }
}
