/*
 * Reads and writes the application's appSettings entries and converts their text to requested
 * types. Every getter goes through one AppSettingsReader, whose GetValue throws when a key is
 * missing or its text cannot be converted. The overloads that take a default catch that exception
 * and return the default. The range overload also returns the default for a value outside
 * Min..Max. SetValue writes to the executable's configuration file and then rebuilds the reader,
 * so later reads see the new value.
 */
using System;
using System.Configuration;

namespace TalsaTix.Config
{
    public class AppSettingsIndexer
    {
        /// <summary>
        /// All getters read through this reader, and SetValue replaces it after each write.
        /// </summary>
        System.Configuration.AppSettingsReader ConfigReader = null;

        public AppSettingsIndexer()
        {
            ConfigReader = new System.Configuration.AppSettingsReader();
        }

        /// <summary>
        /// Removing the key before adding it means the saved file holds only the new value.
        /// RefreshSection drops the cached section, so the next read loads it from disk.
        /// </summary>
        public void SetValue(string Key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(Key);
            config.AppSettings.Settings.Add(Key, value);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");

            ConfigReader = new System.Configuration.AppSettingsReader();
        }

        /// <summary>
        /// Example: with default 10, min 1 and max 100, stored text "150" returns 10 and "50"
        /// returns 50. The value comes back boxed as IComparable and is cast to ResultType.
        /// </summary>
        public ResultType GetItem<ResultType>(string Key, ResultType defaultValue, ResultType minValue, ResultType maxValue) where ResultType : IComparable
        {
            return (ResultType)this[Key, typeof(ResultType), defaultValue, minValue, maxValue];
        }
        public ResultType GetItem<ResultType>(string Key, ResultType defaultValue)
        {
            return (ResultType)this[Key, typeof(ResultType), (object)defaultValue];
        }
        public ResultType GetItem<ResultType>(string Key)
        {
            return (ResultType)this[Key, typeof(ResultType)];
        }

        public string this[string Key]
        {
            get
            {
                return (string)ConfigReader.GetValue(Key, typeof(String));
            }
            set
            {
                SetValue(Key, value);
            }
        }

        public string this[string Key, string DefaultValue]
        {
            get
            {
                try
                {
                    return (string)ConfigReader.GetValue(Key, typeof(String));
                }
                catch
                {
                    return DefaultValue;
                }
            }
        }

        public object this[string Key, Type ValueType]
        {
            get
            {
                return ConfigReader.GetValue(Key, ValueType);
            }
        }

        public object this[string Key, Type ValueType, object DefaultValue]
        {
            get
            {
                try
                {
                    return ConfigReader.GetValue(Key, ValueType);
                }
                catch
                {
                    return DefaultValue;
                }
            }
        }

        public IComparable this[string Key, Type ValueType, IComparable DefaultValue, IComparable Min, IComparable Max]
        {
            get
            {
                try
                {
                    IComparable result = ConfigReader.GetValue(Key, ValueType) as IComparable;
                    // A value that is not IComparable becomes null here. Calling CompareTo on it
                    // throws into the catch, so that case also yields the default.
                    if (result.CompareTo(Min) >= 0 && result.CompareTo(Max) <= 0)
                        return result;
                    return DefaultValue;
                }
                catch
                {
                    return DefaultValue;
                }
            }
        }
    }
}
