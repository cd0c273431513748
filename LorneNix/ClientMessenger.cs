/*
 * Incoming text is deserialised into ScanSettings. Each reply is an anonymous object that Json.NET
 * turns into a JObject, with MessageType prepended, and sends compact over the socket. Every
 * sender except IsAlive and RequestLicense carries the caller's EventId back, and byte arrays
 * travel as base64 text.
 */
using System;
using System.Collections.Generic;
using Fleck;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads the page's messages and sends the agent's replies: one JSON object per call, whose
/// MessageType is the name of the method that sends it.
/// </summary>
public static class ClientMessenger
{
    /// <summary>
    /// Returns the message as a ScanSettings, or null for text that is not such JSON.
    /// </summary>
    public static ScanSettings ProcessMessage(IWebSocketConnection socket, string textMessage)
    {
        // Json.NET ignores unknown fields, so "{}" yields a ScanSettings with default members, not
        // null; a JSON array or malformed text throws a JsonException subtype and gives null.
        try
        {
            return JsonConvert.DeserializeObject<ScanSettings>(textMessage);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static void Send(IWebSocketConnection socket, string messageType, object fields)
    {
        // Each anonymous member becomes a property with the same name and casing, and a null
        // member becomes a JSON null.
        var message = JObject.FromObject(fields);
        // AddFirst puts MessageType ahead of the fields; IsAlive's empty object goes out as
        // {"MessageType":"IsAlive"}.
        message.AddFirst(new JProperty("MessageType", messageType));
        socket.Send(message.ToString(Formatting.None));
    }

    public static void IsAlive(IWebSocketConnection socket)
    {
        Send(socket, nameof(IsAlive), new { });
    }

    public static void RequestLicense(IWebSocketConnection socket, string message, bool licensed)
    {
        Send(socket, nameof(RequestLicense), new { Message = message, Licensed = licensed });
    }

    public static void FoundScanners(IWebSocketConnection socket, List<string> scanners, string configVar, string eventId)
    {
        Send(socket, nameof(FoundScanners), new { Scanners = scanners, ConfigVar = configVar, EventId = eventId });
    }

    public static void FoundCapabilities(IWebSocketConnection socket, Dictionary<string, object> capabilities, string configVar, string eventId)
    {
        Send(socket, nameof(FoundCapabilities), new { Capabilities = capabilities, ConfigVar = configVar, EventId = eventId });
    }

    public static void ReceivedCapabilities(IWebSocketConnection socket, string capabilitiesJson, string configVar, string eventId)
    {
        // The string must hold a JSON object, or JObject.Parse throws before anything is sent; it
        // is nested as an object, not as quoted text.
        Send(socket, nameof(ReceivedCapabilities), new { Capabilities = JObject.Parse(capabilitiesJson), ConfigVar = configVar, EventId = eventId });
    }

    public static void ShowServerError(IWebSocketConnection socket, string message, string eventId, bool isError)
    {
        Send(socket, nameof(ShowServerError), new { Message = message, IsError = isError, EventId = eventId });
    }

    public static void ShowScannedImage(IWebSocketConnection socket, string fileName, byte[] data, string eventId)
    {
        // For example, bytes 1, 2, 3 become "AQID"; a null array throws ArgumentNullException
        // before sending.
        Send(socket, nameof(ShowScannedImage), new { FileName = fileName, Data = Convert.ToBase64String(data), EventId = eventId });
    }

    /// <summary>
    /// The haveLimit text goes out under the key Limit.
    /// </summary>
    public static void ScanFinished(IWebSocketConnection socket, string haveLimit, string eventId)
    {
        Send(socket, nameof(ScanFinished), new { Limit = haveLimit, EventId = eventId });
    }

    /// <summary>
    /// Sends one file of a download.
    /// </summary>
    public static void ShowScannedForAction(IWebSocketConnection socket, string downloadMode, string fileName, byte[] data, string eventId)
    {
        Send(socket, nameof(ShowScannedForAction), new { DownloadMode = downloadMode, FileName = fileName, Data = Convert.ToBase64String(data), EventId = eventId });
    }

    /// <summary>
    /// Closes a download, after its files.
    /// </summary>
    public static void ShowScannedForAction(IWebSocketConnection socket, string downloadMode, string fileName, string pages, bool isMultiPageFile, string haveLimit, string eventId)
    {
        // Both overloads share one MessageType and differ only in fields: this one carries Pages,
        // IsMultiPageFile and Limit instead of Data.
        Send(socket, nameof(ShowScannedForAction), new { DownloadMode = downloadMode, FileName = fileName, Pages = pages, IsMultiPageFile = isMultiPageFile, Limit = haveLimit, EventId = eventId });
    }
}
