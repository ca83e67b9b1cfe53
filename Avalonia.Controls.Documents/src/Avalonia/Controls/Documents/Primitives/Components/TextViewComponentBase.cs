namespace Avalonia.Controls.Documents.Primitives.Components
{
    /// <summary>
    /// Tracks the host for one attachment at a time; the subclass hooks see Host set during
    /// OnAttached and still set during OnDetached.
    /// </summary>
    public abstract class TextViewComponentBase : ITextViewComponent
    {
        /// <summary>
        /// Called by the host after the component has been attached and <see cref="Host"/> has been assigned.
        /// </summary>
        protected abstract void OnAttached();

        /// <summary>
        /// Called by the host immediately before <see cref="Host"/> is cleared during detach processing.
        /// </summary>
        protected abstract void OnDetached();

        /// <summary>
        /// Gets the currently attached host. This value is only valid while <see cref="IsAttached"/> is <see langword="true"/>.
        /// </summary>
        protected IInteractiveTextHost? Host { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the component is currently attached to a host.
        /// </summary>
        public bool IsAttached => Host != null;

        void ITextViewComponent.OnAttach(IInteractiveTextHost host)
        {
            // Re-attaching first detaches from the current host, so OnDetached always runs before
            // OnAttached is called again.
            if (IsAttached)
                ((ITextViewComponent)this).OnDetach();

            Host = host;
            OnAttached();
        }

        void ITextViewComponent.OnDetach()
        {
            // Detaching twice is a no-op, so OnDetached runs only once per attachment.
            if (!IsAttached)
                return;

            // OnDetached runs before Host is cleared, so subclasses can still reach the host to
            // remove handlers.
            OnDetached();
            Host = null;
        }
    }
}
