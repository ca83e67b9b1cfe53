using System.Collections.Generic;

/// <summary>
/// Collects <see cref="RtfWriterTrace" /> and <see cref="RtfReaderTrace" /> diagnostics.
/// </summary>
internal sealed class RtfTraceSink
{
private readonly List<object> _traces;
    private int _sequence;
    private readonly bool _enabled;

    /// <summary>
    /// Gets a value indicating whether tracing is currently being recorded.
    /// </summary>
    public bool Enabled { get => _enabled; }

    /// <summary>
    /// Gets the recorded trace event sequence in the order they were emitted.
    /// </summary>
    public IReadOnlyList<object> Traces { get => _traces; }

    /// <summary>
    /// Enabled is fixed at construction. A disabled sink never records, so it keeps an empty,
    /// zero-capacity list.
    /// </summary>
    public RtfTraceSink(bool enabled = false)
    {_enabled=enabled;_traces = enabled ? new List<object>(128) : new List<object>(0);

        _sequence = 0;
    }

    public void AddStageTrace(string stage, ParseState kind, string symbolic = null, object metadata = null)
    {
        if(!this.Enabled)
        {
            return;
        }

        // The post-increment gives the first event 0. Reader and writer events share one counter,
        // so their numbers interleave in emission order.
        var 
        trace
        = new RtfReaderTrace
        {SequenceNumber = _sequence++, Stage = stage, ControlWord = symbolic, State = new TraceDetail(kind), MetadataHashCode = metadata?.GetHashCode() ?? 0
        };

        _traces.Add(
                                    trace
                                    );
    }

    /// <summary>
    /// A writer event: the stage, the node kind, the node's metadata, the formatting state and the
    /// text emitted.
    /// </summary>
    public void Log(string stage, string nodeKind, object metadata, TraceDetail? state, string emitted) =>
        AddRtfTrace(stage, nodeKind, metadata, state, emitted);

    public void AddRtfTrace(string stage, string emittedText = null, object metadata = null, TraceDetail? snapshot=default, string detail = null)
    {
        if(!this.Enabled)
        {
            return;
        }

        // HasMetadata is recorded because a non-null payload can also hash to 0, so
        // MetadataHashCode alone cannot tell it apart from no metadata.
        var 
        trace
        = new RtfWriterTrace
        {SequenceNumber = _sequence++, Stage = stage, NodeKind = emittedText, HasMetadata = metadata != null, MetadataHashCode = metadata?.GetHashCode() ?? 0, State = 
                                    snapshot
                                    , EmittedText = detail
        };

        _traces.Add(
                                trace
                                );
    }

    /// <summary>
    /// This is lazy, so adding or clearing traces while enumerating throws. Only entries whose
    /// runtime type is T are returned.
    /// </summary>
    public IEnumerable<T> GetTraces<T>()
    {foreach(var 
        entry
         in _traces)
        {if (
                                    entry
                                     is T typed)
                                    {yield return typed;}
        }
    }

    public void Clear()
    {
        _traces.Clear();
        // Resetting the counter restarts numbering at 0 after a clear.
        _sequence = 0;
    }
}
