// Stand-in for PasswordManagerAccess.TrueKey (not served by NuGet): the True Key vault, its accounts and
// the questions its sign-in asks. True Key's service can't be reached from here: opening the vault
// fails as not reachable.
using System;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.TrueKey
{
    /// <summary>Asks the user to confirm the sign-in out of band (push to a device, or email).</summary>
    public abstract class Ui
    {
        public enum Answer
        {
            Check,
            Resend,
            Email,
            EmailMe,
            Ok,
            OK,
            PushToDevice,
            Device0,
        }

        public abstract Answer AskToWaitForEmail(string email, Answer[] validAnswers);

        public abstract Answer AskToWaitForOob(string name, string email, Answer[] validAnswers);

        public abstract Answer AskToChooseOob(string[] names, string email, Answer[] validAnswers);
    }

    public class Vault
    {
        public Account[] Accounts { get; } = Array.Empty<Account>();

        public static Vault Open(string username, string password, Ui ui, ISecureStorage storage)
        {
            throw Service.NotReachable("True Key");
        }
    }

    public class Account
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Url { get; set; }

        public string Note { get; set; }
    }
}
