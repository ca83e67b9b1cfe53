using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The refactorings the batch action sheet lists beside the batch actions; the sheet shows those visible and
    /// enabled for the selection.
    /// </summary>
    public static class RefactoringManager
    {
        public static RefactoringAction[] Actions => new RefactoringAction[]
        {
            new ConvertToDataEntryRefactoring(),
            new ConvertWithTemplateRefactoring(),
            new ConvertWithTypeRefactoring(),
            new ExtractContactRefactoring(),
            new ExtractCredentialEntryRefactoring(),
            new ExtractHostEntryRefactoring(),
            new ExtractVPNRefactoring(),
            new ParentConnectionRefactoring(),
            new UnParentConnectionRefactoring(),
        };
    }
}
