/*
 * Command error wrapper that carries the exception describing the failure.
 */
using System;

namespace NORRILIA.Interfaces.Commands
{
    public interface ICommandError
    {
        Exception Exception { get; set; }
    }
}
