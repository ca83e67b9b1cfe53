namespace Daldevel.Server.Models.Shared.Pam.Dto
{
    public enum PamProviderTemplatePropertyType
    {
        Text,
        UserName,
        Password,
        Secret,
        Number,
        Boolean,
    }
}
