using System;
using System.Diagnostics;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public sealed class MetalRendererDebugOverlay : NSView
    {
        // Maximum number of dirty-rect frames kept in the ring buffer.
        private const int MaxRecordedFrames = 8;

        // Colors cycled through for newest-first frame borders (red = most recent, fades to grey).
        private static readonly NSColor[] FrameColors = new[]
        {
            NSColor.FromCalibratedRgba(1.0f, 0.25f, 0.25f, 0.85f), // newest – red
            NSColor.FromCalibratedRgba(1.0f, 0.55f, 0.10f, 0.75f), // orange
            NSColor.FromCalibratedRgba(1.0f, 0.90f, 0.10f, 0.65f), // yellow
            NSColor.FromCalibratedRgba(0.30f, 1.00f, 0.30f, 0.55f), // green
            NSColor.FromCalibratedRgba(0.10f, 0.90f, 0.90f, 0.45f), // cyan
            NSColor.FromCalibratedRgba(0.40f, 0.50f, 1.00f, 0.35f), // blue
            NSColor.FromCalibratedRgba(0.75f, 0.40f, 1.00f, 0.25f), // purple
            NSColor.FromCalibratedRgba(0.70f, 0.70f, 0.70f, 0.15f), // oldest – grey
        };

        private readonly object metricsLock = new object();
        private readonly FrameRecord[] frameRing = new FrameRecord[MaxRecordedFrames];
        private int nextSlot;
        private int recordedCount;
        private string strategyName = "None";
        private string scalingModeName = "—";
        private long lastFrameTick;
        private double smoothFps;

        public MetalRendererDebugOverlay() : base(CGRect.Empty)
        {
            WantsLayer = true;
        }

        public override bool IsFlipped => true;
        public override bool IsOpaque => false;

        // Pass all mouse events through to the view below.
        public override NSView HitTest(CGPoint aPoint) => null;

        /// <summary>
        /// Records a presented frame. Updates FPS and always schedules a display refresh.
        /// </summary>
        /// <param name="dirtyRect">
        /// Logical pixel region of the frame (empty means the whole view was repainted,
        /// which is not shown as a visual marker in the overlay).
        /// </param>
        /// <param name="scalingMode">Name of the scaling mode shown in the stats panel.</param>
        public void RecordFrame(CGRect dirtyRect, string scalingMode)
        {
            long nowTick = Stopwatch.GetTimestamp();

            lock (metricsLock)
            {
                // FPS is computed from ALL frames (including full-frame repaints) so the
                // counter reflects actual display refresh cadence, not just dirty-rect frames.
                // Skip outliers (>1 s gap = user was idle) and smooth with a 10 % EMA.
                if (lastFrameTick > 0)
                {
                    // Stopwatch ticks are converted to seconds; for example, a gap of 16.7 ms
                    // gives an instant rate of about 60 fps.
                    double elapsed = (double)(nowTick - lastFrameTick) / Stopwatch.Frequency;
                    if (elapsed > 0 && elapsed < 1.0)
                    {
                        double instantFps = 1.0 / elapsed;
                        // The first sample, or one taken while the smoothed value is still below
                        // 1, seeds the average directly so it does not climb slowly from zero.
                        smoothFps = smoothFps < 1.0 ? instantFps : smoothFps * 0.9 + instantFps * 0.1;
                    }
                }

                lastFrameTick = nowTick;
                scalingModeName = scalingMode;

                // Only record meaningful dirty-rect frames for the ring buffer / border outlines.
                // Empty rects (full-frame repaints) are tracked via FPS only – no border is shown.
                if (!dirtyRect.IsEmpty)
                {
                    frameRing[nextSlot] = new FrameRecord { DirtyRect = dirtyRect, Ticks = nowTick };
                    // This wraps the write index, so once 8 rects are recorded each new one
                    // overwrites the oldest.
                    nextSlot = (nextSlot + 1) % MaxRecordedFrames;
                    if (recordedCount < MaxRecordedFrames) recordedCount++;
                }
            }

            // Always schedule a refresh so the FPS/strategy panel stays up to date.
            BeginInvokeOnMainThread(() =>
            {
                if (Handle == IntPtr.Zero) return;
                NeedsDisplay = true;
            });
        }

        /// <summary>Updates the strategy-name label and schedules a panel redraw.</summary>
        public void SetStrategy(string name)
        {
            lock (metricsLock)
            {
                strategyName = name;
            }

            BeginInvokeOnMainThread(() =>
            {
                if (Handle == IntPtr.Zero) return;
                NeedsDisplay = true;
            });
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            nfloat scale = Window?.Screen?.BackingScaleFactor ?? 1f;

            FrameRecord[] framesSnapshot;
            int capturedCount, capturedNextSlot;
            string capturedStrategy, capturedScalingMode;
            double capturedFps;

            lock (metricsLock)
            {
                // The ring is copied under the lock so drawing never sees a half-written record
                // from a concurrent RecordFrame.
                framesSnapshot = (FrameRecord[])frameRing.Clone();
                capturedCount = recordedCount;
                capturedNextSlot = nextSlot;
                capturedStrategy = strategyName;
                capturedScalingMode = scalingModeName;
                capturedFps = smoothFps;
            }

            // ── Dirty rects only (no color fills – don't interfere with presentation) ──
            DrawDirtyRects(framesSnapshot, capturedCount, capturedNextSlot, scale);

            // ── Semi-transparent stats panel in the top-left corner ─────────────
            DrawTextPanel(capturedStrategy, capturedScalingMode, capturedFps,
                          framesSnapshot, capturedCount, capturedNextSlot, scale);
        }

        // ── Private helpers ───────────────────────────────────────────────────────

        private void DrawDirtyRects(FrameRecord[] frames, int count, int capturedNextSlot, nfloat scale)
        {
            for (int i = 0; i < count; i++)
            {
                // Oldest entry is at (capturedNextSlot - count + i + MaxRecordedFrames) % MaxRecordedFrames
                int slot = (capturedNextSlot - count + i + MaxRecordedFrames) % MaxRecordedFrames;
                FrameRecord record = frames[slot];
                // Slots never written have zero Ticks and are skipped.
                if (record.Ticks == 0 || record.DirtyRect.IsEmpty) continue;

                // Convert logical pixels to view POINTS (view draws in points, not pixels).
                var rect = new CGRect(
                    record.DirtyRect.X / scale,
                    record.DirtyRect.Y / scale,
                    record.DirtyRect.Width / scale,
                    record.DirtyRect.Height / scale);

                // Newest frame (i == count-1) gets index 0 = red; oldest gets the last colour (grey).
                int colorIndex = Math.Min(count - 1 - i, FrameColors.Length - 1);
                FrameColors[colorIndex].SetStroke();
                NSBezierPath path = NSBezierPath.FromRect(rect);
                path.LineWidth = 2;
                path.Stroke();
            }
        }

        private void DrawTextPanel(
            string strategy, string scalingMode, double fps,
            FrameRecord[] frames, int count, int capturedNextSlot, nfloat scale)
        {
            // Each row is 16 pt tall regardless of Retina scale.
            int rowCount = 4 + count; // header + fps + scaling + "Dirty regions:" label + per-frame rows
            // With 8 recorded frames there are 12 rows, giving 16 + 12 × 16 = 208 pt including
            // padding.
            float panelHeight = 16f + rowCount * 16f;
            var panelRect = new CGRect(8, 8, 235, panelHeight);

            var bgColor = NSColor.FromCalibratedRgba(0f, 0f, 0f, 0.65f);
            bgColor.SetFill();
            NSBezierPath.FromRect(panelRect).Fill();

            var font = NSFont.UserFixedPitchFontOfSize(11);
            float x = (float)(panelRect.X + 8);
            float y = (float)(panelRect.Y + 8);
            const float lineHeight = 16f;

            DrawLine($"Strategy : {strategy}", x, ref y, lineHeight, NSColor.White, font);
            DrawLine($"FPS      : {fps:F1}", x, ref y, lineHeight, NSColor.White, font);
            DrawLine($"Scaling  : {scalingMode}", x, ref y, lineHeight, NSColor.White, font);
            DrawLine("Dirty regions (px):", x, ref y, lineHeight, NSColor.FromCalibratedRgba(0.7f, 0.7f, 0.7f, 1f), font);

            for (int i = 0; i < count; i++)
            {
                int slot = (capturedNextSlot - count + i + MaxRecordedFrames) % MaxRecordedFrames;
                FrameRecord record = frames[slot];
                int colorIndex = Math.Min(count - 1 - i, FrameColors.Length - 1);
                var rect = record.DirtyRect;
                // The ring only ever stores non-empty rects, so the full-frame text does not
                // appear for recorded entries.
                string text = rect.IsEmpty
                    ? "  (full frame)"
                    : $"  ({rect.X:F0},{rect.Y:F0}) {rect.Width:F0}×{rect.Height:F0}";
                DrawLine(text, x, ref y, lineHeight, FrameColors[colorIndex], font);
            }
        }

        private void DrawLine(string text, float x, ref float y, float lineHeight, NSColor color, NSFont font)
        {
            var attrs = new NSStringAttributes { Font = font, ForegroundColor = color };
            // The view is flipped, so y grows downward and each line sits below the previous one.
            new NSString(text).DrawString(new CGPoint(x, y), attrs.Dictionary);
            y += lineHeight;
        }

        private struct FrameRecord
        {
            public CGRect DirtyRect;
            public long Ticks;
        }
    }
}
