/*
 * Hosts a loopback WebSocket server through which local clients drive TWAIN scanners with text
 * messages. StartServer picks a free port from the configured range and gives every accepted
 * socket handlers for open, close, error and message. Opening registers the socket with
 * SessionManager, and each later request fetches that socket's session and its TWAIN instance.
 * Messages are parsed by ClientMessenger and dispatched on MessageType to licensing, scanner and
 * capability queries, capability changes and two kinds of scan, with most replies sent back
 * through ClientMessenger on the same socket. StopServer clears every session and disposes the
 * server.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Win32;

using Fleck;
using TwainScanning;

public static class ScanSocketHost
{
    private static WebSocketServer webSocketServer;

    /// <summary>
    /// Formats the result as message: 'ext'; for example, ("Error during Scan", "bad name") gives
    /// Error during Scan: 'bad name'.
    /// </summary>
    static private string GetErrorMessage(string message, string ext)
    {
       return message + ": '" + ext + "'";
    }

    public static void StartServer()
    {
        var portFrom = SettingsStore.GetSettings().FromPort;
        var portTo = SettingsStore.GetSettings().ToPort;

        // The port is searched for inside the FromPort..ToPort range taken from the stored
        // settings.
        var availablePort = NetPortTools.FindFreePort(portFrom, portTo);

        // Zero means no port in the range was free; the server is then never created, and
        // StopServer finds webSocketServer still null.
        if (availablePort == 0)
        {
            Logger.GetInstance().WriteEntry("Ports are unavailable", LogLevel.High);
            return;
        }

        Logger.GetInstance().Write("LorneNix - Port set from " + availablePort.ToString(), LogLevel.High, true);

        webSocketServer = new WebSocketServer("ws://127.0.0.1:" +
                                              availablePort.ToString(), true)
        {
            RestartAfterListenError = true
        };

        // Fleck runs this callback once for each accepted connection, so every handler below
        // closes over its own socket.
        webSocketServer.Start(socket =>
        {
            // On a terminal server the loopback port is shared by every user session, so a client
            // is kept only when its client port belongs to the current session; on other machines
            // every local connection is accepted.
            socket.OnOpen = () =>
            {
                //Reject untrasted connection
                if (NetPortTools.IsTerminalServer() &&
                    !NetPortTools.IsPortOwnedByCurrentSession
                            (webSocketServer.Port, socket.ConnectionInfo.ClientPort))
                {
                    // Closing here returns before AddConnection, so a rejected socket never gets
                    // a session entry.
                    socket.Close();
                    Console.WriteLine("Untrusted connection has been rejected");
                    return;
                }

                // The socket must be registered before any message arrives, because every handler
                // below looks its session up with GetConnection(socket).
                SessionManager.AddConnection(socket);
                ClientMessenger.IsAlive(socket);

                Console.WriteLine("Connected. Total of Connections = " + SessionManager.CountConnections().ToString());
            };

            // Drops the socket's session so later counts and lookups no longer include it.
            socket.OnClose = () =>
            {
                Console.WriteLine("Closed");
                SessionManager.RemoveConnection(socket);
            };

            // Errors are only printed and logged; the socket's session stays registered here and
            // is removed only through OnClose.
            socket.OnError = (excep) =>
            {
                var message = "Socket communication Error:" + excep.Message;
                Console.WriteLine(message);
                Logger.GetInstance().WriteEntry(message, LogLevel.Critical);
                return;
            };

            // ClientMessenger parses the text; a null model means there is nothing to dispatch,
            // and a MessageType with no matching case is ignored.
            socket.OnMessage = textMessage =>
            {
                var messageModel = ClientMessenger.ProcessMessage(socket, textMessage);
                if (messageModel == null)
                    return;

                switch (messageModel.MessageType)
                {
                    // The license is applied before GetLicensed is read, and the same flag goes
                    // both into the TWAIN instance's configuration array and into the license
                    // reply to the client.
                    case "LoadConfiguration":
                        {
                            LicenseState.ApplyLicense(messageModel.CompanyName,
                                                      messageModel.Config);

                            if (LicenseState.GetLicensed())
                            {
                                DeviceService.ShowMessage("TWTWC15 - Template Loaded.", "Licensed");
                            }
                            else
                            {
                                DeviceService.ShowMessage("TWTWC15 - Template Loaded.", "TWTWC15 - Template Loaded.");
                            }

                            // LoadConfiguration receives its values by position: the company name,
                            // then the config, then the license flag.
                            SessionManager.GetConnection(socket)
                                          .GetTwainInstance()
                                          .LoadConfiguration(new object[]
                                                             {
                                                                 messageModel.CompanyName,
                                                                 messageModel.Config,
                                                                 LicenseState.GetLicensed()
                                                             });

                            ClientMessenger.RequestLicense(socket,
                                                           LicenseState.GetStatusMessage(),
                                                           LicenseState.GetLicensed());

                            GlobalConfig.MaxBMPResolution = SettingsStore.GetSettings().MaxBMPResolution; //Setting the MaxResolution through GlobalConfig static variable
                            GlobalConfig.UseMemoryOptimization = true; //Defining the Memory optimization

                            break;
                        }
                    // Any failure goes back to this client as a server error carrying the
                    // request's EventId; GetConfigVar is called with an empty device name here.
                    case "RequestScanners":
                        {
                            try
                            {
                                var scanners = DeviceService.GetScanners();
                                var scannerString = DeviceService.GetConfigVar(string.Empty);
                                ClientMessenger.FoundScanners(socket,
                                                              scanners, 
                                                              scannerString,
                                                              messageModel.EventId);
                            }
                            catch (Exception excep)
                            { 
                                ClientMessenger.ShowServerError(socket,
                                                                ("Request Scanners: " + excep.Message),
                                                                messageModel.EventId, true);
                            }
                            break;
                        }
                    // Only the capabilities named in CapNames are looked up for the given device,
                    // and that device's config string is sent along with the result.
                    case "EnumerateCapabilities":
                        {
                            try
                            {
                                ClientMessenger.FoundCapabilities(socket,
                                                                  DeviceService.GetCapabilities
                                                                       (messageModel.DeviceName,
                                                                        messageModel.CapNames),
                                                                  DeviceService.GetConfigVar(messageModel.DeviceName),
                                                                  messageModel.EventId);
                            }
                            catch (Exception excep)
                            {
                                ClientMessenger.ShowServerError(socket,
                                                                ("Enumerate: " + excep.Message),
                                                                messageModel.EventId, true);
                            }                      
                            break;
                        }
                    case "RequestCapabilities":
                        {
                            try
                            {
                                // IgnoreCurrentValues comes from the client, while the third
                                // argument is fixed at false.
                                ClientMessenger.ReceivedCapabilities(socket,
                                                                     DeviceService.GetCapabilitiesAsJSON 
                                                                          (messageModel.DeviceName,
                                                                           messageModel.IgnoreCurrentValues,
                                                                           false),
                                                                     DeviceService.GetConfigVar(messageModel.DeviceName),
                                                                     messageModel.EventId);
                            }
                            catch (Exception excep)
                            {
                                ClientMessenger.ShowServerError(socket,
                                                                ("Request Capabilities: " + excep.Message),
                                                                messageModel.EventId, true); 
                            }
                            break;
                        }
                    case "SetCapabilities":
                        {
                            // Settings are reloaded from storage first, so a MaxBMPResolution
                            // changed there since the last load reaches GlobalConfig before the
                            // capabilities are applied.
                            SettingsStore.LoadSettings();

                            if (SettingsStore.GetSettings().MaxBMPResolution != GlobalConfig.MaxBMPResolution) //Checks if the Max resolution has changed
                            {
                                GlobalConfig.MaxBMPResolution = SettingsStore.GetSettings().MaxBMPResolution; //Setting the MaxResolution through GlobalConfig static variable
                            }

                            SessionManager.GetConnection(socket)
                                          .GetTwainInstance()
                                          .SetCapabilities(messageModel);
                            break;
                        }
                    case "Scan":
                        {
                            try
                            {
                                // Validation runs first; a non-empty result is the error text, and
                                // the break below leaves the switch without scanning.
                                var validationResult = FileStore.ValidateFileName(messageModel.ScannedFileSettings.FileName,
                                                                                  messageModel.ScannedFileSettings.IsMultiPageFile);

                                if (!String.IsNullOrEmpty(validationResult))
                                {
                                    ClientMessenger.ShowServerError(socket, GetErrorMessage("Error during Scan", validationResult), messageModel.EventId, true);
                                    break;
                                }
                                
                                SettingsStore.LoadSettings();

                                // Filled through ref by GetLimitedFilesImage and passed unchanged
                                // to the client in ScanFinished.
                                var haveLimit = "";
                                var resultImages = SessionManager.GetConnection(socket)
                                                                 .GetTwainInstance()
                                                                 .GetLimitedFilesImage(messageModel.ScannedFileSettings, ref haveLimit);

                                for (int index = 0; index < resultImages.Count; index++)
                                {
                                    var filePath = resultImages[index];

                                    // Each result file is read fully into memory and deleted
                                    // before its bytes are sent, so the temporary file is gone
                                    // even if sending fails.
                                    var bytes = File.ReadAllBytes(filePath);
                                    //Deleting temporary file
                                    File.Delete(filePath);

                                    // A null FileName becomes an empty string so the Path calls
                                    // below always get a string.
                                    var fileName = messageModel.ScannedFileSettings.FileName ?? string.Empty;

                                    // With several images the name gets a 1-based suffix before
                                    // the extension: scan.pdf with three images gives scan_1.pdf,
                                    // scan_2.pdf and scan_3.pdf. A single image keeps the name as
                                    // is, and an empty name with several images gives _1, _2 and
                                    // so on.
                                    if (resultImages.Count > 1)
                                    {
                                        fileName = string.Format("{0}_{1}{2}", 
                                                                Path.GetFileNameWithoutExtension(fileName), 
                                                                index + 1, 
                                                                Path.GetExtension(fileName));
                                    }
                                    
                                    ClientMessenger.ShowScannedImage(socket, fileName, bytes, messageModel.EventId);
                                    
                                    // Drops the reference to the buffer before the next file is
                                    // read.
                                    bytes = null;
                                }
                                
                                // Sent once after the loop, including when the result list is
                                // empty.
                                ClientMessenger.ScanFinished(socket,
                                                             haveLimit,
                                                             messageModel.EventId);
                            }
                            catch (Exception excep)
                            {
                                ClientMessenger.ShowServerError(socket,
                                                                ("Scan Error: " + excep.Message),
                                                                messageModel.EventId, true);
                            }
                            break;
                        }
                    // Uses the same validation and settings reload as Scan, but the file source
                    // and cleanup depend on DownloadMode; a null DownloadMode throws, and the
                    // catch below reports it.
                    case "DownloadMode":       
                        {
                            try
                            {
                                var validationResult = FileStore.ValidateFileName(messageModel.ScannedFileSettings.FileName,
                                                                                  messageModel.ScannedFileSettings.IsMultiPageFile);
                            
                                if (!String.IsNullOrEmpty(validationResult))
                                {
                                    ClientMessenger.ShowServerError(socket, GetErrorMessage("Error during Scan", validationResult), messageModel.EventId, true);
                                    break;
                                }
                            
                                var haveLimit = "";
                                var paths = new List<string>();

                                SettingsStore.LoadSettings();

                                // singleFile asks for files meant for direct sending and leaves
                                // them on disk afterwards; any other mode gets the image files and
                                // deletes each one after it is sent.
                                if (messageModel.DownloadMode.Equals("singleFile"))
                                {
                                    paths = SessionManager.GetConnection(socket)
                                                          .GetTwainInstance()
                                                          .GetLimitedFilesForDirectSend(messageModel.ScannedFileSettings, 
                                                                                        ref haveLimit);
                                }
                                else
                                {
                                    paths = SessionManager.GetConnection(socket)
                                                          .GetTwainInstance()
                                                          .GetLimitedFilesImage(messageModel.ScannedFileSettings,
                                                                                ref haveLimit);
                                }

                                foreach (var path in paths)
                                {
                                    var bytes = File.ReadAllBytes(path);
                                    // Each file is sent under the request's own FileName, without
                                    // the numbered suffix that Scan adds.
                                    ClientMessenger.ShowScannedForAction(socket,
                                                                         messageModel.DownloadMode,
                                                                         messageModel.ScannedFileSettings.FileName,
                                                                         bytes, messageModel.EventId);
                                    bytes = null;
                                
                                    if (!messageModel.DownloadMode.Equals("singleFile"))
                                        File.Delete(path);
                                }

                                // This overload ends the sequence with the pages text, the
                                // multi-page flag and haveLimit instead of file bytes.
                                ClientMessenger.ShowScannedForAction(socket,
                                                                     messageModel.DownloadMode,
                                                                     messageModel.ScannedFileSettings.FileName,
                                                                     messageModel.ScannedFileSettings.Pages,
                                                                     messageModel.ScannedFileSettings.IsMultiPageFile, 
                                                                     haveLimit, messageModel.EventId);
                            }
                            catch (Exception excep)
                            {
                                ClientMessenger.ShowServerError(socket,
                                                                ("DownloadMode: " + excep.Message), 
                                                                messageModel.EventId, true);
                            }
                            break;
                        }
                }
            };
        });
    }

    /// <summary>
    /// Sessions are dropped before the server is disposed; the null-conditional call covers a
    /// StartServer that found no free port or never ran.
    /// </summary>
    public static void StopServer()
    {
        SessionManager.RemoveAllConnections();
        webSocketServer?.Dispose();
    }
}
