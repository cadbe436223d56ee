/*
 * One-method contract whose ListProperties yields a List of String values.
 */
using System;
using System.Collections.Generic;

namespace TalsaTix.Interfaces
{
    public interface ICSV
    {
        List<String> ListProperties();
    }
}
