namespace Daldevel.ModelGenerator.Attributes
{
    /// <summary>
    /// The code a model is generated for.
    /// </summary>
    public enum ModelCodeGenerationTarget
    {
        None,
        CommandLine,
        Angular,
        Api
    }
}
