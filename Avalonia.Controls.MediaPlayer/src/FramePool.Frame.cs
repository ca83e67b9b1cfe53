internal abstract partial class FramePool<T0, T1>
{
    /// <summary>
    /// What a renderer is handed for a pool: the consumer's current frame, and whether a newer one
    /// has been published since.
    /// </summary>
    public sealed class Frame(FramePool<T0, T1> pool)
    {
        public T0? Value => pool.Consumer.Current;

        /// <summary>
        /// True when a newer frame is ready: the consumer moves on to it, so the frame just drawn
        /// was drawn for the last time.
        /// </summary>
        public bool IsLastFrame() => pool.Consumer.TryAdvance();
    }
}
