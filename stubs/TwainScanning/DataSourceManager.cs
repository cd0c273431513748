// Stand-in for the TWAIN source manager: holds two virtual sources.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TwainScanning
{
    public static class DataSourceManager
    {
        const string Manufacturer = "Virtual TWAIN", ProductName = "Source Manager";
        const int MajorVersion = 2, MinorVersion = 4;

        /// <summary>
        /// There are two fixed virtual sources, whereas a TWAIN source manager lists the sources
        /// installed on the machine.
        /// </summary>
        static readonly List<DataSource> sources = new List<DataSource>
        {
            new DataSource("Virtual Flatbed", "Flatbed", 1, false),
            new DataSource("Virtual Duplex Feeder", "Document Feeder", 5, true),
        };

        public static string Identity => $"{Manufacturer} {ProductName} {MajorVersion}.{MinorVersion}";

        public static IList<DataSource> GetSources() => sources.AsReadOnly();

        public static DataSource OpenSource(string name) =>
            sources.FirstOrDefault(s => s.Name == name) ?? throw new ArgumentException($"No TWAIN source named '{name}'");
    }
}
