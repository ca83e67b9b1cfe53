using System.Windows.Forms;

namespace Client
{
    /// <summary>
    /// The GTK views read a question's answer as a bool (UIManager.ShowYesNoQuestionMessage and
    /// the like): !answer holds when the user did not answer Yes or OK.
    /// </summary>
    internal static class DialogResultOperators
    {
        extension(DialogResult)
        {
            public static bool operator !(DialogResult result) => result != DialogResult.Yes && result != DialogResult.OK;
        }
    }
}
