using System;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Describes a packet class (the "DOCUMENTATION ENGINE" block over the measure packets).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DocumentationAttribute : Attribute
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Names the table a measure packet is logged into and the record that holds it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LogTableAttribute : Attribute
    {
        public string Table { get; set; }
        public string Host { get; set; }
    }

    /// <summary>
    /// Marks a property stored as a JSON field in that table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PgsqlFieldAttribute : Attribute
    {
        public bool IsJson { get; set; }
    }
}
