/*
 * Pairs a group Guid with a name, both set through the constructor; the private setters keep them
 * read-only from outside.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.WaykDen
{
    public class MachineGroup
    {
        #region Constructors

        public MachineGroup(Guid id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        #endregion
        
        #region Properties	
        
        public Guid Id { get; private set; }

		public string Name { get; private set; }

		#endregion      
    }
}
