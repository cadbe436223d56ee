/*
 * Exposes the same DBParancs kind both as a dictionary keyed by uint and as a list.
 */
using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices
{
    public interface ICommand
    {
        Dictionary<uint, DBParancs> DictParancs { get; }
        List<DBParancs> ListParancs { get; }
    }
}
