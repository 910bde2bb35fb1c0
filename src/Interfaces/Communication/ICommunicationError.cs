/*
 * Communication error wrapper holding the exception that describes the failure.
 */
using System;

namespace NORRILIA.Interfaces.Communication
{
    public interface ICommunicationError
    {
        Exception Exception { get; set; }
    }
}
