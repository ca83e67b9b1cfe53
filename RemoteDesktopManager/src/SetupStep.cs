namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The languages a generated model is written in (AngularModelGenerator's Includes).
    /// </summary>
    public enum SetupStep
    {
        CSharp,
        TypeScript
    }
}
