namespace Daldevel.RemoteDesktopManager
{
    public enum EventMessagePromptMode
    {
        None,
        ConnectionPasscode,
        ConnectionVariableValue,
        PromptVariable,
        Question,
        Variable,
    }
}
