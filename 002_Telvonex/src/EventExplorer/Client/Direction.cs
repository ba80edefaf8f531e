/*
 * Bit flags where Unknown is a real bit; Any sets all three.
 */
using System;

namespace Telvonex.EventExplorer.Client
{
    [Flags]
    internal enum Direction
    {
        Unknown = 0x01,
        In = 0x02,
        Out = 0x04,
        Any = Unknown | In | Out
    }
}
