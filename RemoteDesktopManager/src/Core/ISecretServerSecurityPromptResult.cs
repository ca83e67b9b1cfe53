/*
 * Secret Server access prompt outcome: cancel flag, reason, expiration date and a double-lock
 * password.
 */
using System;

namespace Core
{
    public interface ISecretServerSecurityPromptResult
    {
        bool Canceled { get; }
        string Reason { get; }
        DateTime ExpirationDate { get; }
        string DoubleLockPassword { get; }
    }
}
