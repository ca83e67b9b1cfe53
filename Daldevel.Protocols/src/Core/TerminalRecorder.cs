/*
 * Records terminal activity as a queue of encoded chunks: subclasses encode each event into a
 * pooled WorkBuffer and enqueue it, and a background loop started by the constructor drains the
 * queue. With no file path the loop keeps the buffers in memory and notifies upper when a new
 * batch begins, so GetData can collect and clear them. With a path it writes each buffer to a
 * newly created file and returns the buffer to the pool. Either loop ends when it dequeues a
 * buffer of size zero, and Stop enqueues a new buffer with nothing appended.
 */
namespace Daldevel.Protocols.Core;

internal abstract class TerminalRecorder
{
    protected Upper upper;

    protected TerminalRecorder(string filePath, Upper upper)
    {
        this.upper = upper;

        if (string.IsNullOrEmpty(filePath))
        {
            // The loop starts inside the base constructor, before any derived constructor body
            // runs; the list, pool and queue are field initializers, so they already exist when it
            // starts.
            _ = Task.Run(async () => await WriteLoopAsync());
        }
        else
        {
            // FileMode.Create replaces any existing file at this path.
            FileStream stream = new(filePath, FileMode.Create, FileAccess.Write);
            _ = Task.Run(async () => await WriteLoopAsync(stream));
        }
    }

    public byte[] GetData()
    {
        // Takes the same lock as the in-memory write loop, so no buffer can be added between
        // counting, copying and clearing; each copied buffer goes back to the pool.
        lock (this.buffers)
        {
            int count = 0;

            foreach (var buffer in this.buffers)
            {
                count += buffer.Size;
            }

            byte[] data = new byte[count];

            int offset = 0;

            foreach (var buffer in this.buffers)
            {
                buffer.Span.CopyTo(data.AsSpan(offset));
                offset += buffer.Size;
                this.recordBuffers.Return(buffer);
            }

            this.buffers.Clear();

            return data;
        }
    }

    public abstract void RecordChunk(Record.ChunkType chunkType, ReadOnlySpan<byte> data);
    public abstract void RecordSizeChange(int width, int height);
    public abstract void RecordSetup(Terminal terminal);

    private List<WorkBuffer> buffers = new();
    protected readonly WorkBufferPool recordBuffers = new();
    protected readonly AsyncFifo<WorkBuffer> recordQueue = new();

    public void Stop()
    {
        this.recordQueue.Enqueue(new WorkBuffer(100));
    }

    protected async Task WriteLoopAsync()
    {
        try
        {
            while (true)
            {
                WorkBuffer buffer = await this.recordQueue.DequeueAsync(this.upper.Cancel.Token);

                if (buffer.Size == 0)
                {
                    break;
                }

                lock (this.buffers)
                {
                    this.buffers.Add(buffer);
                    // Only the first buffer added to an empty list notifies upper; later buffers
                    // join the pending batch until GetData drains it.
                    if (this.buffers.Count == 1)
                    {
                        this.upper.NewRecordData();
                    }
                }
            }
        }
        catch (Exception exception)
        {
            this.upper.LogException(exception);
        }
    }

    protected async Task WriteLoopAsync(FileStream stream)
    {
        try
        {
            using CancellationTokenSource cancel = new();

            while (true)
            {
                // This loop waits on its own token, never the session's, so it ends only at a
                // zero-size buffer or an error.
                WorkBuffer buffer = await this.recordQueue.DequeueAsync(cancel.Token);

                if (buffer.Size == 0)
                {
                    break;
                }

                // Each buffer is flushed before it goes back to the pool, so the file is up to
                // date after every chunk.
                await stream.WriteAsync(buffer.Memory, cancel.Token);
                await stream.FlushAsync();
                this.recordBuffers.Return(buffer);
            }
        }
        catch (Exception exception)
        {
            this.upper.LogException(exception);
        }
        finally
        {
            await stream.DisposeAsync();
        }
    }
}
