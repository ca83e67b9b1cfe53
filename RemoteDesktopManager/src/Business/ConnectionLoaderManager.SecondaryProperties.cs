/*
 * Registers loader property types for the static ConnectionLoaderManager. Five keys, each returned
 * by A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c for a numeric argument,
 * are added to cf950d8e53aa69c7a3c762baaadffc996, each paired with a ConnectionLoaderPropertyType.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {

        /// <summary>
        /// Makes five Add calls in order, so the collection gains one entry per key.
        /// </summary>
        private static void AddLoaderPropertyTypes()
        {
            // Of the five keys, only this one is paired with Bool.
            cf950d8e53aa69c7a3c762baaadffc996.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(169241),                         ConnectionLoaderPropertyType.Bool);
            // This and the next three keys are paired with String.
            cf950d8e53aa69c7a3c762baaadffc996.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(26609),          ConnectionLoaderPropertyType.String);
            cf950d8e53aa69c7a3c762baaadffc996.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(62095),                       ConnectionLoaderPropertyType.String);
            cf950d8e53aa69c7a3c762baaadffc996.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(112491),        ConnectionLoaderPropertyType.String);
            cf950d8e53aa69c7a3c762baaadffc996.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(26539),    ConnectionLoaderPropertyType.String);
        }
    }
}
