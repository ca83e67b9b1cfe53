/*
 * Enums for importing entries: mode, category, content type, option and duplicate handling, the
 * login type for generic CSV imports, and the creation source.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
    public enum ImportMode
    {
        Paste,
        Import,
        Value,
        Add,
    }

    public enum ImportCategory
    {
        General = 0,
        Session = 1,
        Login = 2,
        Contact = 3,
        Csv = 4,
    }

    /// <summary>
    /// The attribute's Includes list holds 0, which is the value of Csv.
    /// </summary>
    [ProductFeatureTarget(Includes = new int[] { 0 })]
    public enum ImportContentType
    {
        Csv = 0,
        Html = 1,
        Xls = 2,
        Xml = 3,
    }

    public enum ImportOptionAction
    {
        Ignore,
        Merge,
        Replace
    }

    /// <summary>
    /// Includes holds 0 again, which here is the value of Cancel, the first member.
    /// </summary>
    [ProductFeatureTarget(Includes = new int[] { 0 })]
    public enum DuplicateAction
    {
        Cancel,
        Ignore,
        IgnoreAll,
        Overwrite,
        OverwriteAll,
        Add,
        AddAll
    }

    public enum GenericLoginCsvImportConnectionType
    {
        LoginAccount,
        LoginWeb,
        Credential,
        PasswordList
    }

    public enum ImportCreationSource
    {
        CSV,
        ScreenConnect,
        /// <summary>
        /// Csv is a second name for the value 0 of CSV.
        /// </summary>
        Csv = CSV,
    }

}
