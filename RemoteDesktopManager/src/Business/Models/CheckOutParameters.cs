/*
 * Input for checking out a connection: the target connection, a comment, and an expiration date
 * that is nullable so it can be left unset.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.Models
{
    public class CheckOutParameters
    {
        public CheckOutParameters() {

        }

        public Guid ConnectionID {
            get; set;
        }

        public string Comment {
            get; set;
        }

        public DateTime? ExpirationDate {
            get; set;
        }
    }
}
