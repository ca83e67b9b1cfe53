using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;

namespace Daldevel.Protocols.Core;

internal class SpiceStreamChannel
{
    private readonly Spice spice;
    private readonly SpiceCodecs codecs;

    private readonly Dictionary<uint, SpiceStream> streams = new();

    internal SpiceStreamChannel(Spice spice, SpiceCodecs codecs)
    {
        this.spice = spice;
        this.codecs = codecs;
    }

    // SpiceMsgDisplayStreamCreate (serveur vers client)
    internal void ProcessStreamCreate(ReadOnlySpan<byte> data)
    {
        // SpiceMsgDisplayStreamCreate = 56 octets, Pack(2) n'ajoute pas de padding ici.
        if (data.Length < 56)
        {
            return;
        }

        int offset = 0;
        // Fields are read in wire order; each read advances offset by its size, so the rect starts
        // at byte 40 and ends at byte 56.
        uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data[offset..]); offset += 4;
        uint id = BinaryPrimitives.ReadUInt32LittleEndian(data[offset..]); offset += 4;
        uint flags = BinaryPrimitives.ReadUInt32LittleEndian(data[offset..]); offset += 4;
        uint codecType = BinaryPrimitives.ReadUInt32LittleEndian(data[offset..]); offset += 4;
        offset += 8; // stamp
        int streamWidth = (int)BinaryPrimitives.ReadUInt32LittleEndian(data[offset..]); offset += 4;
        int streamHeight = (int)BinaryPrimitives.ReadUInt32LittleEndian(data[offset..]); offset += 4;
        int srcWidth = (int)BinaryPrimitives.ReadUInt32LittleEndian(data[offset..]); offset += 4;
        int srcHeight = (int)BinaryPrimitives.ReadUInt32LittleEndian(data[offset..]); offset += 4;
        SpiceRect dest = SpiceDisplayChannel.ReadRect(data[offset..]); offset += 16;

        SpiceRect[]? clipRects = null;
        // Anything after the 56-byte fixed part is treated as the clip description; an exact
        // 56-byte message leaves clipRects null.
        if (offset < data.Length)
        {
            (_, clipRects) = SpiceDisplayChannel.ReadClip(data, offset);
        }

        string codecName = codecType switch
        {
            1 => "MJPEG",
            2 => "VP8",
            3 => "H264",
            4 => "VP9",
            5 => "H265",
            _ => $"inconnu({codecType})",
        };

        spice.Log("[Display] STREAM_CREATE: id={0}, surface={1}, codec={2}, {3}x{4}, dest=({5},{6})-({7},{8})",
            id, surfaceId, codecName, streamWidth, streamHeight,
            dest.left, dest.top, dest.right, dest.bottom);

        // Non-MJPEG streams are still registered below so that later clip and destroy messages
        // find them; their data is dropped in ProcessStreamDataUnlocked.
        if (codecType != SpiceDisplayChannel.SPICE_VIDEO_CODEC_TYPE_MJPEG)
        {
            spice.Log("[Display] STREAM_CREATE: codec {0} non pris en charge, flux ignoré", codecName);
        }

        var stream = new SpiceStream
        {
            Id = id,
            SurfaceId = surfaceId,
            Flags = flags,
            CodecType = codecType,
            StreamWidth = streamWidth,
            StreamHeight = streamHeight,
            SrcWidth = srcWidth,
            SrcHeight = srcHeight,
            Dest = dest,
            ClipRects = clipRects,
        };

        // A repeated id replaces the earlier stream entry, including its canvas reference.
        streams[id] = stream;
    }

    // SpiceMsgDisplayStreamData et DataSized (tag 123).
    internal void ProcessStreamDataUnlocked(ushort type, ReadOnlySpan<byte> data)
    {
        SpiceStream stream;
        ReadOnlySpan<byte> jpeg;
        SpiceRect dest;

        if (type == 123)
        {
            // SpiceMsgDisplayStreamDataSized : en-tête de 12 octets (id, taille des données à l'offset 8), puis les données.
            if (data.Length < 12)
            {
                return;
            }
            uint id = BinaryPrimitives.ReadUInt32LittleEndian(data[0..]);
            uint dataSize = BinaryPrimitives.ReadUInt32LittleEndian(data[8..]);
            // The unsigned comparison cannot underflow because Length is at least 12 here; for
            // example, 100 bytes allow dataSize up to 88.
            if (dataSize > (uint)data.Length - 12u)
            {
                return;
            }
            // Data for an unknown id is ignored rather than creating a stream.
            if (!streams.TryGetValue(id, out stream))
            {
                return;
            }
            if (stream.CodecType != SpiceDisplayChannel.SPICE_VIDEO_CODEC_TYPE_MJPEG)
            {
                return;
            }
            jpeg = data.Slice(12, (int)dataSize);
            // The sized variant carries no rect, so the destination from STREAM_CREATE is used.
            dest = stream.Dest;
        }
        else
        {
            // SpiceMsgDisplayStreamData : en-tête de 36 octets, Pack(2).
            if (data.Length < 36)
            {
                return;
            }
            uint id = BinaryPrimitives.ReadUInt32LittleEndian(data[0..]);
            // This variant carries its own destination at offset 16, which overrides the one from
            // STREAM_CREATE for this frame.
            dest = SpiceDisplayChannel.ReadRect(data[16..]);
            uint dataSize = BinaryPrimitives.ReadUInt32LittleEndian(data[32..]);
            // With Length at least 36 the subtraction stays non-negative, so the slice below stays
            // in range.
            if (dataSize > (uint)data.Length - 36u)
            {
                return;
            }
            if (!streams.TryGetValue(id, out stream))
            {
                return;
            }
            if (stream.CodecType != SpiceDisplayChannel.SPICE_VIDEO_CODEC_TYPE_MJPEG)
            {
                return;
            }
            jpeg = data.Slice(36, (int)dataSize);
        }

        // Copie car le span appartient au tampon de réception réutilisé dans la boucle de lecture.
        // On ne conserve que la trame la plus récente : le JPEG est un format trame par trame,
        // inutile d'empiler des trames intermédiaires que la boucle de lecture produirait plus vite
        // qu'on ne peut les décoder.
        // The frame and its destination are stored together under the stream lock, and the decoder
        // takes both under the same lock, so they always come from the same message.
        lock (stream)
        {
            stream.PendingJpegData = jpeg.ToArray();
            stream.PendingDest = dest;
        }

        // Un seul tâche de décodage à la fois par flux : CompareExchange(0 -> 1) l'active,
        // sans jamais la démarrer en double.
        if (Interlocked.CompareExchange(ref stream.DecoderState, 1, 0) == 0)
        {
            // The loop runs on the thread pool, so the receive loop never waits for JPEG decoding.
            _ = Task.Run(() => DecoderLoop(stream));
        }
    }

    // Boucle du décodeur de flux : tant qu'une trame est en attente, on continue
    // jusqu'à ce qu'il n'y ait plus rien à décoder.
    private void DecoderLoop(SpiceStream stream)
    {
        bool ownsState = true;
        try
        {
            while (!spice.IsDisconnecting)
            {
                // Taking the buffer and clearing it in one step means each frame is decoded at
                // most once, even when a newer frame arrives during decoding.
                byte[]? jpegBuffer;
                SpiceRect takenDest;
                lock (stream)
                {
                    jpegBuffer = Interlocked.Exchange(ref stream.PendingJpegData, null);
                    takenDest = stream.PendingDest;
                }
                if (jpegBuffer is null)
                {
                    // Rien en attente : on libère le drapeau, puis on vérifie une dernière fois
                    // (trame arrivée entre le Exchange ci-dessus et cette libération).
                    Interlocked.Exchange(ref stream.DecoderState, 0);
                    ownsState = false;
                    // Without this recheck, a frame stored after the Exchange above but before the
                    // state was reset would wait until the next message arrived.
                    if (stream.PendingJpegData is not null && !spice.IsDisconnecting
                        && Interlocked.CompareExchange(ref stream.DecoderState, 1, 0) == 0)
                    {
                        ownsState = true;
                        continue;
                    }
                    return;
                }
                SpiceRect dest = takenDest;

                using SKBitmap? frame = codecs.DecodeJpeg(jpegBuffer);
                if (frame is null)
                {
                    // An undecodable frame is skipped and the loop moves on to the next pending
                    // one.
                    continue;
                }
                // This check comes before taking DrawLock so that the lock is not waited on during
                // teardown; it is repeated inside the lock because the state can change while
                // waiting.
                if (spice.IsDisconnecting)
                {
                    return;
                }

                lock (spice.DrawLock)
                {
                    if (!spice.IsDisconnecting)
                    {
                        DrawDecodedFrame(stream, frame, dest);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            if (!spice.IsDisconnecting)
            {
                spice.LogImportant("[Display] Erreur dans DecoderLoop stream={0}: {1}", stream.Id, ex.Message);
            }
        }
        finally
        {
            // Resetting the state here means an exception still lets the next data message start a
            // fresh decoder.
            if (ownsState)
            {
                Interlocked.Exchange(ref stream.DecoderState, 0);
            }
        }
    }

    /// <summary>
    /// Callers hold spice.DrawLock, so drawing never overlaps other writers to the shared surface.
    /// </summary>
    private void DrawDecodedFrame(SpiceStream stream, SKBitmap frame, SpiceRect dest)
    {
        // Partage la même surface que les commandes DRAW classiques (Spice.GetOrCreateSurface) :
        // crée la surface et son bitmap si besoin.
        if (stream.Destroyed)
        {
            return;
        }
        int destWidth = Math.Max(dest.right, 1);
        int destHeight = Math.Max(dest.bottom, 1);
        SpiceSurface? surface = spice.GetOrCreateSurface(stream.SurfaceId, destWidth, destHeight);
        if (surface?.Bitmap is null)
        {
            return;
        }

        // Reconstruit le canevas si la surface a changé depuis la dernière trame (ou première
        // image), jamais autrement pour éviter de recréer un objet à chaque trame.
        if (stream.Canvas is null || !ReferenceEquals(stream.CanvasBitmap, surface.Bitmap))
        {
            stream.Canvas?.Dispose();
            stream.Canvas = new SKCanvas(surface.Bitmap);
            stream.CanvasBitmap = surface.Bitmap;
        }
        SKCanvas canvas = stream.Canvas;

        // DrawBitmap étire le bitmap décodé pour remplir dest.
        int saved = SpiceDisplayChannel.ApplyClip(canvas, stream.ClipRects);
        var destRect = SKRect.Create(dest.left, dest.top, dest.Width, dest.Height);
        canvas.DrawBitmap(frame, destRect);
        if (saved >= 0)
        {
            canvas.RestoreToCount(saved);
        }

        spice.NotifyFrameReady();
    }

    internal void ProcessStreamClip(ReadOnlySpan<byte> data)
    {
        // A stream id takes 4 bytes, and at least one more byte is needed for the clip data that
        // follows.
        if (data.Length < 5)
        {
            return;
        }

        uint id = BinaryPrimitives.ReadUInt32LittleEndian(data);
        if (!streams.TryGetValue(id, out SpiceStream? stream))
        {
            return;
        }

        // The new clip applies from the next drawn frame onward; the clip type value is discarded.
        SpiceRect[]? clipRects = SpiceDisplayChannel.ReadClip(data, 4).Item2;
        stream.ClipRects = clipRects;
        spice.Log("[Display] STREAM_CLIP: id={0}, rects={1}", id, clipRects?.Length ?? 0);
    }

    internal void ProcessStreamDestroy(ReadOnlySpan<byte> data)
    {
        if (data.Length < 4)
        {
            return;
        }

        uint id = BinaryPrimitives.ReadUInt32LittleEndian(data);
        if (streams.TryGetValue(id, out SpiceStream? stream))
        {
            // The canvas is disposed before the entry is removed so that it does not keep the
            // surface bitmap referenced.
            stream.Destroyed = true;
            stream.Canvas?.Dispose();
            stream.Canvas = null;
            stream.CanvasBitmap = null;
            streams.Remove(id);
        }
        spice.Log("[Display] STREAM_DESTROY: id={0}", id);
    }

    internal void ProcessStreamDestroyAll()
    {
        foreach (SpiceStream stream in streams.Values)
        {
            stream.Destroyed = true;
            stream.Canvas?.Dispose();
            stream.Canvas = null;
            stream.CanvasBitmap = null;
        }
        // The count is taken before Clear so that the log reports the number of removed streams.
        int count = streams.Count;
        streams.Clear();
        spice.Log("[Display] STREAM_DESTROY_ALL: {0} flux supprimés", count);
    }

    private class SpiceStream
    {
        public uint Id;
        public uint SurfaceId;
        public uint Flags;
        public uint CodecType;
        public int StreamWidth;
        public int StreamHeight;
        public int SrcWidth;
        public int SrcHeight;
        public SpiceRect Dest;
        public SpiceRect[]? ClipRects;

        // Canevas dessinant dans la surface partagée, réutilisé entre trames
        // et reconstruit seulement si la surface a changé.
        public SKCanvas? Canvas;
        public SKBitmap? CanvasBitmap;

        // Trame JPEG la plus récente en attente de décodage : seule la dernière est décodée,
        // les trames plus anciennes étant obsolètes de toute façon.
        public byte[]? PendingJpegData;
        public SpiceRect PendingDest;

        // 0 = libre, 1 = une tâche de décodage tourne : Interlocked.CompareExchange/Exchange
        // assurent qu'une seule tâche vit par flux et qu'aucune trame n'est perdue au moment où elle
        // se termine (voir DecoderLoop).
        public int DecoderState;

        // Vrai une fois le flux détruit : plus aucune trame n'est dessinée pour lui.
        public volatile bool Destroyed;
    }
}
