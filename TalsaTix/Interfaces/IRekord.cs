/*
 * Exposes an identifier through a GetId method that returns a 64-bit integer.
 */
using System;

namespace TalsaTix.Interfaces
{
    public interface IRekord
    {
        Int64 GetId();
    }
}
