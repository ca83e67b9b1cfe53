/*
 * Decodes a PdfStream's raw content by applying its /Filter chain in order. Flate, under its full
 * or short name, is the only filter handled; any other name throws. Flate output may then be
 * undone from a TIFF or PNG predictor described by /DecodeParms. The raw bytes are copied out of
 * the source buffer first, so decoding never changes the source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

internal static class StreamDecoder
{
    private const int ChunkSize = 65536;

    public static byte[] DecodeStream(ReadOnlyMemory<byte> data, PdfStream stream)
    {
        // Copies only the half-open content range that ParseIndirectObject recorded.
        var content = data[stream.ContentStart..stream.StreamEnd].ToArray();   // copy only the raw content
        var filters = GetNames(stream.Dict.Get("Filter"));
        var decodeParms = stream.Dict.Get("DecodeParms");
        // Only the first parameter dictionary is used, and it is passed to every filter in the
        // chain; an empty array or a non-dictionary element gives null, meaning no predictor.
        var firstParms = decodeParms switch
        { PdfArray parmsArray => parmsArray.Items.Count > 0 ? parmsArray.Items[0] as PdfDictionary : null, PdfDictionary parmsDictionary => parmsDictionary, _ => null };
        // A stream without /Filter yields no names and its raw bytes are returned unchanged.
        foreach (var filter in filters)
        {
            if (filter is "FlateDecode" or "Fl")
            { content = Flate(content, firstParms); }
            else
            { throw new PdfException2("Stream filter /" + filter + " is not supported here"); }
        }
        return content;
    }

    /// <summary>
    /// A single name gives one entry and array entries that are not names are skipped; any other
    /// kind of value, such as a reference, gives an empty list.
    /// </summary>
    private static List<string> GetNames(PdfObject o)
    {
        var names = new List<string>();
        switch (o)
        {
            case null: break;
            case PdfName n: names.Add(n.Value); break;
            case PdfArray a:
                foreach (var e in a.Items)
                    if (e is PdfName n) names.Add(n.Value);
                break;
        }
        return names;
    }

    private static byte[] Flate(byte[] data, PdfDictionary decodeParms)
    {
        using var input = new MemoryStream(data);
        // ZLibStream expects the zlib header and checksum around the deflate data.
        using var zlib = new ZLibStream(input, CompressionMode.Decompress);
        using var output = new MemoryStream();
        var buffer = new byte[ChunkSize];
        int count;
        while ((count = zlib.Read(buffer, 0, buffer.Length)) > 0)
        {
            // Checked before each write, so decoded output larger than 64 MiB throws instead of
            // growing without bound.
            if (output.Length + count > 64L * 1024 * 1024) throw new PdfException2("Stream too large to decode");
            output.Write(buffer, 0, count);
        }
        return Predictor(output.ToArray(), decodeParms);
    }

    private static byte[] Predictor(byte[] data, PdfDictionary decodeParms)
    {
        // A missing or ≤ 1 /Predictor means none; 2 is the TIFF predictor and any larger value
        // takes the PNG path.
        int pred = (int)((decodeParms?.Get("Predictor") as PdfInteger)?.Value ?? 1);
        if (pred <= 1) return data;
        long colorsValue = Math.Max(1L, (decodeParms?.Get("Colors") as PdfInteger)?.Value ?? 1);
        int bpc = (int)((decodeParms?.Get("BitsPerComponent") as PdfInteger)?.Value ?? 8);
        long columnsValue = (decodeParms?.Get("Columns") as PdfInteger)?.Value ?? 1;
        // Only 8 bits per component is handled, so one pixel is exactly Colors bytes.
        if (bpc != 8) throw new PdfException2($"Predictor with {bpc} bits per component is not supported here");
        if (columnsValue < 1) throw new PdfException2($"Invalid predictor /Columns value {columnsValue}");
        // Returns early when a single row of pixels would exceed the data; this also keeps the int
        // casts below from overflowing.
        if (colorsValue > data.Length || columnsValue > data.Length || colorsValue * columnsValue > data.Length)
            return pred == 2 ? data : Array.Empty<byte>(); // not even one complete row
        int bpp = (int)colorsValue;            // bytes per pixel
        int rowBytes = (int)columnsValue * bpp;
        if (pred == 2)              // TIFF sub-row predictor
        {
            // TIFF: each byte adds the byte one pixel to its left in the same row. With Colors 1,
            // [5,1,1] becomes [5,6,7]. A trailing partial row is left as it is.
            for (int row = 0; row + rowBytes <= data.Length; row += rowBytes)
                for (int i = bpp; i < rowBytes; i++)
                    data[row + i] = (byte)(data[row + i] + data[row + i - bpp]);
            return data;
        }
        // Each PNG row is one filter-type byte plus rowBytes of data, and an incomplete last row
        // is dropped. With Columns 4 and Colors 1, 12 bytes give 2 rows and 8 output bytes.
        int rows = data.Length / (rowBytes + 1);
        var outB = new byte[rows * rowBytes];
        // Starts as zeros, so the first row's "up" values are 0.
        var prev = new byte[rowBytes];
        for (int row = 0; row < rows; row++)
        {
            int off = row * (rowBytes + 1);
            byte filterType = data[off];
            int outOff = row * rowBytes;
            for (int k = 0; k < rowBytes; k++)
            {
                int x = outOff + k;
                // Left and upper-left are 0 for the first pixel of each row.
                byte left = k >= bpp ? outB[x - bpp] : (byte)0;
                byte upperLeft = k >= bpp ? prev[k - bpp] : (byte)0;
                // Sums wrap modulo 256 through the byte cast, and the average type halves left +
                // up with integer division.
                byte cur = (byte)(filterType switch
                {
                    0 => data[off + 1 + k],
                    1 => data[off + 1 + k] + left,
                    2 => data[off + 1 + k] + prev[k],
                    3 => data[off + 1 + k] + (left + prev[k]) / 2,
                    4 => PaethPredictor(left, prev[k], upperLeft) + data[off + 1 + k],
                    _ => throw new PdfException2($"Unknown PNG predictor row type {filterType}"),
                });
                outB[x] = cur;
            }
            // The decoded row, not the filtered one, becomes the "up" row for the next row.
            Array.Copy(outB, outOff, prev, 0, rowBytes);
        }
        return outB;
    }

    /// <summary>
    /// Picks whichever of left, up or upper-left is closest to left + up − upper-left, with ties
    /// going to left and then up. With a=10, b=20, c=15: p=15, the distances are 5, 5 and 0, so c
    /// is returned.
    /// </summary>
    private static byte PaethPredictor(byte a, byte b, byte c)
    {
        int p = a + b - c;
        int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
        if (pa <= pb && pa <= pc) return a;
        if (pb <= pc) return b;
        return c;
    }
}
