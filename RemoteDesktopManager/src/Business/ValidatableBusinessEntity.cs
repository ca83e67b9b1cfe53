using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Base of the business entities kept in the user's settings (favourite folders). No entity of this
    /// version adds a validation rule, so it holds none.
    /// </summary>
    [Serializable]
    public abstract class ValidatableBusinessEntity
    {
    }
}
