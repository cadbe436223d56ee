/*
 * Single read-only DateTime property; the contract fixes no DateTimeKind.
 */
using System;

namespace TalsaTix.Interfaces
{
    public interface IDatumIdo
    {
        DateTime DatumIdo { get; }
    }
}
