namespace Daldevel.Protocols.Core;

// WorkBuffer recycler. trying to avoid frenzy allocation and garbage collection.
internal class WorkBufferPool
{
   private Stack<WorkBuffer> pool = new();

   public WorkBuffer Get()
   {
      lock(pool)
      {
         // An empty pool creates a new buffer instead of waiting.
         if (pool.Count == 0)
         {
            // theorized average item size
            return new WorkBuffer(4000);
         }
         else
         {
            return pool.Pop();
         }
      }
   }

   public void Return(WorkBuffer buffer)
   {
      // Cleared before it goes back, so Get hands out empty buffers; capacity is kept.
      buffer.Clear();
      lock (pool)
      {
         pool.Push(buffer);
      }
   }
}
