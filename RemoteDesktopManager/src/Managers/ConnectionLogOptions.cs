namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What an open, close or view of an entry asks the user: a comment, whether it is required, and
    /// whether a ticket number is required.
    /// </summary>
    public class ConnectionLogOptions
    {
        public ConnectionLogOptions(bool promptComment, bool commentRequired, bool ticketNumberRequiered)
        {
            PromptComment = promptComment;
            CommentRequired = commentRequired;
            TicketNumberRequiered = ticketNumberRequiered;
        }

        public bool CommentRequired { get; }

        public bool PromptComment { get; }

        public bool TicketNumberRequiered { get; }
    }
}
