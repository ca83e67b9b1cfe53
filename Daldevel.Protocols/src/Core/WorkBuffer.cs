/*
 * Keeps a growable byte buffer on an array rented from the shared ArrayPool, with Size marking how
 * much of it holds data and a separate position used only by the Stream read, write and seek
 * members. The Append and WriteSsh methods add at Size and ignore the position. When the array is
 * too small, a larger one is rented, the used bytes are copied over and the old one is returned.
 * Span and memory views are slices of the current array, so a view taken before a growth still
 * points at the array that was given back. StartString and CompleteString are called as a pair
 * around the bytes of a length-prefixed string.
 */
using System.Buffers;
using System.Net;
using System.Text;

namespace Daldevel.Protocols.Core;

// append-only growable byte buffer. keep the implementation simple/audit-friendly.
// not thread-safe — one thread is assumed to use it at a time.
internal class WorkBuffer : Stream
{
   /// <summary>
   /// rented array whose length is the capacity, usually larger than Size since the pool may hand
   /// back a longer array than asked for.
   /// </summary>
   protected byte[] bytes;
   /// <summary>
   /// stream cursor, independent of Size.
   /// </summary>
   private int pos;

   /// <summary>
   /// exposes the whole array including the unused tail, and a different array after any growth.
   /// </summary>
   public byte[] ByteArray => bytes; // !!! use with caution

   public override bool CanRead => true;
   public override bool CanSeek => true;
   public override bool CanWrite => true;
   public override long Length => Size;
   public Memory<byte> Memory => new Memory<byte>(bytes, 0, Size);

   public override long Position
   {
      get => pos;
      set => pos = (int) value;
   }

   public int Size { get; protected set; }

   public Span<byte> Span => bytes.AsSpan(0, Size);
   public ReadOnlySpan<byte> ReadOnlySpan => bytes.AsSpan(0, Size);

   public WorkBuffer(int initialSize = 100)
   {
      // Size starts at zero whatever length the pool returns.
      bytes = ArrayPool<byte>.Shared.Rent(initialSize);
   }

    ~WorkBuffer()
   {
      ArrayPool<byte>.Shared.Return(bytes);
   }

   public byte this[int i]
   {
      get => bytes[i];
      set => bytes[i] = value;
   }

   // ReadOnlySpan & ReadOnlyMemory
   public static implicit operator ReadOnlySpan<byte>(WorkBuffer instance) => new ReadOnlySpan<byte>(instance.bytes, 0, instance.Size);
   public static implicit operator ReadOnlyMemory<byte>(WorkBuffer instance) => new ReadOnlyMemory<byte>(instance.bytes, 0, instance.Size);

   // alloc memory at index
   public Memory<byte> AllocMemory(int index, int size)
   {
      // may extend Size past its old end and never shrinks it; with Size 10, AllocMemory(12, 4)
      // sets Size to 16 and leaves bytes 10..11 as the array held them.
      if (index + size > bytes.Length)
      {
         Grow(index + size);
      }
      if (index + size > Size)
      {
         Size = index + size;
      }
      return new Memory<byte>(bytes, index, size);
   }

   public Span<byte> AllocSpan(int index, int size)
   {
      if (index + size > bytes.Length)
      {
         Grow(index + size);
      }

      if (index + size > Size)
      {
         Size = index + size;
      }

      return bytes.AsSpan(index, size);
   }

   // append
   public void Append(ReadOnlySpan<byte> newBytes)
   {
      // grows when the data would reach or pass capacity; with capacity 200, Size 180 and 50 new
      // bytes, Grow(50) rents at least (200 + 50) * 2 = 500, so the copy fits.
      if (Size + newBytes.Length >= bytes.Length)
      {
         Grow(newBytes.Length);
      }

      newBytes.CopyTo(bytes.AsSpan(Size, newBytes.Length));
      Size += newBytes.Length;
   }

   public void AppendByte(byte b)
   {
      if (Size >= bytes.Length)
      {
         Grow();
      }
      bytes[Size] = b;
      Size += 1;
   }

   public void AppendBytes(byte[] source, int offset, int dataLength)
   {
      if (Size + dataLength >= bytes.Length)
      {
         Grow(dataLength);
      }

      source.AsSpan(offset, dataLength).CopyTo(bytes.AsSpan(Size));
      Size += dataLength;
   }

   public void AppendShortNetworkOrder(short i)
   {
      // HostToNetworkOrder makes the two bytes from GetBytes come out most significant first on
      // any machine.
      byte[] a = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i));
      Append(a);
   }

   public void AppendUtf8(string text)
   {
      // the byte count is taken first so the array can grow before encoding straight into it at
      // Size.
      var count = Encoding.UTF8.GetByteCount(text);

      if (Size + count >= bytes.Length)
      {
         Grow(count);
      }

      Encoding.UTF8.GetBytes(text, 0, text.Length, bytes, Size);
      Size += count;
   }

   public Span<byte> AsSpan(int start)
   {
      // a start at or past Size gives an empty span instead of throwing.
      if (start > Size)
      {
         return Span<byte>.Empty;
      }

      return bytes.AsSpan(start, Size - start);
   }

   public Span<byte> AsSpan(int start, int length)
   {
      // not limited to Size, so this can reach into unused capacity.
      return bytes.AsSpan(start, length);
   }

   public Memory<byte> AvailableMemory()
   {
      // grows when full so the returned free tail is never empty; the caller fills it and then
      // passes the count written to AvailableCommit.
      if (Size >= bytes.Length)
      {
         Grow();
      }

      return new Memory<byte>(bytes, Size, bytes.Length - Size);
   }

   public Span<byte> AvailableSpan()
   {
      if (Size >= bytes.Length)
      {
         Grow();
      }

      return bytes.AsSpan(Size, bytes.Length - Size);
   }

   public void AvailableCommit(int size)
   {
      // clamped so Size never exceeds capacity.
      Size += size;
      if (Size > bytes.Length)
      {
         Size = bytes.Length;
      }
   }

   public void Clear()
   {
      // keeps the array and the stream position.
      Size = 0;
   }

   // used together with StartString to put the string length into its 4-byte prefix
   public void CompleteString(int index)
   {
      // the length is everything after the 4-byte prefix: StartString at Size 20 returns 20, 11
      // string bytes bring Size to 35, and 35 - 20 - 4 = 11 is packed at 20.
      var i = Size - index - 4;
      bytes.AsSpan().Pack32(index, i);
   }

   public void Delete(int offset)
   {
      // truncates to offset; an offset past Size is ignored.
      if (offset > Size)
      {
         return;
      }

      Size = offset;
      return;
   }

   public void Delete(int offset, int size)
   {
      if (offset > Size)
      {
         return;
      }

      // a range reaching the end is a plain truncation.
      if (offset + size >= Size)
      {
         Size = offset;
         return;
      }

      // shifts the tail left over the removed range: with Size 10, Delete(2, 3) copies bytes 5..9
      // to 2..6 and leaves Size 7.
      Array.Copy(bytes, offset + size, bytes, offset, Size - offset - size);
      Size -= size;
   }

   public override void Flush()
   {
   }

   private void Grow(int grow = 0)
   {
      // only the first Size bytes carry over.
      byte[] newBytes = ArrayPool<byte>.Shared.Rent((bytes.Length + grow) * 2);
      Array.Copy(bytes, newBytes, Size);
      ArrayPool<byte>.Shared.Return(bytes);
      bytes = newBytes;
   }

   public override int Read(byte[] buffer, int offset, int count)
   {
      if (offset < 0 || count < 0 || offset + count > buffer.Length)
      {
         throw new ArgumentOutOfRangeException();
      }

      // a read past the end is clamped: pos 8, Size 10, count 5 copies 2 bytes, and pos at or past
      // Size returns 0.
      if (pos + count > Size)
      {
         count = Math.Max(0, Size - pos);
         if (count == 0)
         {
            return 0;
         }
      }

      // only `count` bytes are copied from this buffer to the target buffer.
      Array.Copy(bytes, pos, buffer, offset, count);
      pos += count;
      return count;
   }

   public override int Read(Span<byte> buffer)
   {
      // a short read copies whatever remains after pos.
      if (pos + buffer.Length > Size)
      {
         var count = Math.Max(0, Size - pos);
         AsSpan(pos).CopyTo(buffer);
         pos += count;
         return count;
      }

      var span = bytes.AsSpan(pos, buffer.Length);
      span.CopyTo(buffer);
      pos += buffer.Length;
      return buffer.Length;
   }

   public override long Seek(long offset, SeekOrigin origin)
   {
      switch (origin)
      {
         case SeekOrigin.Begin:
            pos = (int) offset;
            break;
         case SeekOrigin.Current:
            pos += (int) offset;
            break;
         case SeekOrigin.End:
            pos = Size + (int) offset;
            break;
      }

      // the result is clamped to 0..Size: with Size 10, Seek(-3, End) gives 7 and Seek(5, End)
      // gives 10 rather than 15.
      if (pos < 0)
      {
         pos = 0;
      }
      else if (pos > Size)
      {
         pos = Size;
      }

      return pos;
   }

   public void SetCapacity(int size)
   {
      // only ever grows, and unlike Grow it asks for exactly size.
      if (size <= bytes.Length)
      {
         return;
      }

      byte[] newBytes = ArrayPool<byte>.Shared.Rent(size);
      Array.Copy(bytes, newBytes, Size);
      ArrayPool<byte>.Shared.Return(bytes);
      bytes = newBytes;
   }

   public override void SetLength(long value)
   {
      // growing sets Size to value through AllocSpan without clearing the new bytes; shrinking
      // truncates.
      if (value > Size)
      {
         AllocSpan(0, (int)value);
         return;
      }

      Delete((int) value);
   }

   // used together with CompleteString to put the string length into its 4-byte prefix
   public int StartString()
   {
      // reserves four placeholder bytes at the end; the returned index goes to CompleteString once
      // the string bytes are appended.
      AllocSpan(Size, 4);
      return Size - 4;
   }

   public string StringFromUtf8()
   {
      return Encoding.UTF8.GetString(bytes, 0, Size);
   }

   // for swapping around read/write buffers
   public void Swap(WorkBuffer other)
   {
      // array, pos and Size are exchanged together so each buffer stays consistent with its own
      // data.
      var swap = other;

      var swapBytes = other.bytes;
      var bytesBytes = bytes;

      bytes = swapBytes;
      swap.bytes = bytesBytes;

      var swapPos = other.pos;
      var posPos = pos;

      pos = swapPos;
      swap.pos = posPos;

      var swapSize = other.Size;
      var sizeSize = Size;

      Size = swapSize;
      swap.Size = sizeSize;
   }

   public override void Write(byte[] buffer, int offset, int count)
   {
      // writes at pos rather than Size, overwriting existing bytes and extending Size only when
      // the write runs past the end.
      var span = AllocSpan(pos, count);
      buffer.AsSpan(offset, count).CopyTo(span);
      pos += count;
   }

   public override void Write(ReadOnlySpan<byte> buffer)
   {
      var span = AllocSpan(pos, buffer.Length);
      buffer.CopyTo(span);
      pos += buffer.Length;
   }

   public void WriteSshEcpoint(Org.BouncyCastle.Math.EC.ECPoint point)
   {
      // the uncompressed length is written as a prefix, then the point is encoded into the space
      // reserved right after it.
      var length = point.GetEncodedLength(false);
      WriteSshInt32(length);
      var exp = AllocSpan(Size, length);
      point.EncodeTo(false, exp);
   }

   public void WriteSshInt8(byte value)
   {
      AppendByte(value);
   }

   public void WriteSshInt16(short value)
   {
      var index = Size;
      // AllocSpan at Size grows Size by two.
      AllocSpan(index, 2).Pack16(0, value);
   }

   public void WriteSshUint16(ushort value)
   {
      // the cast keeps the bit pattern, so the same two bytes are written.
      WriteSshInt16((short) value);
   }

   public void WriteSshInt32(int value)
   {
      var index = Size;
      AllocSpan(index, 4).Pack32(0, value);
   }

   public void WriteSshUint32(uint value)
   {
      WriteSshInt32((int) value);
   }

   public void WriteSshInt64(long value)
   {
      var index = Size;
      AllocSpan(index, 8).Pack64(0, value);
   }

   public void WriteSshUint64(ulong value)
   {
      WriteSshInt64((long) value);
   }

   public void WriteSshMpint(Org.BouncyCastle.Math.BigInteger n)
   {
      // zero is written as a bare zero length with no value bytes.
      if (n.SignValue == 0)
      {
         WriteSshInt32(0);
      }
      else
      {
         var length = n.GetLengthofByteArray();
         // prefix and value are reserved in one call so they are adjacent.
         var span = AllocSpan(Size, length + 4);

         span.Pack32(0, length);
         n.ToByteArray(span[4..]);
      }
   }

   public void WriteSshString()
   {
      // an empty string is just a zero length.
      WriteSshInt32(0);
   }

   public void WriteSshString(ReadOnlySpan<byte> bytes)
   {
      var span = AllocSpan(Size, bytes.Length + 4);

      span.Pack32(0, bytes.Length);
      bytes.CopyTo(span[4..]);
   }

   public void WriteSshString(string text)
   {
      // the prefix holds the UTF-8 byte count, not the character count.
      var length = Encoding.UTF8.GetByteCount(text);
      var span = AllocSpan(Size, length + 4);
      
      span.Pack32(0, length);
      Encoding.UTF8.GetBytes(text, span[4..]);
   }
}
