using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TwainScanning;
using TwainScanning.NativeStructs;

/// <summary>
/// Answers the page's questions about the TWAIN sources. Capability names are the TwainProperties
/// property names, which TwCap shares.
/// </summary>
public static class DeviceService
{
    public static void ShowMessage(string text, string caption)
    {
        Console.WriteLine(caption + ": " + text);
    }

    public static List<string> GetScanners()
    {
        return DataSourceManager.GetSources().Select(source => source.Name).ToList();
    }

    /// <summary>
    /// The identity text of the named source, or of the source manager for an empty name.
    /// </summary>
    public static string GetConfigVar(string deviceName)
    {
        return string.IsNullOrEmpty(deviceName) ? DataSourceManager.Identity : DataSourceManager.OpenSource(deviceName).Identity;
    }

    /// <summary>
    /// The supported, current and default values of each asked capability that the source
    /// supports; of all it supports when none is asked.
    /// </summary>
    public static Dictionary<string, object> GetCapabilities(string deviceName, string[] capNames)
    {
        var source = DataSourceManager.OpenSource(deviceName);
        var caps = source.SupportedCaps.AsEnumerable();
        if (capNames != null && capNames.Length > 0)
        {
            caps = caps.Where(cap => capNames.Contains(cap.ToString()));
        }
        return caps.Select(source.GetCapability)
                   .ToDictionary(capability => capability.Cap.ToString(),
                                 capability => (object)new
                                 {
                                     Supported = capability.SupportedValues,
                                     Current = capability.CurrentValue,
                                     Default = capability.DefaultValue
                                 });
    }

    /// <summary>
    /// The source's current (or, ignoring them, default) values as TwainProperties JSON, without
    /// the capabilities it does not have.
    /// </summary>
    public static string GetCapabilitiesAsJSON(string deviceName, bool ignoreCurrentValues, bool indented)
    {
        var source = DataSourceManager.OpenSource(deviceName);
        var settings = new TwainProperties();
        foreach (TwCap cap in source.SupportedCaps)
        {
            var capability = source.GetCapability(cap);
            typeof(TwainProperties).GetProperty(cap.ToString())
                                 .SetValue(settings, ignoreCurrentValues ? capability.DefaultValue : capability.CurrentValue);
        }
        return JsonConvert.SerializeObject(settings,
                                           indented ? Formatting.Indented : Formatting.None,
                                           new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
    }
}
