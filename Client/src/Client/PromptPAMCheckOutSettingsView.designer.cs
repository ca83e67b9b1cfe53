using Foundation;

namespace Client
{
    [Register ("PromptPAMCheckOutSettingsView")]
    partial class PromptPAMCheckOutSettingsView
    {
    }
}
