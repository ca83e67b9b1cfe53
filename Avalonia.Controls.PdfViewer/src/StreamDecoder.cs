using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

internal static class StreamDecoder
{
    private const int ChunkSize = 65536;

    public static byte[] DecodeStream(ReadOnlyMemory<byte> d, PdfStream s)
    {
        // The raw content is copied so decoding never modifies the source buffer.
        var r = d[s.ContentStart..s.StreamEnd].ToArray();   // copy only the raw content
        var c = GetNames(s.Dict.Get("Filter"));
        var p = s.Dict.Get("DecodeParms");
        var firstParms = p switch
        { PdfArray x => x.Items.Count > 0 ? x.Items[0] as PdfDictionary : null, PdfDictionary x2 => x2, _ => null };
        foreach (var filter in c)
        {
            if (filter is "FlateDecode" or "Fl")
            { r = Flate(r, firstParms); }
            else
            { throw new PdfException2("Stream filter /" + filter + " is not supported here"); }
        }
        return r;
    }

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

    private static byte[] Flate(byte[] d, PdfDictionary f)
    {
        using var i = new MemoryStream(d);
        using var z = new ZLibStream(i, CompressionMode.Decompress);
        using var o = new MemoryStream();
        var b = new byte[ChunkSize];
        int r;
        while ((r = z.Read(b, 0, b.Length)) > 0)
        {
            // Decoded output is capped at 64 MiB to bound memory for highly compressed input.
            if (o.Length + r > 64L * 1024 * 1024) throw new PdfException2("Stream too large to decode");
            o.Write(b, 0, r);
        }
        return Predictor(o.ToArray(), f);
    }

    private static byte[] Predictor(byte[] d, PdfDictionary p)
    {
        int pred = (int)((p?.Get("Predictor") as PdfInteger)?.Value ?? 1);
        if (pred <= 1) return d;
        long colorsValue = Math.Max(1L, (p?.Get("Colors") as PdfInteger)?.Value ?? 1);
        int bpc = (int)((p?.Get("BitsPerComponent") as PdfInteger)?.Value ?? 8);
        long columnsValue = (p?.Get("Columns") as PdfInteger)?.Value ?? 1;
        if (bpc != 8) throw new PdfException2($"Predictor with {bpc} bits per component is not supported here");
        if (columnsValue < 1) throw new PdfException2($"Invalid predictor /Columns value {columnsValue}");
        // Data shorter than one row returns the bytes unchanged for TIFF and an empty result for
        // PNG.
        if (colorsValue > d.Length || columnsValue > d.Length || colorsValue * columnsValue > d.Length)
            return pred == 2 ? d : Array.Empty<byte>(); // not even one complete row
        int bpp = (int)colorsValue;            // bytes per pixel
        int rowBytes = (int)columnsValue * bpp;
        if (pred == 2)              // TIFF sub-row predictor
        {
            // TIFF prediction adds each byte to the one a pixel to its left; a trailing partial
            // row is left as is.
            for (int r = 0; r + rowBytes <= d.Length; r += rowBytes)
                for (int i = bpp; i < rowBytes; i++)
                    d[r + i] = (byte)(d[r + i] + d[r + i - bpp]);
            return d;
        }
        // Each PNG row carries one filter-type byte; a trailing partial row is dropped, e.g. 25
        // bytes with 4-byte rows gives 5 rows.
        int rows = d.Length / (rowBytes + 1);
        var outB = new byte[rows * rowBytes];
        var prev = new byte[rowBytes];
        for (int r = 0; r < rows; r++)
        {
            int off = r * (rowBytes + 1);
            byte pos = d[off];
            int outOff = r * rowBytes;
            for (int k = 0; k < rowBytes; k++)
            {
                int x = outOff + k;
                byte a = k >= bpp ? outB[x - bpp] : (byte)0;
                // Before the first pixel, the left and upper-left neighbours count as zero.
                byte c = k >= bpp ? prev[k - bpp] : (byte)0;
                byte cur = (byte)(pos switch
                {
                    0 => d[off + 1 + k],
                    1 => d[off + 1 + k] + a,
                    2 => d[off + 1 + k] + prev[k],
                    3 => d[off + 1 + k] + (a + prev[k]) / 2,
                    4 => PaethPredictor(a, prev[k], c) + d[off + 1 + k],
                    _ => throw new PdfException2($"Unknown PNG predictor row type {pos}"),
                });
                outB[x] = cur;
            }
            // The decoded row becomes the upper row for the next one; the first row sees all
            // zeros.
            Array.Copy(outB, outOff, prev, 0, rowBytes);
        }
        return outB;
    }

    private static byte PaethPredictor(byte a, byte b, byte c)
    {
        // Ties prefer a, then b, then c, as the PNG Paeth filter requires.
        int p = a + b - c;
        int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
        if (pa <= pb && pa <= pc) return a;
        if (pb <= pc) return b;
        return c;
    }
}
