using System.Windows.Forms;

namespace Client
{
    /// <summary>
    /// The GTK views read a question's answer as a bool (UIManager.ShowYesNoQuestionMessage and
    /// the like): the answer holds when the user answered Yes or OK, !answer when not.
    /// </summary>
    internal static class DialogResultOperators
    {
        extension(DialogResult)
        {
            public static bool operator !(DialogResult result) => result != DialogResult.Yes && result != DialogResult.OK;

            public static bool operator true(DialogResult result) => result == DialogResult.Yes || result == DialogResult.OK;

            public static bool operator false(DialogResult result) => result != DialogResult.Yes && result != DialogResult.OK;
        }
    }
}
