/*
 * DoTest builds an Upper wired to a callback that prints LOG messages to the console and ignores
 * every other callback kind.
 */
using System;
using System.Threading.Tasks;

using Daldevel.Protocols.Core;

namespace Daldevel.Protocols
{
    public static class Test
    {
        public static Task DoTest()
        {
            Upper upper = new Upper(Callback);

            return Task.CompletedTask;
        }

        private static void Callback(Core.Callback args)
        {
            switch(args.MethodId)
            {
                case Core.Callback.Method.LOG:
                    // MethodId alone does not fix the object's type, so the pattern match guards
                    // the cast.
                    if(args is CallbackLog logCallback)
                    {
                        Console.WriteLine(logCallback.Text);
                    }
                    break;

                default: break;
            }
        }
    }
}
