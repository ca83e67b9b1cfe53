namespace Daldevel.Rdp.Native;

/// <summary>
/// A setting the engine reads from the process environment.
/// </summary>
internal interface IEnvSetting
{
    void Unset();
}
