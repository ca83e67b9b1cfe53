/*
 * Benchmarks and checks pairs of pixel conversion routines: for each operation, a scalar routine
 * on the static class SpiceSimd runs against its vector counterpart, plus a plain byte loop
 * against Buffer.BlockCopy. ExecuterTout times every pair at four resolutions and builds a text
 * report. ValiderTout times every pair once, on a single 1920x1080 frame, and returns a pass or
 * fail result with its report. Both share the same seeded input generators and the byte-for-byte
 * comparison in VerifierCoherence. Each case pins its arrays with GCHandle, hands raw pointers to
 * the routines inside timing lambdas, and frees every handle in a finally block.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Holds no state between calls apart from the constant tables below, so both entry points can run
/// in any order and as often as needed.
/// </summary>
internal static class SpiceBenchmark
{
    /// <summary>
    /// Frame sizes used by every per-resolution section of ExecuterTout. The pixel counts are w*h:
    /// 2304, 65536, 786432 and 2073600. MesurerLz4Copie reuses these four numbers as byte sizes.
    /// </summary>
    private static readonly (int width, int height, string label)[] Resolutions =
    {
        (48,   48,  "48x48"),
        (256,  256, "256x256"),
        (1024, 768, "1024x768"),
        (1920, 1080, "1920x1080"),
    };

    /// <summary>
    /// Untimed runs made by Mesurer before sampling begins. Their results are discarded, so
    /// first-call costs stay out of the average.
    /// </summary>
    private const int IterationsEchauffement = 50;
    /// <summary>
    /// Number of timed samples taken per routine in ExecuterTout. The mean and the standard
    /// deviation in the report are computed over exactly this many runs.
    /// </summary>
    private const int IterationsMesurees = 200;
    /// <summary>
    /// Warm-up and sample counts for MesurerValidation, the lighter timing loop used by
    /// ValiderTout. They are independent of the two constants above.
    /// </summary>
    private const int ValidationEchauffement = 50;
    private const int ValidationIterations = 100;

    /// <summary>
    /// Runs the seven sections in a fixed order and returns their combined text. Nothing is thrown
    /// for a divergent result; a divergence shows only as a "[DIVERGENCE]" tag on the line for that
    /// size.
    /// </summary>
    public static string ExecuterTout()
    {
        var sb = new StringBuilder();
        sb.AppendLine("=== Banc d'essai SIMD des codecs SPICE ===");
        // The header records the process bitness and which vector instruction sets the runtime
        // reports as available. Timings read without these lines can't be compared across
        // machines.
        sb.AppendLine($"Plateforme : {(Environment.Is64BitProcess ? "64 bits" : "32 bits")}");
        sb.AppendLine($"Vector128 : {(System.Runtime.Intrinsics.Vector128.IsHardwareAccelerated ? "oui" : "non")}");
        sb.AppendLine($"Sse2 : {(System.Runtime.Intrinsics.X86.Sse2.IsSupported ? "oui" : "non")}");
        sb.AppendLine($"AdvSimd : {(System.Runtime.Intrinsics.Arm.AdvSimd.IsSupported ? "oui" : "non")}");
        sb.AppendLine();

        // Each Mesurer method appends its own section, followed by a blank line. Reordering these
        // calls only reorders the report.
        MesurerBgra32(sb);
        MesurerBgr24(sb);
        MesurerSoaRgb(sb);
        MesurerSoaRgba(sb);
        MesurerGris(sb);
        MesurerSoaRgb5(sb);
        MesurerLz4Copie(sb);

        return sb.ToString();
    }

    /// <summary>
    /// Times the 4-byte-per-pixel copy at each resolution. The scalar and SIMD routines get the
    /// same source and separate, zero-filled destinations of nombrePixels*4 bytes, so their outputs
    /// can be compared afterwards.
    /// </summary>
    private static unsafe void MesurerBgra32(StringBuilder sb)
    {
        sb.AppendLine("--- BGRA32 alpha=255 ---");

        foreach (var (w, h, label) in Resolutions)
        {
            // The highest entry is 1920*1080 = 2073600 pixels, and times 4 that is 8294400 bytes,
            // well inside int range.
            int nombrePixels = w * h;
            byte[] pixels = GenererPixelsBgra32(nombrePixels);

            byte[] destScalaire = new byte[nombrePixels * 4];
            byte[] destSimd = new byte[nombrePixels * 4];

            // Pinning stops the garbage collector from moving the arrays while the lambdas below
            // use raw pointers into them. The handles must stay allocated until both timings and
            // the comparison are done.
            var hSrc = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(destScalaire, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(destSimd, GCHandleType.Pinned);
            try
            {
                byte* src = (byte*)hSrc.AddrOfPinnedObject();
                byte* dstS = (byte*)hSca.AddrOfPinnedObject();
                byte* dstV = (byte*)hSim.AddrOfPinnedObject();

                // The lambda captures the pointers and the pixel count. Mesurer calls it 250 times
                // in all, and every call overwrites the same destination, so after timing the
                // buffer holds the output of the last run.
                var (msScalaire, ecartScalaire) = Mesurer(() =>
                    SpiceSimd.CopieBgra32AvecAlphaScalaire(src, dstS, nombrePixels));
                var (msSimd, ecartSimd) = Mesurer(() =>
                    SpiceSimd.CopieBgra32AvecAlpha(src, dstV, nombrePixels));

                // Comparison happens after timing, so it checks the final contents of both
                // destinations; any byte that differs marks the line [DIVERGENCE].
                bool coherent = VerifierCoherence(destScalaire, destSimd);
                // The ratio is scalar time over SIMD time: 2.0 ms against 0.5 ms prints ×4.0. The
                // 0.0001 ms floor keeps a zero SIMD mean from producing an infinite or NaN ratio.
                double acceleration = msScalaire / Math.Max(msSimd, 0.0001);

                // The label is left-aligned in 12 characters so that rows line up. Means and
                // deviations print with three decimals, the ratio with one.
                sb.AppendLine($"  {label,-12}: scalaire {msScalaire:F3}±{ecartScalaire:F3} ms | " +
                              $"SIMD {msSimd:F3}±{ecartSimd:F3} ms | ×{acceleration:F1} {(coherent ? "[OK]" : "[DIVERGENCE]")}");
            }
            finally
            {
                // Freed in finally so that an exception thrown by either routine still releases
                // all three pinned handles.
                hSrc.Free();
                hSca.Free();
                hSim.Free();
            }
        }
        sb.AppendLine();
    }

    /// <summary>
    /// Times the expansion of 3-byte pixels into 4-byte pixels. The source buffer is larger than
    /// the pixel data, and only the SIMD routine receives its full length.
    /// </summary>
    private static unsafe void MesurerBgr24(StringBuilder sb)
    {
        sb.AppendLine("--- BGR24 → BGRA32 ---");

        foreach (var (w, h, label) in Resolutions)
        {
            int nombrePixels = w * h;
            // The 16 extra bytes follow the nombrePixels*3 bytes of pixel data. Like the rest of
            // the buffer, they are filled with random bytes by GenererPixelsBgr24.
            int marge = 16;
            byte[] source = GenererPixelsBgr24(nombrePixels, marge);
            // Full allocated length of the source. For 48x48 this is 2304*3 + 16 = 6928 bytes. It
            // must match what GenererPixelsBgr24 allocated, so a change to marge changes both.
            int tailleSource = nombrePixels * 3 + marge;

            byte[] destScalaire = new byte[nombrePixels * 4];
            byte[] destSimd = new byte[nombrePixels * 4];

            var hSrc = GCHandle.Alloc(source, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(destScalaire, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(destSimd, GCHandleType.Pinned);
            try
            {
                byte* src = (byte*)hSrc.AddrOfPinnedObject();
                byte* dstS = (byte*)hSca.AddrOfPinnedObject();
                byte* dstV = (byte*)hSim.AddrOfPinnedObject();

                var (msScalaire, ecartScalaire) = Mesurer(() =>
                    SpiceSimd.ExpansionBgr24VersBgra32Scalaire(src, dstS, nombrePixels));
                // The SIMD variant takes the padded source length as a fourth argument; the scalar
                // variant gets only the pixel count.
                var (msSimd, ecartSimd) = Mesurer(() =>
                    SpiceSimd.ExpansionBgr24VersBgra32(src, dstV, nombrePixels, tailleSource));

                bool coherent = VerifierCoherence(destScalaire, destSimd);
                double acceleration = msScalaire / Math.Max(msSimd, 0.0001);

                sb.AppendLine($"  {label,-12}: scalaire {msScalaire:F3}±{ecartScalaire:F3} ms | " +
                              $"SIMD {msSimd:F3}±{ecartSimd:F3} ms | ×{acceleration:F1} {(coherent ? "[OK]" : "[DIVERGENCE]")}");
            }
            finally
            {
                hSrc.Free();
                hSca.Free();
                hSim.Free();
            }
        }
        sb.AppendLine();
    }

    /// <summary>
    /// Times the interleaving of three separate one-byte-per-pixel channel planes into one
    /// 4-byte-per-pixel destination. Five handles are pinned: three sources and two destinations.
    /// </summary>
    private static unsafe void MesurerSoaRgb(StringBuilder sb)
    {
        sb.AppendLine("--- SoA RGB → AoS BGRA ---");

        foreach (var (w, h, label) in Resolutions)
        {
            int nombrePixels = w * h;
            // GenererCanal reseeds with 42 on every call, so canalR, canalG and canalB come out
            // byte-for-byte identical for a given pixel count.
            byte[] canalR = GenererCanal(nombrePixels);
            byte[] canalG = GenererCanal(nombrePixels);
            byte[] canalB = GenererCanal(nombrePixels);

            byte[] destScalaire = new byte[nombrePixels * 4];
            byte[] destSimd = new byte[nombrePixels * 4];

            var hR = GCHandle.Alloc(canalR, GCHandleType.Pinned);
            var hG = GCHandle.Alloc(canalG, GCHandleType.Pinned);
            var hB = GCHandle.Alloc(canalB, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(destScalaire, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(destSimd, GCHandleType.Pinned);
            try
            {
                byte* pR = (byte*)hR.AddrOfPinnedObject();
                byte* pG = (byte*)hG.AddrOfPinnedObject();
                byte* pB = (byte*)hB.AddrOfPinnedObject();
                byte* dstS = (byte*)hSca.AddrOfPinnedObject();
                byte* dstV = (byte*)hSim.AddrOfPinnedObject();

                var (msScalaire, ecartScalaire) = Mesurer(() =>
                    SpiceSimd.EntrelacerRgbVersBgraScalaire(pR, pG, pB, dstS, nombrePixels));
                var (msSimd, ecartSimd) = Mesurer(() =>
                    SpiceSimd.EntrelacerRgbVersBgra(pR, pG, pB, dstV, nombrePixels));

                bool coherent = VerifierCoherence(destScalaire, destSimd);
                double acceleration = msScalaire / Math.Max(msSimd, 0.0001);

                sb.AppendLine($"  {label,-12}: scalaire {msScalaire:F3}±{ecartScalaire:F3} ms | " +
                              $"SIMD {msSimd:F3}±{ecartSimd:F3} ms | ×{acceleration:F1} {(coherent ? "[OK]" : "[DIVERGENCE]")}");
            }
            finally
            {
                hR.Free();
                hG.Free();
                hB.Free();
                hSca.Free();
                hSim.Free();
            }
        }
        sb.AppendLine();
    }

    /// <summary>
    /// Same layout as the three-channel case, with a fourth plane passed to both routines. Six
    /// handles are pinned and freed together.
    /// </summary>
    private static unsafe void MesurerSoaRgba(StringBuilder sb)
    {
        sb.AppendLine("--- SoA RGBA → AoS BGRA ---");

        foreach (var (w, h, label) in Resolutions)
        {
            int nombrePixels = w * h;
            byte[] canalR = GenererCanal(nombrePixels);
            byte[] canalG = GenererCanal(nombrePixels);
            byte[] canalB = GenererCanal(nombrePixels);
            // Generated with the same seed, so this plane holds the same bytes as the other three.
            byte[] canalA = GenererCanal(nombrePixels);

            byte[] destScalaire = new byte[nombrePixels * 4];
            byte[] destSimd = new byte[nombrePixels * 4];

            var hR = GCHandle.Alloc(canalR, GCHandleType.Pinned);
            var hG = GCHandle.Alloc(canalG, GCHandleType.Pinned);
            var hB = GCHandle.Alloc(canalB, GCHandleType.Pinned);
            var hA = GCHandle.Alloc(canalA, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(destScalaire, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(destSimd, GCHandleType.Pinned);
            try
            {
                byte* pR = (byte*)hR.AddrOfPinnedObject();
                byte* pG = (byte*)hG.AddrOfPinnedObject();
                byte* pB = (byte*)hB.AddrOfPinnedObject();
                byte* pA = (byte*)hA.AddrOfPinnedObject();
                byte* dstS = (byte*)hSca.AddrOfPinnedObject();
                byte* dstV = (byte*)hSim.AddrOfPinnedObject();

                var (msScalaire, ecartScalaire) = Mesurer(() =>
                    SpiceSimd.EntrelacerRgbaVersBgraScalaire(pR, pG, pB, pA, dstS, nombrePixels));
                var (msSimd, ecartSimd) = Mesurer(() =>
                    SpiceSimd.EntrelacerRgbaVersBgra(pR, pG, pB, pA, dstV, nombrePixels));

                bool coherent = VerifierCoherence(destScalaire, destSimd);
                double acceleration = msScalaire / Math.Max(msSimd, 0.0001);

                sb.AppendLine($"  {label,-12}: scalaire {msScalaire:F3}±{ecartScalaire:F3} ms | " +
                              $"SIMD {msSimd:F3}±{ecartSimd:F3} ms | ×{acceleration:F1} {(coherent ? "[OK]" : "[DIVERGENCE]")}");
            }
            finally
            {
                hR.Free();
                hG.Free();
                hB.Free();
                hA.Free();
                hSca.Free();
                hSim.Free();
            }
        }
        sb.AppendLine();
    }

    /// <summary>
    /// Times the expansion of one source plane into 4-byte pixels. The source is nombrePixels bytes
    /// and each destination is four times that.
    /// </summary>
    private static unsafe void MesurerGris(StringBuilder sb)
    {
        sb.AppendLine("--- Gris → BGRA ---");

        foreach (var (w, h, label) in Resolutions)
        {
            int nombrePixels = w * h;
            // A full random byte plane, so every value from 0 to 255 can occur as input.
            byte[] canal = GenererCanal(nombrePixels);

            byte[] destScalaire = new byte[nombrePixels * 4];
            byte[] destSimd = new byte[nombrePixels * 4];

            var hSrc = GCHandle.Alloc(canal, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(destScalaire, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(destSimd, GCHandleType.Pinned);
            try
            {
                byte* src = (byte*)hSrc.AddrOfPinnedObject();
                byte* dstS = (byte*)hSca.AddrOfPinnedObject();
                byte* dstV = (byte*)hSim.AddrOfPinnedObject();

                var (msScalaire, ecartScalaire) = Mesurer(() =>
                    SpiceSimd.ReplicationGrisVersBgraScalaire(src, dstS, nombrePixels));
                var (msSimd, ecartSimd) = Mesurer(() =>
                    SpiceSimd.ReplicationGrisVersBgra(src, dstV, nombrePixels));

                bool coherent = VerifierCoherence(destScalaire, destSimd);
                double acceleration = msScalaire / Math.Max(msSimd, 0.0001);

                sb.AppendLine($"  {label,-12}: scalaire {msScalaire:F3}±{ecartScalaire:F3} ms | " +
                              $"SIMD {msSimd:F3}±{ecartSimd:F3} ms | ×{acceleration:F1} {(coherent ? "[OK]" : "[DIVERGENCE]")}");
            }
            finally
            {
                hSrc.Free();
                hSca.Free();
                hSim.Free();
            }
        }
        sb.AppendLine();
    }

    /// <summary>
    /// Same structure as MesurerSoaRgb, but each input plane only holds values below 32. That is
    /// the range GenererCanal5Bits produces.
    /// </summary>
    private static unsafe void MesurerSoaRgb5(StringBuilder sb)
    {
        sb.AppendLine("--- SoA RGB 5 bits → AoS BGRA ---");

        foreach (var (w, h, label) in Resolutions)
        {
            int nombrePixels = w * h;
            // Each call reseeds with 42 as well, so the three 5-bit planes are identical too.
            byte[] canalR = GenererCanal5Bits(nombrePixels);
            byte[] canalG = GenererCanal5Bits(nombrePixels);
            byte[] canalB = GenererCanal5Bits(nombrePixels);

            byte[] destScalaire = new byte[nombrePixels * 4];
            byte[] destSimd = new byte[nombrePixels * 4];

            var hR = GCHandle.Alloc(canalR, GCHandleType.Pinned);
            var hG = GCHandle.Alloc(canalG, GCHandleType.Pinned);
            var hB = GCHandle.Alloc(canalB, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(destScalaire, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(destSimd, GCHandleType.Pinned);
            try
            {
                byte* pR = (byte*)hR.AddrOfPinnedObject();
                byte* pG = (byte*)hG.AddrOfPinnedObject();
                byte* pB = (byte*)hB.AddrOfPinnedObject();
                byte* dstS = (byte*)hSca.AddrOfPinnedObject();
                byte* dstV = (byte*)hSim.AddrOfPinnedObject();

                var (msScalaire, ecartScalaire) = Mesurer(() =>
                    SpiceSimd.EntrelacerRgb5VersBgraScalaire(pR, pG, pB, dstS, nombrePixels));
                var (msSimd, ecartSimd) = Mesurer(() =>
                    SpiceSimd.EntrelacerRgb5VersBgra(pR, pG, pB, dstV, nombrePixels));

                bool coherent = VerifierCoherence(destScalaire, destSimd);
                double acceleration = msScalaire / Math.Max(msSimd, 0.0001);

                sb.AppendLine($"  {label,-12}: scalaire {msScalaire:F3}±{ecartScalaire:F3} ms | " +
                              $"SIMD {msSimd:F3}±{ecartSimd:F3} ms | ×{acceleration:F1} {(coherent ? "[OK]" : "[DIVERGENCE]")}");
            }
            finally
            {
                hR.Free();
                hG.Free();
                hB.Free();
                hSca.Free();
                hSim.Free();
            }
        }
        sb.AppendLine();
    }

    /// <summary>
    /// Times a plain element-by-element copy against Buffer.BlockCopy over byte arrays. SpiceSimd
    /// is not involved, and no pinning is needed because the lambdas use managed arrays directly.
    /// </summary>
    private static void MesurerLz4Copie(StringBuilder sb)
    {
        sb.AppendLine("--- LZ4 copie littérale ---");

        // Byte counts equal to the pixel counts of the four Resolutions entries, i.e. one byte per
        // pixel.
        int[] tailles = { 2304, 65536, 786432, 2073600 };

        foreach (int taille in tailles)
        {
            byte[] source = GenererCanal(taille);
            byte[] destScalaire = new byte[taille];
            byte[] destBlockCopy = new byte[taille];

            // The loop is the baseline, and its time becomes the numerator of the ratio printed on
            // this line.
            var (msScalaire, ecartScalaire) = Mesurer(() =>
            {
                for (int i = 0; i < taille; i++)
                {
                    destScalaire[i] = source[i];
                }
            });

            // BlockCopy gets offsets 0 and the full length, so it writes the same bytes as the
            // loop into its own destination.
            var (msBlockCopy, ecartBlockCopy) = Mesurer(() =>
                Buffer.BlockCopy(source, 0, destBlockCopy, 0, taille));

            // With identical sources and full-length copies, this comparison is the check on the
            // two copy paths.
            bool coherent = VerifierCoherence(destScalaire, destBlockCopy);
            double acceleration = msScalaire / Math.Max(msBlockCopy, 0.0001);

            // Maps each size in tailles to a readable label; a size outside the four listed falls
            // back to its plain byte count.
            string label = taille switch
            {
                2304 => "2.3 Ko",
                65536 => "64 Ko",
                786432 => "768 Ko",
                2073600 => "2.0 Mo",
                _ => $"{taille}"
            };

            sb.AppendLine($"  {label,-12}: boucle {msScalaire:F3}±{ecartScalaire:F3} ms | " +
                          $"BlockCopy {msBlockCopy:F3}±{ecartBlockCopy:F3} ms | ×{acceleration:F1} {(coherent ? "[OK]" : "[DIVERGENCE]")}");
        }
        sb.AppendLine();
    }

    /// <summary>
    /// Returns the mean and the population standard deviation, both in milliseconds, over
    /// IterationsMesurees timed calls. The warm-up runs are not part of either figure.
    /// </summary>
    private static (double moyenne, double ecart) Mesurer(Action action)
    {
        // Warm-up calls run the action exactly as the timed ones do, so they also write into the
        // destination buffers.
        for (int i = 0; i < IterationsEchauffement; i++)
        {
            action();
        }

        // One slot per timed run; the array length is the divisor for both the mean and the
        // variance.
        var echantillons = new double[IterationsMesurees];
        var sw = new Stopwatch();
        for (int i = 0; i < IterationsMesurees; i++)
        {
            // Restart resets the elapsed time to zero and starts again, so each sample covers a
            // single call.
            sw.Restart();
            action();
            sw.Stop();
            // Elapsed.TotalMilliseconds keeps fractions, so sub-millisecond runs on small frames
            // still give non-zero samples.
            echantillons[i] = sw.Elapsed.TotalMilliseconds;
        }

        double moyenne = 0;
        for (int i = 0; i < echantillons.Length; i++)
        {
            moyenne += echantillons[i];
        }
        // Arithmetic mean of the samples: for example, samples of 1.0, 1.2 and 0.8 ms give 1.0 ms.
        moyenne /= echantillons.Length;

        double variance = 0;
        for (int i = 0; i < echantillons.Length; i++)
        {
            double ecart = echantillons[i] - moyenne;
            variance += ecart * ecart;
        }
        // Divides by n rather than n−1, which gives the population variance. The samples 1.0, 1.2
        // and 0.8 give (0 + 0.04 + 0.04)/3 ≈ 0.0267.
        variance /= echantillons.Length;

        // The square root turns the variance into a deviation in milliseconds: √0.0267 ≈ 0.163 ms,
        // printed as the ± figure.
        return (moyenne, Math.Sqrt(variance));
    }

    /// <summary>
    /// Returns true only when both arrays have the same length and every byte matches. Two empty
    /// arrays count as equal.
    /// </summary>
    private static bool VerifierCoherence(byte[] a, byte[] b)
    {
        // A length mismatch is a divergence on its own, whatever the contents.
        if (a.Length != b.Length)
        {
            return false;
        }

        // Stops at the first differing byte, so the cost depends on where the first mismatch lies.
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != b[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns nombrePixels*4 random bytes, so every channel, alpha included, takes arbitrary
    /// values.
    /// </summary>
    private static byte[] GenererPixelsBgra32(int nombrePixels)
    {
        // The fixed seed makes the input the same on every run, so reports from different runs use
        // identical data.
        var rng = new Random(42);
        byte[] pixels = new byte[nombrePixels * 4];
        rng.NextBytes(pixels);
        return pixels;
    }

    /// <summary>
    /// The optional margin is appended after the 3-byte pixels, and its bytes are random as well.
    /// With the default of 0, the buffer holds exactly the pixel data.
    /// </summary>
    private static byte[] GenererPixelsBgr24(int nombrePixels, int margeOctets = 0)
    {
        var rng = new Random(42);
        byte[] pixels = new byte[nombrePixels * 3 + margeOctets];
        rng.NextBytes(pixels);
        return pixels;
    }

    /// <summary>
    /// One random byte per pixel. The same count and seed always yield the same array.
    /// </summary>
    private static byte[] GenererCanal(int nombrePixels)
    {
        var rng = new Random(42);
        byte[] canal = new byte[nombrePixels];
        rng.NextBytes(canal);
        return canal;
    }

    /// <summary>
    /// Produces a plane whose values lie in 0 to 31, the range that fits in five bits.
    /// </summary>
    private static byte[] GenererCanal5Bits(int nombrePixels)
    {
        var rng = new Random(42);
        byte[] canal = new byte[nombrePixels];
        for (int i = 0; i < nombrePixels; i++)
        {
            // Next(32) excludes its upper bound, so 31 is the largest value written; the byte cast
            // never truncates.
            canal[i] = (byte)rng.Next(32);
        }
        return canal;
    }

    /// <summary>
    /// Runs the seven operations once each on a single 1920x1080 frame and records a verdict for
    /// each. The first value returned is true only when every operation passes both the byte
    /// comparison and the speed threshold in AjouterVerdict.
    /// </summary>
    public static unsafe (bool ok, string rapport) ValiderTout()
    {
        var sb = new StringBuilder();
        sb.AppendLine("=== Validation automatique SIMD ===");
        sb.AppendLine($"Plateforme : {(Environment.Is64BitProcess ? "64 bits" : "32 bits")} | " +
                      $"Vector128 : {(System.Runtime.Intrinsics.Vector128.IsHardwareAccelerated ? "oui" : "non")} | " +
                      $"Sse2 : {(System.Runtime.Intrinsics.X86.Sse2.IsSupported ? "oui" : "non")} | " +
                      $"AdvSimd : {(System.Runtime.Intrinsics.Arm.AdvSimd.IsSupported ? "oui" : "non")}");
        sb.AppendLine();

        // Column headers padded to 35, 10 and 13 characters, the widths AjouterVerdict uses for
        // its rows.
        sb.AppendLine($"  {"Opération",-35} | {"Cohérence",-10} | {"Accélération",-13} | Verdict");
        sb.AppendLine($"  {new string('-', 35)} | {new string('-', 10)} | {new string('-', 13)} | {new string('-', 10)}");

        // Both counters are passed by reference to every AjouterVerdict call, which increments
        // them.
        int total = 0;
        int reussis = 0;

        // 2073600 pixels, reused as the source size for every operation, and as the byte count of
        // the final copy test.
        const int nombrePixels = 1920 * 1080;

        // BGRA32
        {
            var srcBytes = GenererPixelsBgra32(nombrePixels);
            byte[] dstS = new byte[nombrePixels * 4];
            byte[] dstV = new byte[nombrePixels * 4];
            var hSrc = GCHandle.Alloc(srcBytes, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(dstS, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(dstV, GCHandleType.Pinned);
            try
            {
                byte* pSrc = (byte*)hSrc.AddrOfPinnedObject();
                byte* pDstS = (byte*)hSca.AddrOfPinnedObject();
                byte* pDstV = (byte*)hSim.AddrOfPinnedObject();
                // Only the mean is kept from MesurerValidation; its deviation is discarded here
                // and in every block below.
                double msS = MesurerValidation(() =>
                    SpiceSimd.CopieBgra32AvecAlphaScalaire(pSrc, pDstS, nombrePixels)).ms;
                double msV = MesurerValidation(() =>
                    SpiceSimd.CopieBgra32AvecAlpha(pSrc, pDstV, nombrePixels)).ms;
                // The verdict reads both destinations after timing, so it compares the output left
                // by the last run of each routine.
                AjouterVerdict(sb, "BGRA32 alpha=255", dstS, dstV, msS, msV, ref total, ref reussis);
            }
            finally
            {
                hSrc.Free(); hSca.Free(); hSim.Free();
            }
        }

        // BGR24
        {
            // The same 16-byte padding as in MesurerBgr24. tailleSrc below must agree with it for
            // the SIMD call.
            byte[] source = GenererPixelsBgr24(nombrePixels, 16);
            int tailleSrc = nombrePixels * 3 + 16;
            byte[] dstS = new byte[nombrePixels * 4];
            byte[] dstV = new byte[nombrePixels * 4];
            var hSrc = GCHandle.Alloc(source, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(dstS, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(dstV, GCHandleType.Pinned);
            try
            {
                byte* pSrc = (byte*)hSrc.AddrOfPinnedObject();
                byte* pDstS = (byte*)hSca.AddrOfPinnedObject();
                byte* pDstV = (byte*)hSim.AddrOfPinnedObject();
                double msS = MesurerValidation(() =>
                    SpiceSimd.ExpansionBgr24VersBgra32Scalaire(pSrc, pDstS, nombrePixels)).ms;
                double msV = MesurerValidation(() =>
                    SpiceSimd.ExpansionBgr24VersBgra32(pSrc, pDstV, nombrePixels, tailleSrc)).ms;
                AjouterVerdict(sb, "BGR24 → BGRA32", dstS, dstV, msS, msV, ref total, ref reussis);
            }
            finally
            {
                hSrc.Free(); hSca.Free(); hSim.Free();
            }
        }

        // SoA RGB
        {
            byte[] canalR = GenererCanal(nombrePixels);
            byte[] canalG = GenererCanal(nombrePixels);
            byte[] canalB = GenererCanal(nombrePixels);
            byte[] dstS = new byte[nombrePixels * 4];
            byte[] dstV = new byte[nombrePixels * 4];
            var hR = GCHandle.Alloc(canalR, GCHandleType.Pinned);
            var hG = GCHandle.Alloc(canalG, GCHandleType.Pinned);
            var hB = GCHandle.Alloc(canalB, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(dstS, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(dstV, GCHandleType.Pinned);
            try
            {
                byte* pR = (byte*)hR.AddrOfPinnedObject();
                byte* pG = (byte*)hG.AddrOfPinnedObject();
                byte* pB = (byte*)hB.AddrOfPinnedObject();
                byte* pDstS = (byte*)hSca.AddrOfPinnedObject();
                byte* pDstV = (byte*)hSim.AddrOfPinnedObject();
                double msS = MesurerValidation(() =>
                    SpiceSimd.EntrelacerRgbVersBgraScalaire(pR, pG, pB, pDstS, nombrePixels)).ms;
                double msV = MesurerValidation(() =>
                    SpiceSimd.EntrelacerRgbVersBgra(pR, pG, pB, pDstV, nombrePixels)).ms;
                // Like every block here, this one is scoped in braces, so each test's arrays and
                // handles are unreachable once its finally has run.
                AjouterVerdict(sb, "SoA RGB → BGRA", dstS, dstV, msS, msV, ref total, ref reussis);
            }
            finally
            {
                hR.Free(); hG.Free(); hB.Free(); hSca.Free(); hSim.Free();
            }
        }

        // SoA RGBA
        {
            byte[] canalR = GenererCanal(nombrePixels);
            byte[] canalG = GenererCanal(nombrePixels);
            byte[] canalB = GenererCanal(nombrePixels);
            byte[] canalA = GenererCanal(nombrePixels);
            byte[] dstS = new byte[nombrePixels * 4];
            byte[] dstV = new byte[nombrePixels * 4];
            var hR = GCHandle.Alloc(canalR, GCHandleType.Pinned);
            var hG = GCHandle.Alloc(canalG, GCHandleType.Pinned);
            var hB = GCHandle.Alloc(canalB, GCHandleType.Pinned);
            var hA = GCHandle.Alloc(canalA, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(dstS, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(dstV, GCHandleType.Pinned);
            try
            {
                byte* pR = (byte*)hR.AddrOfPinnedObject();
                byte* pG = (byte*)hG.AddrOfPinnedObject();
                byte* pB = (byte*)hB.AddrOfPinnedObject();
                byte* pA = (byte*)hA.AddrOfPinnedObject();
                byte* pDstS = (byte*)hSca.AddrOfPinnedObject();
                byte* pDstV = (byte*)hSim.AddrOfPinnedObject();
                double msS = MesurerValidation(() =>
                    SpiceSimd.EntrelacerRgbaVersBgraScalaire(pR, pG, pB, pA, pDstS, nombrePixels)).ms;
                double msV = MesurerValidation(() =>
                    SpiceSimd.EntrelacerRgbaVersBgra(pR, pG, pB, pA, pDstV, nombrePixels)).ms;
                AjouterVerdict(sb, "SoA RGBA → BGRA", dstS, dstV, msS, msV, ref total, ref reussis);
            }
            finally
            {
                hR.Free(); hG.Free(); hB.Free(); hA.Free(); hSca.Free(); hSim.Free();
            }
        }

        // Gris
        {
            byte[] canal = GenererCanal(nombrePixels);
            byte[] dstS = new byte[nombrePixels * 4];
            byte[] dstV = new byte[nombrePixels * 4];
            var hSrc = GCHandle.Alloc(canal, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(dstS, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(dstV, GCHandleType.Pinned);
            try
            {
                byte* pSrc = (byte*)hSrc.AddrOfPinnedObject();
                byte* pDstS = (byte*)hSca.AddrOfPinnedObject();
                byte* pDstV = (byte*)hSim.AddrOfPinnedObject();
                double msS = MesurerValidation(() =>
                    SpiceSimd.ReplicationGrisVersBgraScalaire(pSrc, pDstS, nombrePixels)).ms;
                double msV = MesurerValidation(() =>
                    SpiceSimd.ReplicationGrisVersBgra(pSrc, pDstV, nombrePixels)).ms;
                AjouterVerdict(sb, "Gris → BGRA", dstS, dstV, msS, msV, ref total, ref reussis);
            }
            finally
            {
                hSrc.Free(); hSca.Free(); hSim.Free();
            }
        }

        // SoA RGB 5 bits
        {
            byte[] canalR = GenererCanal5Bits(nombrePixels);
            byte[] canalG = GenererCanal5Bits(nombrePixels);
            byte[] canalB = GenererCanal5Bits(nombrePixels);
            byte[] dstS = new byte[nombrePixels * 4];
            byte[] dstV = new byte[nombrePixels * 4];
            var hR = GCHandle.Alloc(canalR, GCHandleType.Pinned);
            var hG = GCHandle.Alloc(canalG, GCHandleType.Pinned);
            var hB = GCHandle.Alloc(canalB, GCHandleType.Pinned);
            var hSca = GCHandle.Alloc(dstS, GCHandleType.Pinned);
            var hSim = GCHandle.Alloc(dstV, GCHandleType.Pinned);
            try
            {
                byte* pR = (byte*)hR.AddrOfPinnedObject();
                byte* pG = (byte*)hG.AddrOfPinnedObject();
                byte* pB = (byte*)hB.AddrOfPinnedObject();
                byte* pDstS = (byte*)hSca.AddrOfPinnedObject();
                byte* pDstV = (byte*)hSim.AddrOfPinnedObject();
                double msS = MesurerValidation(() =>
                    SpiceSimd.EntrelacerRgb5VersBgraScalaire(pR, pG, pB, pDstS, nombrePixels)).ms;
                double msV = MesurerValidation(() =>
                    SpiceSimd.EntrelacerRgb5VersBgra(pR, pG, pB, pDstV, nombrePixels)).ms;
                AjouterVerdict(sb, "SoA RGB5 → BGRA", dstS, dstV, msS, msV, ref total, ref reussis);
            }
            finally
            {
                hR.Free(); hG.Free(); hB.Free(); hSca.Free(); hSim.Free();
            }
        }

        // LZ4 copie littérale
        {
            // One byte per pixel, so this copy moves 2073600 bytes, which the label rounds to "2
            // Mo".
            int taille = nombrePixels * 1;
            byte[] source = GenererCanal(taille);
            byte[] destScalaire = new byte[taille];
            byte[] destVector = new byte[taille];
            // Arrays are used directly with no pinning, as in MesurerLz4Copie.
            double msS = MesurerValidation(() =>
            {
                for (int i = 0; i < taille; i++)
                {
                    destScalaire[i] = source[i];
                }
            }).ms;
            double msV = MesurerValidation(() =>
                Buffer.BlockCopy(source, 0, destVector, 0, taille)).ms;
            // Goes through the same 1.5 speed threshold as the SIMD pairs, here applied to
            // BlockCopy against the byte loop.
            AjouterVerdict(sb, "LZ4 copie littérale (2 Mo)", destScalaire, destVector, msS, msV, ref total, ref reussis);
        }

        sb.AppendLine();
        // All seven tests must pass. With 6 of 7 passed, the result is false and the report reads
        // ÉCHEC (6/7).
        bool tousReussis = reussis == total;
        sb.AppendLine($"  Verdict global : {(tousReussis ? "RÉUSSITE" : "ÉCHEC")} ({reussis}/{total})");

        return (tousReussis, sb.ToString());
    }

    /// <summary>
    /// Same algorithm as Mesurer, with the smaller validation counts: 50 warm-up runs, then 100
    /// samples whose mean and population standard deviation are returned.
    /// </summary>
    private static (double ms, double sigma) MesurerValidation(Action action)
    {
        // Untimed runs, as in Mesurer. Their output also lands in the destination buffers.
        for (int i = 0; i < ValidationEchauffement; i++) action();

        var echantillons = new double[ValidationIterations];
        var sw = new Stopwatch();
        for (int i = 0; i < ValidationIterations; i++)
        {
            sw.Restart();
            action();
            sw.Stop();
            echantillons[i] = sw.Elapsed.TotalMilliseconds;
        }

        double moyenne = 0;
        for (int i = 0; i < echantillons.Length; i++) moyenne += echantillons[i];
        moyenne /= echantillons.Length;

        double variance = 0;
        for (int i = 0; i < echantillons.Length; i++)
        {
            double ecart = echantillons[i] - moyenne;
            variance += ecart * ecart;
        }
        variance /= echantillons.Length;

        return (moyenne, Math.Sqrt(variance));
    }

    /// <summary>
    /// Records one row of the validation table and updates the shared counters. An operation passes
    /// only if its outputs are identical and its ratio reaches 1.5.
    /// </summary>
    private static void AjouterVerdict(StringBuilder sb, string nom,
        byte[] dstScalaire, byte[] dstSimd,
        double msScalaire, double msSimd,
        ref int total, ref int reussis)
    {
        // Counted before the checks, so a failed test still adds to the denominator of the final
        // tally.
        total++;
        bool coherent = VerifierCoherence(dstScalaire, dstSimd);
        // Same ratio and 0.0001 ms floor as in the benchmark sections.
        double acceleration = msScalaire / Math.Max(msSimd, 0.0001);
        // For example, 3.0 ms against 2.5 ms gives ×1.2, which fails even with identical output;
        // 3.0 against 1.5 gives ×2.0, which passes.
        bool accelere = acceleration >= 1.5;
        bool reussi = coherent && accelere;
        if (reussi) reussis++;

        var coherenceMark = coherent ? "OK" : "DIVERGENCE";
        var verdictMark = reussi ? "RÉUSSITE" : "ÉCHEC";
        // The × sign plus the ratio padded to 12 fills the 13-character column set by the header.
        sb.AppendLine($"  {nom,-35} | {coherenceMark,-10} | ×{acceleration,-12:F1} | {verdictMark}");
    }
}
