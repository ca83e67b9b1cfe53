using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Analyzes captured RTF reader and writer traces to identify differences
/// in the inline formatting pipeline state.
/// </summary>
internal sealed class TraceReportBuilder
{
    private readonly RtfTraceSink readerTracer;
    private readonly RtfTraceSink writerTracer;

    public TraceReportBuilder(RtfTraceSink? reader, RtfTraceSink? writer)
    {
        // A null sink throws here, so the report, comparison and summary methods never need to
        // check for a missing sink.
        readerTracer = reader ?? throw new ArgumentNullException(nameof(readerTracer));
        writerTracer = writer ?? throw new ArgumentNullException(nameof(writerTracer));
    }

    /// <summary>
    /// Generates a report of reader and writer traces for comparison.
    /// </summary>
    public string BuildTraceReport()
    {
        StringBuilder report = new StringBuilder();
        report.AppendLine("=== RTF TRACING REPORT ===");
        report.AppendLine();

        // ====================================================================================
        // READER TRACES
        // ====================================================================================
        report.AppendLine("READER TRACES:");
        report.AppendLine(new string('-', 60));

        foreach (RtfReaderTrace trace in readerTracer.GetTraces<RtfReaderTrace>())
        {
            // The sequence number is right-aligned in three columns, so 7 prints as "[  7]";
            // four-digit numbers widen the bracket rather than being cut.
            report.AppendLine($"[{trace.SequenceNumber,3}] {trace.Stage}");

            // Traces without a control word skip this line instead of printing a bare backslash.
            if (!string.IsNullOrEmpty(trace.ControlWord))
                report.AppendLine($"      Control: \\{trace.ControlWord}");

            report.AppendLine($"      State: Pattern={trace.State.ShadingPattern}, " +
                             $"BgIdx={trace.State.BackgroundColorIndex}, " +
                             $"FgIdx={trace.State.ForegroundColorIndex}");

            // X8 prints each ARGB value as eight hex digits with leading zeros, so 255 appears as
            // 0x000000FF.
            report.AppendLine($"      Colors: BgArgb=0x{trace.State.BackgroundArgb:X8}, " +
                             $"FgArgb=0x{trace.State.ForegroundArgb:X8}");

            // For reader traces a hash of 0 means no metadata; writer traces use HasMetadata
            // instead.
            if (trace.MetadataHashCode != 0)
                report.AppendLine($"      Metadata: Hash={trace.MetadataHashCode}");

            report.AppendLine();
        }

        report.AppendLine();

        // ====================================================================================
        // WRITER TRACES
        // ====================================================================================
        report.AppendLine("WRITER TRACES:");
        report.AppendLine(new string('-', 60));

        foreach (RtfWriterTrace trace in writerTracer.GetTraces<RtfWriterTrace>())
        {
            report.AppendLine($"[{trace.SequenceNumber,3}] {trace.Stage}");

            if (!string.IsNullOrEmpty(trace.NodeKind))
                report.AppendLine($"      Node: {trace.NodeKind}");

            if (trace.HasMetadata)
                report.AppendLine($"      Metadata: Hash={trace.MetadataHashCode}");

            // Writer state is optional, so this line appears only when a snapshot was captured.
            if (trace.State.HasValue)
                report.AppendLine($"      State: Pattern={trace.State.Value.ShadingPattern}, " +
                                 $"BgIdx={trace.State.Value.BackgroundColorIndex}, " +
                                 $"FgIdx={trace.State.Value.ForegroundColorIndex}");

            if (!string.IsNullOrEmpty(trace.EmittedText))
                report.AppendLine($"      Emitted: {trace.EmittedText}");

            report.AppendLine();
        }

        return report.ToString();
    }

    /// <summary>
    /// Analyzes the trace differences between reader and writer pipelines.
    /// </summary>
    public TraceComparison BuildComparison()
    {
        // Reader values stay null and both hashes stay 0 when no matching trace exists.
        TraceComparison result = new TraceComparison();

        // Find shading-related traces
        RtfReaderTrace readerMetadataExit = readerTracer.GetTraces<RtfReaderTrace>()
            .LastOrDefault(t => t.Stage == "CreateMetadata.Exit");
        // Only the first CollectFormatting.Enter trace supplies the writer hash.
        RtfWriterTrace writerStartProcess = writerTracer.GetTraces<RtfWriterTrace>()
            .FirstOrDefault(t => t.Stage == "CollectFormatting.Enter");

        // LastOrDefault yields the default trace when no creation exit exists, and value equality
        // against default detects that case. Taking the last exit means repeated creation reports
        // the final metadata.
        if (readerMetadataExit != default(RtfReaderTrace))
        {
            result.ReaderPattern = readerMetadataExit.State.ShadingPattern;
            result.ReaderBackgroundIndex = readerMetadataExit.State.BackgroundColorIndex;
            result.ReaderForegroundIndex = readerMetadataExit.State.ForegroundColorIndex;
            result.ReaderMetadataHash = readerMetadataExit.MetadataHashCode;
        }

        // Without a matching trace, WriterMetadataHash stays 0.
        if (writerStartProcess.HasMetadata)
        {
            result.WriterMetadataHash = writerStartProcess.MetadataHashCode;
        }

        // Check metadata modification
        result.HasMetadataUpdate = CheckMetadataModification();

        // Extract emitted control words
        (int? ShadingPattern, int? BackgroundIndex, int? ForegroundIndex) emitted = ExtractEmittedControlWordValues();
        // Each writer value is the last one emitted. It is null if that control word was never
        // traced or never parsed.
        result.WriterShadingPattern = emitted.ShadingPattern;
        result.WriterBackgroundIndex = emitted.BackgroundIndex;
        result.WriterForegroundIndex = emitted.ForegroundIndex;

        return result;
    }

    /// <summary>
    /// Summarizes where metadata was created, attached and updated across the traces.
    /// </summary>
    public MetadataSummary BuildMetadataSummary()
    {
        MetadataSummary summary = new MetadataSummary();

        // Unlike BuildComparison, this takes the first creation exit that carries a nonzero hash.
        RtfReaderTrace createExit = readerTracer.GetTraces<RtfReaderTrace>()
            .FirstOrDefault(t => t.Stage == "CreateMetadata.Exit" && t.MetadataHashCode != 0);

        // When no exit qualifies, CreateMetadataSequence stays null and CreateMetadataHash stays
        // 0.
        if (createExit != default(RtfReaderTrace))
        {
            summary.CreateMetadataSequence = createExit.SequenceNumber;
            summary.CreateMetadataHash = createExit.MetadataHashCode;
        }

        // Any stage beginning with AttachMetadata counts, and attachments with a zero hash are
        // left out.
        List<RtfReaderTrace> attached = readerTracer.GetTraces<RtfReaderTrace>()
            .Where(t => t.Stage.StartsWith("AttachMetadata") && t.MetadataHashCode != 0)
            .ToList();
        // Sequence numbers keep the sink's order, and the list is empty when nothing was attached.
        summary.AttachSequenceNumbers = attached.Select(t => t.SequenceNumber).ToList();

        // This uses the same selection as CheckMetadataModification, so these hashes and
        // HasMetadataUpdate describe the same two traces; change both together.
        RtfWriterTrace beforeUpdate = writerTracer.GetTraces<RtfWriterTrace>()
            .FirstOrDefault(t => t.Stage == "BeforeMetadataUpdate" && t.HasMetadata);
        RtfWriterTrace afterUpdate = writerTracer.GetTraces<RtfWriterTrace>()
            .FirstOrDefault(t => t.Stage.StartsWith("AfterMetadataUpdate") && t.HasMetadata);

        // A hash stays null when its trace is absent, and MetadataUpdatesMatch treats that as a
        // match.
        if (beforeUpdate.HasMetadata)
            summary.BeforeUpdateHash = beforeUpdate.MetadataHashCode;

        if (afterUpdate.HasMetadata)
            summary.AfterUpdateHash = afterUpdate.MetadataHashCode;

        return summary;
    }

    /// <summary>
    /// Checks if metadata was modified between BeforeMetadataUpdate and AfterMetadataUpdate.
    /// </summary>
    private bool CheckMetadataModification()
    {
        RtfWriterTrace beforeUpdate = writerTracer.GetTraces<RtfWriterTrace>()
            .FirstOrDefault(t => t.Stage == "BeforeMetadataUpdate" && t.HasMetadata);
        RtfWriterTrace afterUpdate = writerTracer.GetTraces<RtfWriterTrace>()
            .FirstOrDefault(t => t.Stage.StartsWith("AfterMetadataUpdate") && t.HasMetadata);

        // A missing trace on either side counts as no modification rather than a change.
        if (!beforeUpdate.HasMetadata || !afterUpdate.HasMetadata)
            return false;

        // If hash codes differ, metadata was modified
        return beforeUpdate.MetadataHashCode != afterUpdate.MetadataHashCode;
    }

    /// <summary>
    /// Extracts the last emitted shading pattern, background and foreground color indexes from the control words.
    /// </summary>
    private (int? ShadingPattern, int? BackgroundIndex, int? ForegroundIndex) ExtractEmittedControlWordValues()
    {
        int? pattern = null;
        int? background = null;
        int? foreground = null;

        // Later traces overwrite earlier ones, so the last emitted value of each control word
        // wins.
        foreach (RtfWriterTrace trace in writerTracer.GetTraces<RtfWriterTrace>())
        {
            if (trace.Stage == "EmitControlWord.shading" && !string.IsNullOrEmpty(trace.EmittedText))
            {
                // Parse "\shading10000" into 10000
                if (int.TryParse(trace.EmittedText.Replace("\\shading", ""), out int value))
                    pattern = value;
            }
            else if (trace.Stage == "EmitControlWord.cbpat" && !string.IsNullOrEmpty(trace.EmittedText))
            {
                // Parse "\cbpat1" into 1
                if (int.TryParse(trace.EmittedText.Replace("\\cbpat", ""), out int index))
                    background = index;
            }
            else if (trace.Stage == "EmitControlWord.cfpat" && !string.IsNullOrEmpty(trace.EmittedText))
            {
                // As with the other words, "\cfpat2" yields 2. Text that still fails to parse
                // after the prefix is removed leaves the earlier value.
                if (int.TryParse(trace.EmittedText.Replace("\\cfpat", ""), out int index))
                    foreground = index;
            }
        }

        return (pattern, background, foreground);
    }
}

/// <summary>
/// Contains the result of analyzing reader and writer traces.
/// </summary>
internal sealed class TraceComparison
{
    /// <summary>
    /// The shading pattern captured in the reader's final metadata.
    /// </summary>
    public int? ReaderPattern { get; set; }

    /// <summary>
    /// The background color index captured in the reader's final metadata.
    /// </summary>
    public int? ReaderBackgroundIndex { get; set; }

    /// <summary>
    /// The foreground color index captured in the reader's final metadata.
    /// </summary>
    public int? ReaderForegroundIndex { get; set; }

    /// <summary>
    /// The shading pattern emitted to the writer's control word.
    /// </summary>
    public int? WriterShadingPattern { get; set; }

    /// <summary>
    /// The background color index emitted to the writer's control word.
    /// </summary>
    public int? WriterBackgroundIndex { get; set; }

    /// <summary>
    /// The foreground color index emitted to the writer's control word.
    /// </summary>
    public int? WriterForegroundIndex { get; set; }

    /// <summary>
    /// Metadata hash code from the reader.
    /// </summary>
    public int ReaderMetadataHash { get; set; }

    /// <summary>
    /// Metadata hash code from the writer.
    /// </summary>
    public int WriterMetadataHash { get; set; }

    /// <summary>
    /// Indicates whether the writer's metadata hash changed across the metadata update.
    /// </summary>
    public bool HasMetadataUpdate { get; set; }

    /// <summary>
    /// Returns true if any shading or color value differs between reader and writer.
    /// </summary>
    public bool HasPatternMismatch()
    {
        // The comparisons are lifted, so null against null is equal but null against a value is a
        // mismatch. A value traced on only one side is therefore reported.
        return ReaderPattern != WriterShadingPattern ||
               ReaderBackgroundIndex != WriterBackgroundIndex ||
               ReaderForegroundIndex != WriterForegroundIndex;
    }
}

/// <summary>
/// Summarizes the metadata sequence and hash values seen in reader and writer traces.
/// </summary>
internal sealed class MetadataSummary
{
    /// <summary>
    /// The sequence number of the first metadata creation exit with metadata.
    /// </summary>
    public int? CreateMetadataSequence { get; set; }

    /// <summary>
    /// The metadata hash code at creation.
    /// </summary>
    public int CreateMetadataHash { get; set; }

    /// <summary>
    /// The sequence numbers of all metadata attachments.
    /// </summary>
    public List<int> AttachSequenceNumbers { get; set; } = new List<int>();

    /// <summary>
    /// The metadata hash code before the writer's metadata update.
    /// </summary>
    public int? BeforeUpdateHash { get; set; }

    /// <summary>
    /// The metadata hash code after the writer's metadata update.
    /// </summary>
    public int? AfterUpdateHash { get; set; }

    /// <summary>
    /// Returns true if either hash is missing or both hashes are equal.
    /// </summary>
    public bool MetadataUpdatesMatch()
    {
        // Missing traces are not reported as a mismatch; only two present, differing hashes are.
        if (!BeforeUpdateHash.HasValue || !AfterUpdateHash.HasValue)
            return true;

        return BeforeUpdateHash.Value == AfterUpdateHash.Value;
    }
}
