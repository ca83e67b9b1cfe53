/*
 * Exception with no message, thrown when an inventory entity is given a source of the wrong type.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities.Database
{
  using System;

  public class InvalidInventoryParameterException : Exception
  {
    public InvalidInventoryParameterException() : base()
    {
    }
  }
}
