namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// This exception will be thrown when we want to disconnect rdm
    /// </summary>
    public class DisconnectConnectionException : UserCancelConnectionException
    {
        
        /// <summary>
        /// Value is set only here and can be null. It cannot be changed after construction.
        /// </summary>
        public DisconnectConnectionException(string message, object value) : base(message)
        {
            this.Value = value;
        }
        
        /// <summary>
        /// canFix tells whether the error screen can offer to repair the data source (Value).
        /// </summary>
        public DisconnectConnectionException(string message, object value, bool canFix) : this(message, value)
        {
            this.CanFix = canFix;
        }

        public object Value { get; private set; }

        public bool CanFix { get; private set; }
    }
}
