using System.IO.Pipelines;

namespace Daldevel.Protocols.Core;

// write and read buffers laid on top of a double buffered "pipe" with signaling.
internal class WorkBufferPair
{
   // the function of the double buffering is to allow the writing thread to write
   // and continue while the reading thread is processing the old buffer.
   private readonly WorkBuffer[] buffers = { new(100), new(100) };
   /// <summary>
   /// Index of the buffer writers currently fill; ReadAsync flips it under the lock.
   /// </summary>
   private int index;

   private readonly Pipe pipe;
   private readonly Stream readStream;
   private readonly Stream writeStream;

   public WorkBufferPair()
   {
      pipe = new Pipe();
      readStream = pipe.Reader.AsStream(false);
      writeStream = pipe.Writer.AsStream(false);
   }

   // write a span
   public void Write(Span<byte> data)
   {
      lock (buffers)
      {
         var buffer = buffers[index];
         // Only the first write into an empty buffer signals, so a batch of writes costs one pipe
         // byte per read.
         var wasEmpty = buffer.Size == 0;

         buffer.Append(data);

         // The signal goes out after the data is appended and before the lock is released, so the
         // reader never finds an empty buffer for its byte.
         if (wasEmpty)
         {
            writeStream.WriteByte(0); // trigger pipe
         }
      }
   }

   // write string as utf8
   public void Write(string text)
   {
      lock (buffers)
      {
         var buffer = buffers[index];
         var wasEmpty = buffer.Size == 0;

         buffer.AppendUtf8(text);

         if (wasEmpty)
         {
            writeStream.WriteByte(0); // trigger pipe
         }
      }
   }

   public async Task<ReadOnlyMemory<byte>> ReadAsync(CancellationToken cancellationToken)
   {
      var oneByte = new byte[1];

      // returns on a byte signalled through the pipe.
      await readStream.ReadExactlyAsync(oneByte, cancellationToken);

      lock (buffers)
      {
         var buffer = buffers[index];

         // Writers move to the other buffer while the returned one is consumed; the caller must
         // finish with it before the next ReadAsync clears it.
         index ^= 1;
         buffers[index].Clear();

         return buffer;
      }
   }
}
