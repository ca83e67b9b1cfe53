using System;

namespace Daldevel.Protocols.Core
{
    class CallbackFileExists : Callback
    {
        public String Path { get; private set; }

        public FileExistsResponse Response { get; set; }

        public CallbackFileExists(String path) : base(Method.FILE_EXISTS)
        {
            this.Path = path;
        }

    }
}
