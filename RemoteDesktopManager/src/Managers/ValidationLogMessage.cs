using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A validation error that the application's host reports, logged to the server under its
    /// title, message and context ID.
    /// </summary>
    public abstract class ValidationLogMessage
    {
        public Guid? ID { get; set; }

        public abstract string GetMessage();

        public abstract string GetTitle();
    }
}
