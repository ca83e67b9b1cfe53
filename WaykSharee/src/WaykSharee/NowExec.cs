using System;
using Daldevel.Wayk.Native;
using Daldevel.Wayk.Net;
using System.Runtime.InteropServices;

namespace WaykSharee
{
    /// <summary>
    /// Every start method passes session by value to Execute, so the handle written by the native
    /// side is lost and the returned value is always IntPtr.Zero. The unmanaged parameter buffer is
    /// also never freed.
    /// </summary>
    internal class NowExec : NowObject
    {
        public NowExec(IntPtr iface)
            : base(iface)
        {

        }
        /// <summary>
        /// Start an AppleScript command
        /// </summary>
        /// <param name="content"></param>
        public IntPtr AppleScript(string content)
        {
            IntPtr session = IntPtr.Zero;
            var parameters = new NowExecSessionParameters
            {
                execStyle = 0x40,
                command = content,
            };
            IntPtr param = Marshal.AllocHGlobal(Marshal.SizeOf(parameters));
            Marshal.StructureToPtr(parameters, param, false);
            Execute(session, param);
            return session;
        }

        /// <summary>
        /// Start a batch command
        /// </summary>
        /// <param name="content"></param>
        public IntPtr Batch(string content)
        {
            IntPtr session = IntPtr.Zero;
            var parameters = new NowExecSessionParameters
            {
                execStyle = 0x10,
                command = content,
            };
            IntPtr param = Marshal.AllocHGlobal(Marshal.SizeOf(parameters));
            Marshal.StructureToPtr(parameters, param, false);
            Execute(session, param);
            return session;
        }

        /// <summary>
        /// Cancel exec session
        /// </summary>
        /// <param name="session"></param>
        public int Cancel(IntPtr session)
        {
            return NativeNow.NowExecChannel_Cancel(NowPointer, session);
        }

        /// <summary>
        /// Start a command session
        /// </summary>
        /// <param name="command"></param>

        public IntPtr Cmd(string command)
        {
            IntPtr session = IntPtr.Zero;
            var parameters = new NowExecSessionParameters
            {
                execStyle = 0x2,
                command = command,
            };
            IntPtr param = Marshal.AllocHGlobal(Marshal.SizeOf(parameters));
            Marshal.StructureToPtr(parameters, param, false);
            Execute(session, param);
            return session;
        }

        /// <summary>
        /// Start a powershell command
        /// </summary>
        /// <param name="content"></param>
        public IntPtr PowerShell(string content)
        {
            IntPtr session = IntPtr.Zero;
            NowExecSessionParameters parameters;
            parameters= new NowExecSessionParameters
            {
                execStyle = 0x20,
                command = content,
            };

            IntPtr param = Marshal.AllocHGlobal(Marshal.SizeOf(parameters));
            Marshal.StructureToPtr(parameters, param, false);
            Execute(session, param);
            return session;
        }

        /// <summary>
        /// Exec style 0x1, with only the command field set.
        /// </summary>
        public IntPtr Run(string command)
        {
            IntPtr session = IntPtr.Zero;
            var parameters = new NowExecSessionParameters
            {
                execStyle = 0x1,
                command = command,
            };
            IntPtr param = Marshal.AllocHGlobal(Marshal.SizeOf(parameters));
            Marshal.StructureToPtr(parameters, param, false);
            Execute(session, param);
            return session;
        }

        
        /// <summary>
        /// Internal method to execute a session
        /// </summary>
        /// <param name="session"></param>
        /// <param name="parameters"></param>

        public int Execute(IntPtr session, IntPtr parameters)
        {
            return NativeNow.NowExecChannel_Execute(NowPointer, ref session, parameters, this.NowPointer);
        }

        public void SetCallback(String name, Delegate function)
        {
            using (var fct_name = new NativeUtf8String(name))
            {
                // Any result other than 1 is treated as failure and only logged to the console.
                if (NativeNow.NowTie_SetRemoteExecCallback(NowPointer, fct_name, WaykMarshaller.GetDelegateAddress(function)) != 1)
                {
                    Console.WriteLine("Error trying to set callback '" + name + "'");
                }
            }
        }

        /// <summary>
        /// Start a shell session
        /// </summary>
        /// <param name="content"></param>
        /// <param name="shell"></param>
        public IntPtr Shell(string content, string shell)
        {
            IntPtr session = IntPtr.Zero;
            var parameters = new NowExecSessionParameters
            {
                execStyle =  0x4,
                command = content,
                parameters = shell,
            };
            IntPtr param = Marshal.AllocHGlobal(Marshal.SizeOf(parameters));
            Marshal.StructureToPtr(parameters, param, false);
            Execute(session, param);
            return session;
        }


        /// <summary>
        /// Start a Process
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="p"></param>
        /// <param name="directory"></param>
        public IntPtr StartProcess(string filename, string p, string directory)
        {
            IntPtr session = IntPtr.Zero;
            var parameters = new NowExecSessionParameters
            {
                execStyle =  0x8,
                command = filename,
                directory = directory,
                parameters = p,
            };
            IntPtr param = Marshal.AllocHGlobal(Marshal.SizeOf(parameters));
            Marshal.StructureToPtr(parameters, param, false);
            Execute(session, param);
            return session;
        }

        /// <summary>
        /// Stop the exec channel
        /// </summary>
        public void StopChannel()
        {
            NativeNow.NowExecChannel_Stop(this.NowPointer);
        }
    }


}
