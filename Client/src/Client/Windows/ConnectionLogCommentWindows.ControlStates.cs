using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Windows
{
    public partial class ConnectionLogOpenConnectionCommentWindow
    {
        /// <summary>
        /// OK is disabled while a required comment or a required ticket number is blank; a
        /// read-only prompt can't be edited, and the last comment is offered only when there is one.
        /// </summary>
        private void SetControlStates()
        {
            txtComment.Sensitive = txtTicketNumber.Sensitive = !isReadOnly;
            butLastComment.Sensitive = !isReadOnly && !string.IsNullOrEmpty(OptionManager.OptionExtension.LastOpenPromptSelrovia.First);
            butOk.Sensitive = !(IsEmpty(Comment) && isRequired || IsEmpty(TicketNumber) && isTicketRequired);
        }
    }

    public partial class ConnectionLogCloseConnectionCommentWindow
    {
        private void SetControlStates()
        {
            txtComment.Sensitive = txtTicketNumber.Sensitive = !isReadOnly;
            butLastComment.Sensitive = !isReadOnly && !string.IsNullOrEmpty(OptionManager.OptionExtension.LastClosePromptSelrovia.First);
            butOk.Sensitive = !(IsEmpty(Comment) && isRequired || IsEmpty(TicketNumber) && isTicketRequired);
        }
    }

    public partial class ConnectionLogCommentWindow
    {
        /// <summary>
        /// OK is disabled while required notes or a required ticket number are blank.
        /// </summary>
        private void SetControlStates()
        {
            txtComment.Sensitive = txtNotes.Sensitive = txtTicketNumber.Sensitive = !isReadOnly;
            butLastComment.Sensitive = !isReadOnly && !string.IsNullOrEmpty(OptionManager.OptionExtension.LastOpenPromptSelrovia.First);
            butOk.Sensitive = !(IsEmpty(Notes) && NoteIsRequired || IsEmpty(TicketNumber) && isTicketRequired);
        }
    }
}
