namespace Client.Views.Messages
{
    /// <summary>
    /// What the XYZ-cancel message dialog shows: its icon, its text, the titles of its buttons
    /// (one renames OK, two rename OK and Cancel) and whether it offers "don't show again".
    /// </summary>
    public class XYZCancelSelectionParameters
    {
        public string SvgName { get; set; }

        public string Message { get; set; }

        public string[] ButTexts { get; set; } = System.Array.Empty<string>();

        public bool EnableDontShowAgain { get; set; }
    }
}
