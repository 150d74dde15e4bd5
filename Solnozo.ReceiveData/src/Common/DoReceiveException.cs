using System;

namespace Solnozo.ReceiveData.Common
{
    /// <summary>
    /// A received envelope or the configuration does not allow the envelope to be filed.
    /// </summary>
    public class DoReceiveException : ApplicationException
    {
        public DoReceiveException(string message) : base(message)
        {
        }
    }
}
