namespace Daldevel.ModelGenerator.Attributes
{
    /// <summary>
    /// The client a generated model is meant for.
    /// </summary>
    public enum Purpose
    {
        None,
        Web,
        Android
    }
}
