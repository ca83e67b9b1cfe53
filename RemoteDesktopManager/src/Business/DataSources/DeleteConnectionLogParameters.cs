/*
 * Parameter object holding one DateTime in _maxDate, read and written through Date without any
 * checks.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DeleteConnectionLogParameters
    {
        private DateTime _maxDate;

        public DeleteConnectionLogParameters()
        {
        }

        public DateTime Date
        {
            get => this._maxDate;
            set => this._maxDate = value;
        }
    }
}
