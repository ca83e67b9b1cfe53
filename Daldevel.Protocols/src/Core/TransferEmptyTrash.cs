/*
 * Empty-trash request that carries only the base Transfer state.
 */
namespace Daldevel.Protocols.Core
{
    internal class TransferEmptyTrash : Transfer
    {
    }
}
