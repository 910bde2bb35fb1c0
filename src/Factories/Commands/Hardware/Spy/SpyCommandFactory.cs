/*
 * Keeps one lazily created instance of the factory, reachable only through the private static
 * Instance property; the class has no other members.
 */
using System;
using NORRILIA.Enums;
using NORRILIA.Interfaces.Commands;
using NORRILIA.Interfaces.Hardware;

namespace NORRILIA.Factories.Commands.Hardware.Spy
{
    public sealed class SpyCommandFactory
    {
        private static readonly Lazy<SpyCommandFactory> Lazy = new Lazy<SpyCommandFactory>();

        private static SpyCommandFactory Instance
        {
            get
            {
                return Lazy.Value;
            }
        }
    }
}
