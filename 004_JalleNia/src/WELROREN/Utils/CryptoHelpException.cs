/*
 * Exception type that carries only a message, based on ApplicationException.
 */
using System;

namespace WELROREN.Utils
{
  public class CryptoHelpException : ApplicationException
  {
    public CryptoHelpException(string msg)
      : base(msg)
    {
    }
  }
}
