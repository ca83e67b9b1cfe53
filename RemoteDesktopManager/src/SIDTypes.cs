/*
 * Kinds of security identifier account, numbered implicitly from None = 0 to Computer = 9 and
 * tagged for Angular model generation.
 */
namespace Daldevel.RemoteDesktopManager
{
    [Daldevel.ModelGenerator.Attributes.AngularModelGeneratorAttribute(Excludes = new [] { 3, 2 })]
    public enum SIDTypes
    {
        None,
        User,
        Group,
        Domain,
        Alias,
        WellKnownGroup,
        DeletedAccount,
        Invalid,
        Unknown,
        Computer
    }
}
