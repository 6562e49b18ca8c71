/*
 * Changes the live ConnectionStringSettings object that ConfigurationManager hands out. Code that
 * reads the connection string after the constructor sees the new value until Dispose puts the
 * saved one back.
 */
using System;
using System.Configuration;
using System.Reflection;

namespace AutoWeighingSystem.Tests
{
    /// <summary>
    /// Points the program's connection string elsewhere for one test and puts it back on Dispose.
    /// </summary>
    internal sealed class ConnectionStringScope : IDisposable
    {
        private readonly ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[Common.Mtd.ConnectionStringName];
        private readonly string saved;

        public ConnectionStringScope(string connectionString)
        {
            saved = settings.ConnectionString;
            Set(connectionString);
        }

        private void Set(string value)
        {
            // The settings are read-only once loaded, so clearing the private flag by reflection
            // allows the write. A field name the running runtime lacks is skipped.
            foreach (string name in new[] { "_bReadOnly", "readOnly" })
            {
                FieldInfo f = typeof(ConfigurationElement).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (f != null) f.SetValue(settings, false);
            }
            settings.ConnectionString = value;
        }

        public void Dispose()
        {
            Set(saved);
        }
    }
}
