namespace Client.Interfaces
{
    /// <summary>
    /// Forwards option changes to its children by name.
    /// </summary>
    public interface IOptionChangeDispatcher
    {
        /// <summary>
        /// Set by the dispatcher for to inform the child its ready to use
        /// </summary>
        bool IsReady { get; set; }

        /// <summary>
        /// The sender is passed along so a receiver can tell which source raised the change.
        /// </summary>
        void DispatchSignal(object sender, string optionName, object option);
    }
}
