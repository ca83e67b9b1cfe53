/*
 * Recycles three frame resources between one producer and one consumer, guarded by one lock.
 * BeginFrame reserves a slot and reuses its resource when the key matches; otherwise it releases
 * the resource and recreates it through the abstract CreateResource and ReleaseResource. Disposing
 * the handle that BeginFrame returns stamps a new sequence number and marks the slot ready.
 * TryAdvance then takes the oldest ready slot and holds it until the next advance. Slots stay
 * sorted by sequence, so each Find returns the oldest match.
 */
using Avalonia.Media;

internal abstract partial class FramePool<T0, T1> : IFrameChain
    where T0 : class
    where T1 : struct, IEquatable<T1>
{
    private readonly List<FrameSlot> _frames;
    private readonly FramePoolEntry _producerFrameChain;
    private readonly IFrameConsumer _consumerFrameChain;
    private readonly Lock _lock = new Lock();
    /// <summary>
    /// Pre-incremented on use, so the first stamped slot gets sequence 2, while untouched slots
    /// keep 0 and sort first.
    /// </summary>
    private long _frameOrder = 1;

    public FramePool()
    {
        _frames = new List<FrameSlot>();
        for(int i = 0; i < 3; i++)
            _frames.Add(new());
            
        _producerFrameChain = new ProducerHandle(this);
        _consumerFrameChain = new ConsumerHandle(this);
    }

    /// <summary>
    /// Allocate and setup the frame data here
    /// </summary>
    protected abstract T0 CreateResource(T1 requestData);
    
    /// <summary>
    /// Dispose the frame data here
    /// </summary>
    protected abstract void ReleaseResource(T0 frame);

    public FramePoolEntry Producer => _producerFrameChain;
    public IFrameConsumer Consumer => _consumerFrameChain;

    class FrameSlot
    {
        public T0? Value;
        public T1 Key;
        public long Sequence;

        public bool IsHeldByConsumer;
        public bool IsReserved;
        /// <summary>
        /// False with a value means the slot is ready for TryAdvance. True means it has been
        /// consumed or handed back by Publish, and such slots are BeginFrame's first choice.
        /// </summary>
        public bool IsPublished;
    }
    
    
    class ProducerHandle : FramePool<T0, T1>.FramePoolEntry
    {
        private FramePool<T0, T1>? _parent;
        private FrameSlot? _currentRenderFrame;

        public ProducerHandle(FramePool<T0, T1> parent)
        {
            this._parent = parent;
        }

        /// <summary>
        /// Sets IsPublished on the producer's current slot, which hides it from TryAdvance. If the
        /// BeginFrame handle is disposed afterwards, its action clears IsPublished again. If the
        /// handle was disposed first, _currentRenderFrame is already null and this does nothing.
        /// </summary>
        public void Publish()
        {
            FrameSlot? item = _currentRenderFrame;
            _currentRenderFrame = null;
            if(item is { } && _parent is { })
            {
                lock(_parent._lock)
                {
                    item.Sequence = ++_parent._frameOrder;
                    item.IsReserved = false;
                    item.IsPublished = true;
                    _parent._frames.Sort(static (l, r) => l.Sequence.CompareTo(r.Sequence));
                }
            }
        }

        public IDisposable BeginFrame(T1 key, out T0? frame)
        {
            if(_parent is null)
                throw new InvalidOperationException("Frame Chain is disposed");
            
            if(_currentRenderFrame is { })
            {
                frame = null;
                throw new InvalidOperationException("Release the current producer frame first.");
            }

            FrameSlot nextFrame;
            lock (_parent._lock)
            {
                // Prefer a published slot that the consumer does not hold
                FrameSlot? freeSlot = _parent._frames.Find(f => f is { IsPublished: true, IsHeldByConsumer: false });
                // Falls back to the oldest slot the consumer does not hold, even a ready frame
                // that has not been consumed yet.
                freeSlot ??= _parent._frames.Find(f => f is { IsHeldByConsumer: false }) 
                       ?? throw new InvalidOperationException();
                       
                nextFrame = freeSlot;
                nextFrame.IsReserved = true;
            }

            // Reuses the resource only when one exists for an equal key; a slot built for key K is
            // recreated when K2 is requested.
            if(nextFrame.Value is null || !nextFrame.Key.Equals(key))
            {
                try
                {
                    if(nextFrame.Value is not null)
                        _parent.ReleaseResource(nextFrame.Value);
            
                    // Cleared before CreateResource so that, if creation throws, the slot does not
                    // keep a resource already passed to ReleaseResource.
                    nextFrame.Value = null!;
                    nextFrame.Value = _parent.CreateResource(key);
                    nextFrame.Key = key;
                }
                catch
                {
                    // Unreserves the slot so it can be picked again; TryAdvance skips it while its
                    // Value is null.
                    lock(_parent._lock)
                    {
                        nextFrame.IsReserved = false;
                    }
                    throw;
                }
            }
            
            _currentRenderFrame = nextFrame;
            frame = nextFrame.Value;
            // Disposing the handle stamps the next sequence, unreserves the slot and clears
            // IsPublished, which makes the slot visible to TryAdvance. The sort then moves it
            // behind older ready slots.
            return DelegateDisposable.CreateDisposable(() =>
            {
                _currentRenderFrame = null;
                if(_parent is not null)
                {
                    lock(_parent._lock)
                    {
                        nextFrame.Sequence = ++_parent._frameOrder;
                        nextFrame.IsReserved = false;
                        nextFrame.IsPublished = false;
                        _parent._frames.Sort(static (l, r) => l.Sequence.CompareTo(r.Sequence));
                    }
                }
            });
        }

        /// <summary>
        /// Re-checks _parent under the lock so only one call proceeds. Values not held by the
        /// consumer are collected and the list is cleared; ReleaseResource then runs outside the
        /// lock.
        /// </summary>
        public void Dispose()
        {
            FramePool<T0, T1>? parent = _parent;
            // remove all frames
            if (parent is not null)
            {
                List<T0> disposeList = [];
                lock(parent._lock)
                {
                    if(_parent != parent)
                        return;
                    _parent = null;
                    
                    foreach(FrameSlot frame in parent._frames)
                    {
                        if (!frame.IsHeldByConsumer)
                        {
                            frame.IsReserved = true;
                        }
                    }
                    
                    foreach (FrameSlot frame in parent._frames)
                    {
                        if(frame is { IsReserved: true, Value: not null })
                        {
                            disposeList.Add(frame.Value);
                            frame.Value = null;
                        }
                    }
                    
                    parent._frames.Clear();
                }

                foreach (T0 item in disposeList)
                {
                    parent.ReleaseResource(item);
                }
            }
        }
    }
    
    class ConsumerHandle : FramePool<T0, T1>.IFrameConsumer
    {
        private readonly FramePool<T0, T1> _parent;
        private FrameSlot? _currentFrame;

        public ConsumerHandle(FramePool<T0, T1> parent)
        {
            _parent = parent;
        }
        
        public T0? Current => _currentFrame?.Value;

        public bool TryAdvance()
        {
            lock (_parent._lock)
            {
                // Picks the oldest slot that has a value, is not reserved and was finished through
                // the BeginFrame handle.
                FrameSlot? nextFrame = _parent._frames.Find(f => f is { IsPublished: false, IsReserved: false, Value: not null });
                if (nextFrame is null)
                    return false;

                // Drops the hold on the previous frame only once a new one is found, so Current
                // keeps its frame when nothing is ready.
                if (_currentFrame is not null)
                    _currentFrame.IsHeldByConsumer = false;

                _currentFrame = nextFrame;
                _currentFrame.IsPublished = true;
                _currentFrame.IsHeldByConsumer = true;
                return true;
            }
        }

        /// <summary>
        /// Releases the held value without taking the lock and leaves the slot's IsHeldByConsumer
        /// flag set.
        /// </summary>
        public void Dispose()
        {
            // Destroy the current frame
            if (_currentFrame is { Value: not null })
            {
                _parent.ReleaseResource(_currentFrame.Value);
                _currentFrame.Value = null;
            }

            _currentFrame = null;
        }
    }

    public interface FramePoolEntry : IDisposable
    {
        IDisposable BeginFrame(T1 key, out T0? frame);
        void Publish();
    }

    public interface IFrameConsumer : IDisposable
    {
        T0? Current { get; }
        bool TryAdvance();
    }
}
