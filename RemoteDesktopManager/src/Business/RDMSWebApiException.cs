/*
 * Exception that carries the result entity returned by a web API call, so a handler can inspect
 * it; no message is passed to the base Exception.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using System;
using BaseResultEntity = Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity;

namespace Daldevel.RemoteDesktopManager.Business
{

    public class RDMSWebApiException : Exception
    {
        private BaseResultEntity _result;

        public RDMSWebApiException(BaseResultEntity result)
        {
            Result = result;
        }

        public BaseResultEntity Result
        {
            get { return _result; }
            private set { _result = value; }
        }
    }
}
