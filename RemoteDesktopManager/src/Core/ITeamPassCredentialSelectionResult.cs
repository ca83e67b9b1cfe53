/*
 * TeamPass credential pick: account name and ID, login, password and a Cancel flag.
 */
namespace Core
{
    public interface ITeamPassCredentialSelectionResult
    {
        bool Cancel { get; }
        string AccountName { get; }
        string AccountID { get; }
        string Login { get; }
        string Password { get; }
    }
}
