using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A role or user who may approve an access request, as the request windows list them: the name
    /// is shown, the ID is what the request is sent to.
    /// </summary>
    public sealed class Authorizer
    {
        public Authorizer(string name, Guid id, bool isRole = false)
        {
            this.Name = name;
            this.ID = id;
            this.IsRole = isRole;
        }

        public Guid ID { get; private set; }

        public bool IsRole { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
