/*
 * Declares an argument-free handler type named for unexpected termination.
 */
namespace Daldevel.RemoteConnections;

public delegate void UnexpectedTerminationHandler();
