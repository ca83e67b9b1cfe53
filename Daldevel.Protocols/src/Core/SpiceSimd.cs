/*
 * Converts rows of pixels from several source layouts into 32-bit BGRA, four bytes per pixel in
 * the destination. The source layouts are 32-bit BGRA, packed 24-bit BGR, separate R, G, B (and A)
 * planes, a single grey plane, packed 16-bit words with 5-bit channels, and 5-bit planes. Each
 * vectorised method picks a path at run time from hardware-support flags (Arm64 AdvSimd, SSE2 or
 * SSSE3 on x86, or the portable Vector128 API) and converts whole blocks of 4, 8 or 16 pixels. A
 * per-pixel loop then finishes the remaining pixels with the same formula. The "Scalaire" methods
 * do the whole row byte by byte. Nothing is shared between calls: each depends only on its
 * pointers and counts, and the caller supplies buffers holding every byte read and written.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Intrinsics;
using System.Runtime.Intrinsics.Arm;
using System.Runtime.Intrinsics.X86;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Pixel format conversions to BGRA32, using the best available instruction set
/// with scalar fallbacks.
/// </summary>
internal static class SpiceSimd
{
    /// <summary>
    /// Copies 4-byte pixels unchanged except that the fourth byte of each is forced to 255. It
    /// reads and writes 4 * nombrePixels bytes, and its vector loop uses the portable Vector128 API
    /// on any hardware.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static unsafe void CopieBgra32AvecAlpha(byte* source, byte* destination, int nombrePixels)
    {
        // OR-ing with this mask sets byte 3 of each 4-byte pixel to 0xFF and leaves the three
        // colour bytes as they are.
        var maskAlpha = Vector128.Create(
            (byte)0, (byte)0, (byte)0, (byte)0xFF,
            (byte)0, (byte)0, (byte)0, (byte)0xFF,
            (byte)0, (byte)0, (byte)0, (byte)0xFF,
            (byte)0, (byte)0, (byte)0, (byte)0xFF);

        var index = 0;
        // Rounds the count down to a multiple of 4, since one 16-byte vector holds four pixels;
        // for 10 pixels simdEnd is 8 and the tail loop handles pixels 8 and 9.
        var simdEnd = nombrePixels & ~3;
        for (; index < simdEnd; index += 4)
        {
            // Byte offset of the block; source and destination share the same 4-bytes-per-pixel
            // layout, so one offset serves both.
            var offset = index * 4;
            var vector = Vector128.Load(source + offset);
            Vector128.Store(Vector128.BitwiseOr(vector, maskAlpha), destination + offset);
        }

        // Handles the remaining 0 to 3 pixels, or the whole row when nombrePixels is below 4; a
        // zero or negative count skips both loops.
        for (; index < nombrePixels; index++)
        {
            var offset = index * 4;
            destination[offset] = source[offset];
            destination[offset + 1] = source[offset + 1];
            destination[offset + 2] = source[offset + 2];
            destination[offset + 3] = 0xFF;
        }
    }

    /// <summary>
    /// Expands packed 3-byte pixels to 4-byte pixels with alpha 255. tailleDisponible is the number
    /// of readable source bytes; it limits both the 16-byte vector loads and the per-pixel tail.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static unsafe void ExpansionBgr24VersBgra32(byte* source, byte* destination, int nombrePixels, int tailleDisponible)
    {
        // Takes source bytes 0-11 as four 3-byte pixels and places them in lanes 0-2, 4-6, 8-10
        // and 12-14. The 0x80 entries are out of range for the Arm table lookup, have the high bit
        // set for SSSE3 and exceed 15 for Vector128.Shuffle, so every path puts zero in lanes 3,
        // 7, 11 and 15 before the alpha OR.
        var shuffle = Vector128.Create(
            (byte)0, (byte)1, (byte)2, (byte)0x80,
            (byte)3, (byte)4, (byte)5, (byte)0x80,
            (byte)6, (byte)7, (byte)8, (byte)0x80,
            (byte)9, (byte)10, (byte)11, (byte)0x80);

        var maskAlpha = Vector128.Create(
            (byte)0, (byte)0, (byte)0, (byte)0xFF,
            (byte)0, (byte)0, (byte)0, (byte)0xFF,
            (byte)0, (byte)0, (byte)0, (byte)0xFF,
            (byte)0, (byte)0, (byte)0, (byte)0xFF);

        var index = 0;
        // Each vector load reads 16 bytes although only 12 are used, so the last block must start
        // far enough from the end of the readable source. safeEnd starts four pixels before the
        // end and is recomputed from tailleDisponible when that start leaves too few bytes.
        var safeEnd = nombrePixels - 4;
        if ((safeEnd + 1) * 3 + 4 > tailleDisponible)
        {
            // Example: 8 pixels with only 18 readable bytes gives 4 * 3 + 4 = 19 > 18, so safeEnd
            // becomes (18 - 16) / 3 = 0.
            safeEnd = (tailleDisponible - 16) / 3;
        }
        // Rounds down to whole 4-pixel blocks and clamps at zero. In the 18-byte example (0 + 1) &
        // ~3 is 0, so every pixel goes to the tail. With 8 pixels and 24 bytes, safeEnd stays 4
        // and simdEnd is 4: one block reading bytes 0-15. For 0 pixels, -3 & ~3 is -4, clamped to
        // 0. A 10-byte source gives safeEnd -2, also clamped to 0.
        var simdEnd = Math.Max(0, (safeEnd + 1) & ~3);

        // Each loop below advances the source by 12 bytes and the destination by 16 bytes per
        // block of four pixels.
        if (AdvSimd.Arm64.IsSupported)
        {
            for (; index < simdEnd; index += 4)
            {
                // VectorTableLookup picks bytes by the shuffle indices and yields zero for any
                // index of 16 or more, which clears each alpha lane before the OR.
                var vector = AdvSimd.Arm64.VectorTableLookup(
                    AdvSimd.LoadVector128(source + index * 3), shuffle);
                vector = AdvSimd.Or(vector, maskAlpha);
                AdvSimd.Store(destination + index * 4, vector);
            }
        }
        else if (Ssse3.IsSupported)
        {
            for (; index < simdEnd; index += 4)
            {
                var source128 = Vector128.Load(source + index * 3);
                // Ssse3.Shuffle works on signed bytes, hence the AsSByte reinterpretation; a
                // control byte with its high bit set yields zero.
                var vector = Ssse3.Shuffle(source128.AsSByte(), shuffle.AsSByte()).AsByte();
                Vector128.Store(Vector128.BitwiseOr(vector, maskAlpha), destination + index * 4);
            }
        }
        else
        {
            for (; index < simdEnd; index += 4)
            {
                // Portable path for hardware with neither feature; Vector128.Shuffle also yields
                // zero for indices outside 0-15.
                var vector = Vector128.Shuffle(Vector128.Load(source + index * 3), shuffle);
                Vector128.Store(Vector128.BitwiseOr(vector, maskAlpha), destination + index * 4);
            }
        }

        // Finishes the pixels after the last vector block. A pixel is written only when its three
        // source bytes lie within tailleDisponible. In the 18-byte example pixels 0-5 are
        // converted, and pixels 6 and 7 leave their destination bytes untouched.
        for (; index < nombrePixels; index++)
        {
            var sourceOffset = index * 3;
            var destinationOffset = index * 4;
            if (sourceOffset + 2 < tailleDisponible)
            {
                destination[destinationOffset] = source[sourceOffset];
                destination[destinationOffset + 1] = source[sourceOffset + 1];
                destination[destinationOffset + 2] = source[sourceOffset + 2];
                destination[destinationOffset + 3] = 0xFF;
            }
        }
    }

    /// <summary>
    /// Interleave 3 channels into 4 destination channels with alpha 255.
    /// </summary>
    internal static unsafe void EntrelacerRgbVersBgra(byte* sourceR, byte* sourceG, byte* sourceB, byte* destination, int nombrePixels)
    {
        // Reads nombrePixels bytes from each plane and writes 4 * nombrePixels bytes; B, G and R
        // of a pixel come from the same index in the three planes.
        var index = 0;
        // Uses blocks of 16 pixels, one 16-byte load per plane; with 20 pixels simdEnd is 16 and
        // the tail converts 4. Without SSE2 or Arm64 AdvSimd the whole row goes through the tail
        // loop.
        var simdEnd = nombrePixels & ~15;

        if (Sse2.IsSupported)
        {
            var alpha = Vector128.Create((byte)0xFF);
            for (; index < simdEnd; index += 16)
            {
                var bLigne = Vector128.Load(sourceB + index);
                var gLigne = Vector128.Load(sourceG + index);
                var rLigne = Vector128.Load(sourceR + index);

                // Byte unpacking pairs the planes: bgLow holds b0 g0 b1 g1 ... b7 g7 and raLow
                // holds r0 255 r1 255 ... r7 255. The High variants do the same for pixels 8-15.
                var bgLow = Sse2.UnpackLow(bLigne, gLigne);
                var bgHigh = Sse2.UnpackHigh(bLigne, gLigne);
                var raLow = Sse2.UnpackLow(rLigne, alpha);
                var raHigh = Sse2.UnpackHigh(rLigne, alpha);

                // Unpacking again at 16-bit width joins each BG pair with its RA pair. pixel0
                // holds b0 g0 r0 255 through b3 g3 r3 255, and pixel1 to pixel3 hold pixels 4-7,
                // 8-11 and 12-15.
                var pixel0 = Sse2.UnpackLow(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel1 = Sse2.UnpackHigh(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel2 = Sse2.UnpackLow(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();
                var pixel3 = Sse2.UnpackHigh(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();

                // The four vectors are stored back to back, 64 bytes for 16 pixels, in pixel
                // order.
                Vector128.Store(pixel0, destination + index * 4);
                Vector128.Store(pixel1, destination + index * 4 + 16);
                Vector128.Store(pixel2, destination + index * 4 + 32);
                Vector128.Store(pixel3, destination + index * 4 + 48);
            }
        }
        else if (AdvSimd.Arm64.IsSupported)
        {
            var alpha = Vector128.Create((byte)0xFF);
            for (; index < simdEnd; index += 16)
            {
                var bLigne = AdvSimd.LoadVector128(sourceB + index);
                var gLigne = AdvSimd.LoadVector128(sourceG + index);
                var rLigne = AdvSimd.LoadVector128(sourceR + index);

                // ZipLow and ZipHigh interleave the same way as the SSE2 unpacks, so this branch
                // writes the same byte layout.
                var bgLow = AdvSimd.Arm64.ZipLow(bLigne, gLigne);
                var bgHigh = AdvSimd.Arm64.ZipHigh(bLigne, gLigne);
                var raLow = AdvSimd.Arm64.ZipLow(rLigne, alpha);
                var raHigh = AdvSimd.Arm64.ZipHigh(rLigne, alpha);

                var pixel0 = AdvSimd.Arm64.ZipLow(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel1 = AdvSimd.Arm64.ZipHigh(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel2 = AdvSimd.Arm64.ZipLow(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();
                var pixel3 = AdvSimd.Arm64.ZipHigh(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();

                AdvSimd.Store(destination + index * 4, pixel0);
                AdvSimd.Store(destination + index * 4 + 16, pixel1);
                AdvSimd.Store(destination + index * 4 + 32, pixel2);
                AdvSimd.Store(destination + index * 4 + 48, pixel3);
            }
        }

        // Converts the pixels left after the last 16-pixel block, or all of them when no vector
        // branch ran.
        for (; index < nombrePixels; index++)
        {
            var offset = index * 4;
            destination[offset] = sourceB[index];
            destination[offset + 1] = sourceG[index];
            destination[offset + 2] = sourceR[index];
            destination[offset + 3] = 0xFF;
        }
    }

    /// <summary>
    /// Like EntrelacerRgbVersBgra(), but the alpha is a dynamic buffer
    /// </summary>
    internal static unsafe void EntrelacerRgbaVersBgra(byte* sourceR, byte* sourceG, byte* sourceB, byte* sourceA, byte* destination, int nombrePixels)
    {
        // Uses the same block structure as the three-plane version, reading a fourth plane of
        // nombrePixels bytes for alpha instead of a constant.
        var index = 0;
        var simdEnd = nombrePixels & ~15;

        if (Sse2.IsSupported)
        {
            for (; index < simdEnd; index += 16)
            {
                var bLigne = Vector128.Load(sourceB + index);
                var gLigne = Vector128.Load(sourceG + index);
                var rLigne = Vector128.Load(sourceR + index);
                var aLigne = Vector128.Load(sourceA + index);

                var bgLow = Sse2.UnpackLow(bLigne, gLigne);
                var bgHigh = Sse2.UnpackHigh(bLigne, gLigne);
                // The alpha plane takes the place of the constant 255, so each pixel's fourth byte
                // comes from sourceA at the same index.
                var raLow = Sse2.UnpackLow(rLigne, aLigne);
                var raHigh = Sse2.UnpackHigh(rLigne, aLigne);

                var pixel0 = Sse2.UnpackLow(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel1 = Sse2.UnpackHigh(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel2 = Sse2.UnpackLow(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();
                var pixel3 = Sse2.UnpackHigh(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();

                Vector128.Store(pixel0, destination + index * 4);
                Vector128.Store(pixel1, destination + index * 4 + 16);
                Vector128.Store(pixel2, destination + index * 4 + 32);
                Vector128.Store(pixel3, destination + index * 4 + 48);
            }
        }
        else if (AdvSimd.Arm64.IsSupported)
        {
            for (; index < simdEnd; index += 16)
            {
                var bLigne = AdvSimd.LoadVector128(sourceB + index);
                var gLigne = AdvSimd.LoadVector128(sourceG + index);
                var rLigne = AdvSimd.LoadVector128(sourceR + index);
                var aLigne = AdvSimd.LoadVector128(sourceA + index);

                var bgLow = AdvSimd.Arm64.ZipLow(bLigne, gLigne);
                var bgHigh = AdvSimd.Arm64.ZipHigh(bLigne, gLigne);
                // Same pairing as the SSE2 branch: red with the alpha plane, then 16-bit zips to
                // form B, G, R, A pixels.
                var raLow = AdvSimd.Arm64.ZipLow(rLigne, aLigne);
                var raHigh = AdvSimd.Arm64.ZipHigh(rLigne, aLigne);

                var pixel0 = AdvSimd.Arm64.ZipLow(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel1 = AdvSimd.Arm64.ZipHigh(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel2 = AdvSimd.Arm64.ZipLow(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();
                var pixel3 = AdvSimd.Arm64.ZipHigh(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();

                AdvSimd.Store(destination + index * 4, pixel0);
                AdvSimd.Store(destination + index * 4 + 16, pixel1);
                AdvSimd.Store(destination + index * 4 + 32, pixel2);
                AdvSimd.Store(destination + index * 4 + 48, pixel3);
            }
        }

        // The tail copies alpha from sourceA as well, so every pixel matches the vector layout.
        for (; index < nombrePixels; index++)
        {
            var offset = index * 4;
            destination[offset] = sourceB[index];
            destination[offset + 1] = sourceG[index];
            destination[offset + 2] = sourceR[index];
            destination[offset + 3] = sourceA[index];
        }
    }

    /// <summary>
    /// Writes each grey byte to the B, G and R positions of a 4-byte pixel with alpha 255. The Arm
    /// path works in 16-pixel blocks, the SSSE3 and portable paths in 4-pixel blocks.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static unsafe void ReplicationGrisVersBgra(byte* sourceGris, byte* destination, int nombrePixels)
    {
        var index = 0;

        if (AdvSimd.Arm64.IsSupported)
        {
            var alpha = Vector128.Create((byte)0xFF);
            var simdEnd = nombrePixels & ~15;
            for (; index < simdEnd; index += 16)
            {
                var gris = AdvSimd.LoadVector128(sourceGris + index);
                // Zipping grey with itself gives g0 g0 g1 g1 ..., and zipping it with alpha gives
                // g0 255 g1 255 ...; the 16-bit zips below join these into g0 g0 g0 255 per pixel.
                var low = AdvSimd.Arm64.ZipLow(gris, gris);
                var high = AdvSimd.Arm64.ZipHigh(gris, gris);
                var laLow = AdvSimd.Arm64.ZipLow(gris, alpha);
                var laHigh = AdvSimd.Arm64.ZipHigh(gris, alpha);

                var pixel0 = AdvSimd.Arm64.ZipLow(low.AsInt16(), laLow.AsInt16()).AsByte();
                var pixel1 = AdvSimd.Arm64.ZipHigh(low.AsInt16(), laLow.AsInt16()).AsByte();
                var pixel2 = AdvSimd.Arm64.ZipLow(high.AsInt16(), laHigh.AsInt16()).AsByte();
                var pixel3 = AdvSimd.Arm64.ZipHigh(high.AsInt16(), laHigh.AsInt16()).AsByte();

                AdvSimd.Store(destination + index * 4, pixel0);
                AdvSimd.Store(destination + index * 4 + 16, pixel1);
                AdvSimd.Store(destination + index * 4 + 32, pixel2);
                AdvSimd.Store(destination + index * 4 + 48, pixel3);
            }
        }
        else if (Ssse3.IsSupported)
        {
            // Index i in lanes 4i to 4i+2 copies grey byte i three times; 0x80 zeroes lane 4i+3 so
            // the OR below sets it to 255.
            var shuffle = Vector128.Create(
                (byte)0, (byte)0, (byte)0, (byte)0x80,
                (byte)1, (byte)1, (byte)1, (byte)0x80,
                (byte)2, (byte)2, (byte)2, (byte)0x80,
                (byte)3, (byte)3, (byte)3, (byte)0x80);
            var maskAlpha = Vector128.Create(
                (byte)0, (byte)0, (byte)0, (byte)0xFF,
                (byte)0, (byte)0, (byte)0, (byte)0xFF,
                (byte)0, (byte)0, (byte)0, (byte)0xFF,
                (byte)0, (byte)0, (byte)0, (byte)0xFF);

            var simdEnd = nombrePixels & ~3;
            for (; index < simdEnd; index += 4)
            {
                // Only four grey bytes are needed per block, so they are read as one 32-bit value
                // into the low lane instead of a 16-byte load.
                var source4 = Vector128.CreateScalar(*(uint*)(sourceGris + index));
                var vector = Ssse3.Shuffle(source4.AsSByte(), shuffle.AsSByte()).AsByte();
                Vector128.Store(Vector128.BitwiseOr(vector, maskAlpha), destination + index * 4);
            }
        }
        else
        {
            var shuffle = Vector128.Create(
                (byte)0, (byte)0, (byte)0, (byte)0x80,
                (byte)1, (byte)1, (byte)1, (byte)0x80,
                (byte)2, (byte)2, (byte)2, (byte)0x80,
                (byte)3, (byte)3, (byte)3, (byte)0x80);
            var maskAlpha = Vector128.Create(
                (byte)0, (byte)0, (byte)0, (byte)0xFF,
                (byte)0, (byte)0, (byte)0, (byte)0xFF,
                (byte)0, (byte)0, (byte)0, (byte)0xFF,
                (byte)0, (byte)0, (byte)0, (byte)0xFF);
            var simdEnd = nombrePixels & ~3;
            for (; index < simdEnd; index += 4)
            {
                // Vector128.Create(uint) broadcasts the value to all four lanes; the shuffle only
                // uses indices 0-3, and Vector128.Shuffle gives zero for the 0x80 entries.
                var source4 = Vector128.Create(*(uint*)(sourceGris + index));
                var vector = Vector128.Shuffle(source4.AsByte(), shuffle);
                Vector128.Store(Vector128.BitwiseOr(vector, maskAlpha), destination + index * 4);
            }
        }

        // Tail
        for (; index < nombrePixels; index++)
        {
            // Converts the pixels left after the last block: up to 15 on the Arm path, up to 3 on
            // the others.
            var valeur = sourceGris[index];
            var offset = index * 4;
            destination[offset] = valeur;
            destination[offset + 1] = valeur;
            destination[offset + 2] = valeur;
            destination[offset + 3] = 0xFF;
        }
    }

    /// <summary>
    /// 16-bit RGB (XRGB1555) to BGRA32. Each pixel is little-endian, with bits 0-4 being
    /// the blue channel, bits 5-9 being green, and 10-14 being red. Each channel is converted
    /// to 8 bits, and we also set the alpha channel at this time.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static unsafe void ExpansionRgb16VersBgra32(byte* source, byte* destination, int nombrePixels)
    {
        // Reads 2 * nombrePixels source bytes as 16-bit words in native byte order and writes 4 *
        // nombrePixels bytes; bit 15 of each word is masked away.
        var index = 0;

        if (Sse2.IsSupported)
        {
            var mask31 = Vector128.Create((ushort)0x001F);
            var zero = Vector128<short>.Zero;
            // SSE2 works in blocks of 8 pixels, one 16-byte load of eight words; other hardware
            // sends every pixel through the tail loop.
            var simdEnd = nombrePixels & ~7;

            for (; index < simdEnd; index += 8)
            {
                var words = Sse2.LoadVector128((ushort*)(source + index * 2));

                // Each channel is isolated as a 5-bit value 0-31 in its own 16-bit lane.
                var bLow4 = Sse2.And(words, mask31);
                var gLow5 = Sse2.And(Sse2.ShiftRightLogical(words, 5), mask31);
                var rLow5 = Sse2.And(Sse2.ShiftRightLogical(words, 10), mask31);

                // v << 3 | v >> 2 spreads 0-31 over 0-255 by copying the top three bits into the
                // freed low bits. 31 gives 248 | 7 = 255, 16 gives 128 | 4 = 132, and 0 stays 0.
                var blue8 = Sse2.Or(Sse2.ShiftLeftLogical(bLow4, 3), Sse2.ShiftRightLogical(bLow4, 2));
                var green8 = Sse2.Or(Sse2.ShiftLeftLogical(gLow5, 3), Sse2.ShiftRightLogical(gLow5, 2));
                var red8 = Sse2.Or(Sse2.ShiftLeftLogical(rLow5, 3), Sse2.ShiftRightLogical(rLow5, 2));

                // The results fit in a byte, so the saturating pack only narrows the eight lanes
                // into bytes 0-7. Bytes 8-15 come from the zero vector and are never used.
                var bytesBleus = Sse2.PackUnsignedSaturate(blue8.AsInt16(), zero);
                var bytesVerts = Sse2.PackUnsignedSaturate(green8.AsInt16(), zero);
                var bytesRouges = Sse2.PackUnsignedSaturate(red8.AsInt16(), zero);

                var maskAlpha = Vector128.Create((byte)0xFF);
                // Only the low unpacks are needed because each channel vector holds eight valid
                // bytes: bg holds b0 g0 ... b7 g7 and ra holds r0 255 ... r7 255.
                var bg = Sse2.UnpackLow(bytesBleus, bytesVerts);
                var ra = Sse2.UnpackLow(bytesRouges, maskAlpha);

                // The 16-bit unpacks yield pixels 0-3 and 4-7, stored as 32 bytes.
                var pixel0 = Sse2.UnpackLow(bg.AsInt16(), ra.AsInt16()).AsByte();
                var pixel1 = Sse2.UnpackHigh(bg.AsInt16(), ra.AsInt16()).AsByte();

                Vector128.Store(pixel0, destination + index * 4);
                Vector128.Store(pixel1, destination + index * 4 + 16);
            }
        }

        for (; index < nombrePixels; index++)
        {
            // Example: word 0x7FFF gives 31 in each channel and a white pixel; 0x0421 gives 1 in
            // each channel, expanded to 8.
            var word = *(ushort*)(source + index * 2);
            var bleu16 = (byte)(word & 0x1F);
            var vert16 = (byte)((word >> 5) & 0x1F);
            var rouge16 = (byte)((word >> 10) & 0x1F);

            var offset = index * 4;
            destination[offset] = (byte)((bleu16 << 3) | (bleu16 >> 2));
            destination[offset + 1] = (byte)((vert16 << 3) | (vert16 >> 2));
            destination[offset + 2] = (byte)((rouge16 << 3) | (rouge16 >> 2));
            destination[offset + 3] = 0xFF;
        }
    }

    /// <summary>
    /// Three channel 5 bit planes to 32 bits 4 channel interleave. Each channel is expanded
    /// back to 8 bits by filling the 3 low bits from its top bits, and alpha is set to 255.
    /// </summary>
    internal static unsafe void EntrelacerRgb5VersBgra(byte* sourceR, byte* sourceG, byte* sourceB, byte* destination, int nombrePixels)
    {
        // Each plane holds one byte per pixel, treated by the expansion formula as a value 0-31.
        // The write order is B, G, R, then alpha 255, as in the eight-bit interleave.
        var index = 0;
        var simdEnd = nombrePixels & ~15;

        if (AdvSimd.Arm64.IsSupported)
        {
            var alpha = Vector128.Create((byte)0xFF);
            for (; index < simdEnd; index += 16)
            {
                // AdvSimd shifts here act on 8-bit lanes, so v << 3 keeps only its low 8 bits; for
                // values 0-31 nothing is lost.
                var rLow5 = AdvSimd.LoadVector128(sourceR + index);
                var gLow5 = AdvSimd.LoadVector128(sourceG + index);
                var bLow5 = AdvSimd.LoadVector128(sourceB + index);

                // Expand 5-bit to 8-bit using ×8 + top-3-bits fill.
                var red8 = AdvSimd.Or(AdvSimd.ShiftLeftLogical(rLow5, 3), AdvSimd.ShiftRightLogical(rLow5, 2));
                var green8 = AdvSimd.Or(AdvSimd.ShiftLeftLogical(gLow5, 3), AdvSimd.ShiftRightLogical(gLow5, 2));
                var blue8 = AdvSimd.Or(AdvSimd.ShiftLeftLogical(bLow5, 3), AdvSimd.ShiftRightLogical(bLow5, 2));

                // Interleave as B, G, R, A.
                var bgLow = AdvSimd.Arm64.ZipLow(blue8, green8);
                var bgHigh = AdvSimd.Arm64.ZipHigh(blue8, green8);
                var raLow = AdvSimd.Arm64.ZipLow(red8, alpha);
                var raHigh = AdvSimd.Arm64.ZipHigh(red8, alpha);

                var pixel0 = AdvSimd.Arm64.ZipLow(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel1 = AdvSimd.Arm64.ZipHigh(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel2 = AdvSimd.Arm64.ZipLow(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();
                var pixel3 = AdvSimd.Arm64.ZipHigh(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();

                AdvSimd.Store(destination + index * 4, pixel0);
                AdvSimd.Store(destination + index * 4 + 16, pixel1);
                AdvSimd.Store(destination + index * 4 + 32, pixel2);
                AdvSimd.Store(destination + index * 4 + 48, pixel3);
            }
        }
        else if (Sse2.IsSupported)
        {
            // SSE2 has no 8-bit shift, so each channel goes through ExpanderCanal5Sse2, which
            // works in 16-bit lanes and packs back to bytes.
            var alpha = Vector128.Create((byte)0xFF);
            var zero = Vector128<byte>.Zero;
            for (; index < simdEnd; index += 16)
            {
                var rLow5 = Vector128.Load(sourceR + index);
                var gLow5 = Vector128.Load(sourceG + index);
                var bLow5 = Vector128.Load(sourceB + index);

                // Expand 5 bit channels to 8 bit by multiplying by 8 and filling the
                // low 3 bits from the top 3. Emulating the multiply with shifts and ors.
                var red8 = ExpanderCanal5Sse2(rLow5, zero);
                var green8 = ExpanderCanal5Sse2(gLow5, zero);
                var blue8 = ExpanderCanal5Sse2(bLow5, zero);

                // Interleave, as expected by destination, as B, G, R, A.
                var bgLow = Sse2.UnpackLow(blue8, green8);
                var bgHigh = Sse2.UnpackHigh(blue8, green8);
                var raLow = Sse2.UnpackLow(red8, alpha);
                var raHigh = Sse2.UnpackHigh(red8, alpha);

                var pixel0 = Sse2.UnpackLow(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel1 = Sse2.UnpackHigh(bgLow.AsInt16(), raLow.AsInt16()).AsByte();
                var pixel2 = Sse2.UnpackLow(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();
                var pixel3 = Sse2.UnpackHigh(bgHigh.AsInt16(), raHigh.AsInt16()).AsByte();

                Vector128.Store(pixel0, destination + index * 4);
                Vector128.Store(pixel1, destination + index * 4 + 16);
                Vector128.Store(pixel2, destination + index * 4 + 32);
                Vector128.Store(pixel3, destination + index * 4 + 48);
            }
        }

        // Uses the same formula in int arithmetic, truncated to a byte by the cast, for pixels
        // after the last 16-pixel block.
        for (; index < nombrePixels; index++)
        {
            var rouge5 = sourceR[index];
            var vert5 = sourceG[index];
            var bleu5 = sourceB[index];
            var offset = index * 4;
            destination[offset] = (byte)((bleu5 << 3) | (bleu5 >> 2));
            destination[offset + 1] = (byte)((vert5 << 3) | (vert5 >> 2));
            destination[offset + 2] = (byte)((rouge5 << 3) | (rouge5 >> 2));
            destination[offset + 3] = 0xFF;
        }
    }

    /// <summary>
    /// Widens 16 bytes into two vectors of eight 16-bit lanes by unpacking with zeros and applies v
    /// &lt;&lt; 3 | v &gt;&gt; 2 to each. It then packs them back into 16 bytes in the original
    /// order; a result above 255 saturates to 255 in the pack.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static Vector128<byte> ExpanderCanal5Sse2(Vector128<byte> canal, Vector128<byte> zeros)
    {
        // Bytes 0-7 become the low eight ushort lanes, each zero-extended by the zeros vector.
        var canal16 = Vector128.AsUInt16(Sse2.UnpackLow(canal, zeros));
        var decalage3 = Sse2.ShiftLeftLogical(canal16, 3);
        var remplissage = Sse2.ShiftRightLogical(canal16, 2);
        var dilate = Sse2.Or(decalage3, remplissage);

        var canal16Haut = Vector128.AsUInt16(Sse2.UnpackHigh(canal, zeros));
        var decalage3Haut = Sse2.ShiftLeftLogical(canal16Haut, 3);
        var remplissageHaut = Sse2.ShiftRightLogical(canal16Haut, 2);
        var dilateHaut = Sse2.Or(decalage3Haut, remplissageHaut);

        // The pack places the low half in bytes 0-7 and the high half in bytes 8-15, restoring
        // lane order.
        return Sse2.PackUnsignedSaturate(dilate.AsInt16(), dilateHaut.AsInt16());
    }

    // Scalar fallbacks
    internal static unsafe void CopieBgra32AvecAlphaScalaire(byte* source, byte* destination, int nombrePixels)
    {
        // Byte-by-byte counterpart of CopieBgra32AvecAlpha, giving the same output as its tail
        // loop.
        for (int index = 0; index < nombrePixels; index++)
        {
            var offset = index * 4;
            destination[offset] = source[offset];
            destination[offset + 1] = source[offset + 1];
            destination[offset + 2] = source[offset + 2];
            destination[offset + 3] = 0xFF;
        }
    }

    internal static unsafe void ExpansionBgr24VersBgra32Scalaire(byte* source, byte* destination, int nombrePixels)
    {
        // Unlike ExpansionBgr24VersBgra32 this takes no source size and reads all 3 * nombrePixels
        // bytes.
        for (int index = 0; index < nombrePixels; index++)
        {
            var sourceOffset = index * 3;
            var destinationOffset = index * 4;
            destination[destinationOffset] = source[sourceOffset];
            destination[destinationOffset + 1] = source[sourceOffset + 1];
            destination[destinationOffset + 2] = source[sourceOffset + 2];
            destination[destinationOffset + 3] = 0xFF;
        }
    }

    internal static unsafe void EntrelacerRgbVersBgraScalaire(byte* sourceR, byte* sourceG, byte* sourceB, byte* destination, int nombrePixels)
    {
        // Uses the same per-pixel mapping as the tail of EntrelacerRgbVersBgra: B, G, R from the
        // planes, alpha 255.
        for (int index = 0; index < nombrePixels; index++)
        {
            var offset = index * 4;
            destination[offset] = sourceB[index];
            destination[offset + 1] = sourceG[index];
            destination[offset + 2] = sourceR[index];
            destination[offset + 3] = 0xFF;
        }
    }

    internal static unsafe void EntrelacerRgbaVersBgraScalaire(byte* sourceR, byte* sourceG, byte* sourceB, byte* sourceA, byte* destination, int nombrePixels)
    {
        // Alpha comes from sourceA, as in the tail of EntrelacerRgbaVersBgra.
        for (int index = 0; index < nombrePixels; index++)
        {
            var offset = index * 4;
            destination[offset] = sourceB[index];
            destination[offset + 1] = sourceG[index];
            destination[offset + 2] = sourceR[index];
            destination[offset + 3] = sourceA[index];
        }
    }

    internal static unsafe void ReplicationGrisVersBgraScalaire(byte* sourceGris, byte* destination, int nombrePixels)
    {
        // Replicates each grey byte into B, G and R with alpha 255, as in the tail of
        // ReplicationGrisVersBgra.
        for (int index = 0; index < nombrePixels; index++)
        {
            var value = sourceGris[index];
            var offset = index * 4;
            destination[offset] = value;
            destination[offset + 1] = value;
            destination[offset + 2] = value;
            destination[offset + 3] = 0xFF;
        }
    }

    internal static unsafe void ExpansionRgb16VersBgra32Scalaire(byte* source, byte* destination, int nombrePixels)
    {
        for (int index = 0; index < nombrePixels; index++)
        {
            // Uses the same bit extraction and 5-to-8 expansion as the tail of
            // ExpansionRgb16VersBgra32; the word is read in native byte order.
            var word = *(ushort*)(source + index * 2);
            var bleu16 = (byte)(word & 0x1F);
            var vert16 = (byte)((word >> 5) & 0x1F);
            var rouge16 = (byte)((word >> 10) & 0x1F);
            var offset = index * 4;
            destination[offset] = (byte)((bleu16 << 3) | (bleu16 >> 2));
            destination[offset + 1] = (byte)((vert16 << 3) | (vert16 >> 2));
            destination[offset + 2] = (byte)((rouge16 << 3) | (rouge16 >> 2));
            destination[offset + 3] = 0xFF;
        }
    }

    internal static unsafe void EntrelacerRgb5VersBgraScalaire(byte* sourceR, byte* sourceG, byte* sourceB, byte* destination, int nombrePixels)
    {
        for (int index = 0; index < nombrePixels; index++)
        {
            // Same per-pixel formula as the tail of EntrelacerRgb5VersBgra; the shifts happen on
            // int and the byte cast keeps the low 8 bits.
            var rouge5 = sourceR[index];
            var vert5 = sourceG[index];
            var bleu5 = sourceB[index];
            var offset = index * 4;
            destination[offset] = (byte)((bleu5 << 3) | (bleu5 >> 2));
            destination[offset + 1] = (byte)((vert5 << 3) | (vert5 >> 2));
            destination[offset + 2] = (byte)((rouge5 << 3) | (rouge5 >> 2));
            destination[offset + 3] = 0xFF;
        }
    }
}
