/*
 * Writes log lines to rotating files through one process-wide instance whose settings come from an
 * INI file. GetInstance creates the single Logger under syncRoot. The constructor and
 * SetRegistryLocation load configuration by locating the INI file (derived from the process file,
 * the assembly folder or a registry value), reading each setting with the current value as
 * default, and checking whether a matching private key is present. WriteEntry filters each message
 * by the enabled flag, level, whitelist and blacklist, picks a file through getLogPath, and
 * appends the line. The line is RSA-encrypted unless plain output is chosen or the private key was
 * found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using System.Text;

/// <summary>
/// Instances come only from GetInstance, since the constructor is private.
/// </summary>
internal sealed class Logger
{
    private static Logger instance;
    private RegistryTarget registryLocation;
    /// <summary>
    /// Starts with LoggerConfig's own defaults, and every INI read below falls back to the value
    /// already held here.
    /// </summary>
    private LoggerConfig config = new LoggerConfig();
    /// <summary>
    /// The category is the source name used by Write and the two-argument WriteEntry, and it is
    /// what the whitelist and blacklist are matched against.
    /// </summary>
    private string category = string.Empty;

    private Logger()
    {
        LoadConfigurationSafely();
    }

    internal RegistryTarget GetRegistryLocation()
    {
        return registryLocation;
    }
    /// <summary>
    /// Configuration is reloaded because the registry location is one of the places getConfigPath
    /// looks for the INI file.
    /// </summary>
    internal void SetRegistryLocation(RegistryTarget location)
    {
        registryLocation = location;
        LoadConfigurationSafely();
    }
    public static Logger GetInstance()
    {
        // Lazy creation runs under the same syncRoot that WriteEntry uses, so two threads cannot
        // create two instances.
        lock (syncRoot)
        {
            if (instance == null)
            {
                instance = new Logger();
            }
        }
        return instance;
    }
    /// <summary>
    /// Each line is a resource format string filled with one fact about the assembly, process, user
    /// or runtime. An exception anywhere in the outer block adds one error line and returns the
    /// lines gathered so far, so the list may be partial.
    /// </summary>
    public static List<string> CollectEnvironmentInfo()
    {
        List<string> lines = new List<string>();
        try
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = assembly.GetName();
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            lines.Add(string.Format(ResourceLoader.GetString(415315940), assembly.FullName));
            lines.Add(string.Format(ResourceLoader.GetString(415315905), versionInfo.ProductVersion));
            lines.Add(string.Format(ResourceLoader.GetString(415315931), Environment.CommandLine));
            lines.Add(string.Format(ResourceLoader.GetString(415315890), Environment.CurrentDirectory));
            lines.Add(string.Format(ResourceLoader.GetString(415315853), Environment.OSVersion));
            lines.Add(string.Format(ResourceLoader.GetString(415315809), WindowsIdentity.GetCurrent().Name));
            lines.Add(string.Format(ResourceLoader.GetString(415315780), Environment.UserName));
            lines.Add(string.Format(ResourceLoader.GetString(415315748), Environment.UserDomainName));
            lines.Add(string.Format(ResourceLoader.GetString(415315721), Environment.UserInteractive));
            lines.Add(string.Format(ResourceLoader.GetString(415315655), Environment.Version.Major, Environment.Version.Minor));
            lines.Add(string.Format(ResourceLoader.GetString(415315641) + assembly.ImageRuntimeVersion));
            lines.Add(string.Format(ResourceLoader.GetString(415315615), IntPtr.Size == 4));
            lines.Add(string.Format(ResourceLoader.GetString(415315583) + assemblyName.ProcessorArchitecture.ToString()));
            try
            {
                // Only the first loaded assembly whose name starts with the resource prefix is
                // reported. A failure here adds its own line, and the report continues.
                foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
                {
                    AssemblyName loadedName = loaded.GetName();
                    if (loadedName.Name.StartsWith(ResourceLoader.GetString(415315495)))
                    {
                        lines.Add(string.Format(ResourceLoader.GetString(415315508) + loadedName.Version?.ToString()));
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                lines.Add(ResourceLoader.GetString(415315426) + ex.Message);
            }
            // Only the five variables named in wanted are listed, matched by exact, case-sensitive
            // key and in the dictionary's enumeration order.
            IDictionary variables = Environment.GetEnvironmentVariables();
            List<string> wanted = new List<string> { ResourceLoader.GetString(415315367), ResourceLoader.GetString(415315391), ResourceLoader.GetString(415315346), ResourceLoader.GetString(415315301), ResourceLoader.GetString(415315266) };
            foreach (DictionaryEntry entry in variables)
            {
                if (wanted.Contains(entry.Key.ToString()))
                {
                    lines.Add(string.Format(ResourceLoader.GetString(415315293), entry.Key, entry.Value));
                }
            }
        }
        catch (Exception ex)
        {
            lines.Add(ResourceLoader.GetString(415315243) + ex.Message);
        }
        return lines;
    }
    public void WriteEnvironmentReport(LogLevel level)
    {
        // The header and footer are always written at Debug while the body uses the caller's
        // level, so under a higher threshold the body can appear without them.
        GetInstance().WriteEntry(ResourceLoader.GetString(415315225), LogLevel.Debug);
        foreach (string line in CollectEnvironmentInfo())
        {
            GetInstance().WriteEntry(line, level);
        }
        GetInstance().WriteEntry(ResourceLoader.GetString(415315196), LogLevel.Debug);
    }
    /// <summary>
    /// This field is static with an initializer, so it exists before GetInstance first locks on it.
    /// </summary>
    private static object syncRoot = new object();
    /// <summary>
    /// Any exception during loading is swallowed, so a bad file leaves the config at whatever
    /// values were set before it.
    /// </summary>
    public void LoadConfigurationSafely()
    {
        try
        {
            this.loadConfiguration();
        }
        catch (Exception)
        {
        }
    }
    private string getAssemblyDirectory()
    {
        // CodeBase is a URI, so its path is unescaped before the directory is taken; for example,
        // %20 becomes a space.
        UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
        return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
    }
    private string getConfigPath()
    {
        // The order of preference is a file derived from the process executable path, then one in
        // the assembly folder, then the registry path. If none exists, the base-directory path is
        // returned even though it is missing, and loadConfiguration then skips reading.
        string path = AppDomain.CurrentDomain.BaseDirectory + ResourceLoader.GetString(415315165);
        string processPath = Process.GetCurrentProcess().MainModule.FileName + ResourceLoader.GetString(415315121);
        string assemblyPath = getAssemblyDirectory() + ResourceLoader.GetString(415315132);
        string registryPath = getRegistryConfigPath();
        if (File.Exists(processPath))
        {
            path = processPath;
        }
        else if (File.Exists(assemblyPath))
        {
            path = assemblyPath;
        }
        else
        {
            if (File.Exists(registryPath))
            {
                path = registryPath;
            }
        }
        return path;
    }
    private string getRegistryConfigPath()
    {
        RegistryKey key;
        // Returns empty when no location is set, the hive is neither CurrentUser nor LocalMachine,
        // the key is missing, or an exception occurs. A value that is not a string gives null
        // through the as cast.
        string result = string.Empty;
        key = null;
        try
        {
            if (this.GetRegistryLocation() == null)
            {
                return result;
            }
            switch (this.GetRegistryLocation().GetHive())
            {
            case RegistryHive.CurrentUser:
                key = Registry.CurrentUser.OpenSubKey(this.GetRegistryLocation().GetKeyName(), false);
                break;
            case RegistryHive.LocalMachine:
                key = Registry.LocalMachine.OpenSubKey(this.GetRegistryLocation().GetKeyName(), false);
                break;
            }
            if (key != null)
            {
                var value = key.GetValue(this.GetRegistryLocation().GetValueName());
                if (value != null)
                {
                    result = value as String;
                }
                key.Close();
            }
        }
        catch (Exception)
        {
        }
        return result;
    }
    private void loadConfiguration()
    {
        try
        {
            string path = getConfigPath();
            if (File.Exists(path))
            {
                IniFile ini = new IniFile(path);
                // Every setting is read from the same INI section with the current value as
                // default, so absent keys keep their defaults. Numbers and booleans that fail to
                // parse also keep the current value.
                this.config.SetWhiteList(ini.ReadValue(ResourceLoader.GetString(415315089), ResourceLoader.GetString(415315099), this.config.GetWhiteList()));
                this.config.SetBlackList(ini.ReadValue(ResourceLoader.GetString(415315089), ResourceLoader.GetString(415315057), this.config.GetBlackList()));
                this.config.SetFileName(ini.ReadValue(ResourceLoader.GetString(415315089), ResourceLoader.GetString(415315015), this.config.GetFileName()));
                this.config.SetFolder(ini.ReadValue(ResourceLoader.GetString(415315089), ResourceLoader.GetString(415315030), this.config.GetFolder()));
                this.config.SetFileCount(int.TryParse(ini.ReadValue(ResourceLoader.GetString(415315089), ResourceLoader.GetString(415314979), this.config.GetFileCount().ToString()), out int fileCount) ? fileCount : this.config.GetFileCount());
                this.config.SetFileSizeMB(int.TryParse(ini.ReadValue(ResourceLoader.GetString(415315089), ResourceLoader.GetString(415314999), this.config.GetFileSizeMB().ToString()), out int fileSizeMB) ? fileSizeMB : this.config.GetFileSizeMB());
                this.config.SetWriteThreadInfo(bool.TryParse(ini.ReadValue(ResourceLoader.GetString(415315089), ResourceLoader.GetString(415314953), this.config.GetWriteThreadInfo().ToString()), out bool writeThreadInfo) ? writeThreadInfo : this.config.GetWriteThreadInfo());
                this.config.SetWriteToConsole(bool.TryParse(ini.ReadValue(ResourceLoader.GetString(415315089), ResourceLoader.GetString(415314974), this.config.GetWriteToConsole().ToString()), out bool writeToConsole) ? writeToConsole : this.config.GetWriteToConsole());
                this.config.SetLevel(getLogLevel(ini.ReadValue(ResourceLoader.GetString(415315089), ResourceLoader.GetString(415314930), getLevelName(this.config.GetLevel()))));
                this.config.SetKeyPath(ini.ReadValue(ResourceLoader.GetString(415315089), ResourceLoader.GetString(415314942), this.config.GetKeyPath()));
                // Enabled works differently: its default is a resource string rather than the
                // current value, and anything that does not parse as a boolean turns logging off.
                this.config.SetEnabled(bool.TryParse(ini.ReadValue(ResourceLoader.GetString(415315089), ResourceLoader.GetString(415314903), ResourceLoader.GetString(415314853)), out bool enabled) && enabled);
                // Environment references in the folder and file name are expanded only after both
                // are read. The size limit is applied once the count and size are both known.
                this.config.SetFolder(environmentVariableParse(this.config.GetFolder()));
                this.config.SetFileName(environmentVariableParse(this.config.GetFileName()));
                limitLogSize();
            }
            // The key check runs even when no INI file exists, so a key path from the environment
            // still decides whether lines are written unencrypted.
            this.config.SetPrivateKeyFound(isPrivateKeyFound());
        }
        catch (Exception)
        {
        }
    }
    private bool isPrivateKeyFound()
    {
        bool result = false;
        string keyPath = string.Empty;
        // The configured key path wins. Otherwise the code tries the environment variable named by
        // the same resource string that serves as the INI key name.
        if (!string.IsNullOrEmpty(this.config.GetKeyPath()))
        {
            keyPath = this.config.GetKeyPath();
        }
        else if (Environment.GetEnvironmentVariable(ResourceLoader.GetString(415314942)) != null)
        {
            keyPath = Environment.GetEnvironmentVariable(ResourceLoader.GetString(415314942));
        }
        string probe = ResourceLoader.GetString(415314865);
        // A round trip proves the key file matches: the probe is encrypted with the embedded
        // public key and decrypted with the file's key. A missing file or a failed decrypt returns
        // the ciphertext unchanged, which does not equal the probe, so the result is false.
        if (decryptStr(encryptStr(probe), keyPath) == probe)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }
    private void limitLogSize()
    {
        // Caps the total across all files at 2000 MB by shrinking the per-file size with integer
        // division. For example, 10 files of 500 MB (5000 in total) become 200 MB each, 3 files of
        // 1000 MB become 666 MB each, and a single 3000 MB file becomes 2000. Zero or negative
        // values skip the cap.
        if (this.config.GetFileCount() > 0 && this.config.GetFileSizeMB() > 0)
        {
            if (this.config.GetFileCount() * this.config.GetFileSizeMB() > 2000)
            {
                if (this.config.GetFileCount() == 1)
                {
                    this.config.SetFileSizeMB(2000);
                    return;
                }
                int perFile = 2000 / this.config.GetFileCount();
                this.config.SetFileSizeMB(perFile);
            }
        }
    }
    private string environmentVariableParse(string text)
    {
        string result = text;
        try
        {
            Regex regex = new Regex(ResourceLoader.GetString(415314876), RegexOptions.IgnoreCase);
            // Each match of the resource pattern, with the marker string removed, is looked up as
            // an environment variable and replaced in the result. An unset variable yields null,
            // and String.Replace with null deletes the match. On an exception, the text
            // substituted so far is returned.
            for (Match match = regex.Match(text); match.Success; match = match.NextMatch())
            {
                string value = Environment.GetEnvironmentVariable(match.Value.Replace(ResourceLoader.GetString(415314829), string.Empty));
                result = result.Replace(match.Value, value);
            }
        }
        catch (Exception)
        {
        }
        return result;
    }
    private LogLevel getLogLevel(string name)
    {
        // Unrecognised names map to Info. getLevelName is the inverse, so a level survives the
        // round trip through the INI default.
        if (name == ResourceLoader.GetString(415314837))
        {
            return LogLevel.Debug;
        }
        if (name == ResourceLoader.GetString(415314784))
        {
            return LogLevel.Error;
        }
        if (name == ResourceLoader.GetString(415314797))
        {
            return LogLevel.Fatal;
        }
        return LogLevel.Info;
    }
    private string getLevelName(LogLevel level)
    {
        switch (level)
        {
        case LogLevel.Debug:
            return ResourceLoader.GetString(415314837);
        case LogLevel.Error:
            return ResourceLoader.GetString(415314784);
        case LogLevel.Fatal:
            return ResourceLoader.GetString(415314797);
        default:
            return ResourceLoader.GetString(415314809);
        }
    }
    private static string encryptStr(string text)
    {
        string keyXml = ResourceLoader.GetString(415314759);
        byte[] data = Encoding.UTF8.GetBytes(text);

        // The key generated for the constructor's size is replaced by the embedded key in
        // FromXmlString, so KeySize below is that key's size.
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(5120))
        {
            try
            {
                rsa.FromXmlString(keyXml);
                // OAEP (SHA-1) takes at most the key's length less 42 bytes at once, so a longer
                // text is encrypted a block at a time, each block on a line of its own.
                int blockSize = rsa.KeySize / 8 - 42;
                List<string> blocks = new List<string>();
                int offset = 0;
                // A do-while is used so that an empty text still yields one encrypted empty block
                // rather than an empty string.
                do
                {
                    // With a 5120-bit key each block holds 640 - 42 = 598 bytes, so a 1000-byte
                    // text becomes two lines, from blocks of 598 and 402 bytes.
                    byte[] block = new byte[Math.Min(blockSize, data.Length - offset)];
                    Array.Copy(data, offset, block, 0, block.Length);
                    blocks.Add(Convert.ToBase64String(rsa.Encrypt(block, true)));
                    offset += block.Length;
                } while (offset < data.Length);
                return string.Join(Environment.NewLine, blocks);
            }
            finally
            {
                // Clearing PersistKeyInCsp means the provider's key is not kept in its container
                // after disposal.
                rsa.PersistKeyInCsp = false;
            }
        }
    }
    /// <summary>
    /// Decrypts one Base64 block with the private key in the file at keyPath. A missing file or any
    /// failure returns the input unchanged instead of throwing.
    /// </summary>
    private static string decryptStr(string text, string keyPath)
    {
        if (!File.Exists(keyPath))
        {
            return text;
        }
        string keyXml = File.ReadAllText(keyPath);
        string result;
        using (var rsa = new RSACryptoServiceProvider(5120))
        {
            try
            {
                rsa.FromXmlString(keyXml);
                byte[] data = Convert.FromBase64String(text);
                byte[] plain = rsa.Decrypt(data, true);
                result = Encoding.UTF8.GetString(plain);
            }
            catch (Exception)
            {
                result = text;
            }
            finally
            {
                rsa.PersistKeyInCsp = false;
            }
        }
        return result;
    }
    /// <summary>
    /// Both shorter overloads pass the current category as the source, and only this one lets the
    /// caller force plain output.
    /// </summary>
    public void Write(string message, LogLevel level, bool plain)
    {
        WriteEntry(message, category, level, plain);
    }
    public void WriteEntry(string message, LogLevel level)
    {
        WriteEntry(message, category, level, false);
    }
    public void WriteEntry(string message, string source, LogLevel level, bool plain)
    {
        StreamWriter writer = null;
        // The lock serialises filtering, file selection and the append across threads in this
        // process. It does not coordinate writes from other processes.
        lock (syncRoot)
        {
            try
            {
                // The checks run in this order: enabled, level threshold, whitelist, blacklist. A
                // message is dropped when its level's enum value is below the configured one.
                if (!this.config.IsEnabled())
                {
                    return;
                }
                if (level < this.config.GetLevel())
                {
                    return;
                }
                if (!isLogWhiteApp(source))
                {
                    return;
                }
                if (isLogBlackApp(source))
                {
                    return;
                }
                string logPath;
                string logContent, processInfo, levelInfo;
                DateTime now = DateTime.Now;
                logPath = string.Empty;
                // Plain output goes to a file with a different extension from encrypted output,
                // and either the config or the caller can choose it.
                if (this.config.IsPlain() | plain)
                {
                    logPath = getLogPath(true);
                }
                else
                {
                    logPath = getLogPath(false);
                }
                if (!File.Exists(logPath))
                {
                    // File.Create returns an open stream, so it is closed at once before
                    // AppendText opens the file again.
                    File.Create(logPath).Close();
                }
                writer = File.AppendText(logPath);
                levelInfo = string.Format(ResourceLoader.GetString(415317933), (ResourceLoader.GetString(415317946) + getLevelName(level) + ResourceLoader.GetString(415317890)));
                processInfo = string.Format(ResourceLoader.GetString(415317933), (ResourceLoader.GetString(415317946) + Process.GetCurrentProcess().Id.ToString() + ResourceLoader.GetString(415317890)));
                // The line holds the timestamp, process id, level, source, message and optional
                // thread info, with separators and formats taken from resource strings.
                logContent = now.ToString(ResourceLoader.GetString(415317898)) + ResourceLoader.GetString(415317865) + processInfo + levelInfo + ResourceLoader.GetString(415317946) + source + ResourceLoader.GetString(415317873) + message + getThreadInfo();
                // Encryption is skipped when plain output is requested or when a matching private
                // key was found at load time. The console echo below gets the same, possibly
                // encrypted, text.
                if (!this.config.IsPlain() && !plain && !this.config.IsPrivateKeyFound())
                {
                    logContent = encryptStr(logContent);
                }
                if (this.config.GetWriteToConsole())
                {
                    Console.WriteLine(logContent);
                }
                writer.WriteLine(logContent);
                writer.Flush();
                // Returning here still runs the finally block, which closes the writer. Errors are
                // printed to the console and never reach the caller.
                return;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ResourceLoader.GetString(415317885) + ex.Message);
            }
            finally
            {
                try
                {
                    if (writer != null)
                    {
                        writer.Close();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ResourceLoader.GetString(415317885) + ex.Message);
                }
            }
        }
    }
    private string getThreadInfo()
    {
        // A null thread name concatenates as nothing, so an unnamed thread shows only its managed
        // id.
        if (!this.config.GetWriteThreadInfo())
        {
            return string.Empty;
        }
        string info = ResourceLoader.GetString(415317840);
        try
        {
            info += Thread.CurrentThread.Name;
            info += Thread.CurrentThread.ManagedThreadId.ToString();
        }
        catch (Exception)
        {
        }
        return ResourceLoader.GetString(415317855) + info + ResourceLoader.GetString(415317890);
    }
    /// <summary>
    /// Only the path root is checked for invalid characters. A blank path, or one that
    /// Path.GetPathRoot rejects with ArgumentException, returns false.
    /// </summary>
    private bool isValidPath(string path)
    {
        if (path.Trim() == string.Empty)
        {
            return false;
        }
        string root;
        try
        {
            root = Path.GetPathRoot(path);
        }
        catch (ArgumentException)
        {
            return false;
        }
        if (root.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        {
            return false;
        }
        return true;
    }
    private void createLogDirectory(string path)
    {
        if (!isValidPath(path))
        {
            return;
        }
        try
        {
            string current = string.Empty;
            // Splits on backslashes and creates each growing prefix in turn, each followed by the
            // separator string. Failures are ignored, and getDefaultDirPath falls back if the
            // folder still does not exist.
            string[] parts = path.Split(new char[] { '\\' });
            for (int i = 0; i < parts.Length; i++)
            {
                current = current + parts[i] + ResourceLoader.GetString(415317800);
                if (!Directory.Exists(current))
                {
                    Directory.CreateDirectory(current);
                }
            }
        }
        catch (Exception)
        {
        }
    }
    private string getDefaultDirPath()
    {
        try
        {
            // A null or empty folder setting means the application base directory, and so does a
            // folder that cannot be created.
            if ((( null == this.config.GetFolder())) || (this.config.GetFolder().Equals(string.Empty)))
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
            if ((( null != this.config.GetFolder())) && (!this.config.GetFolder().Equals(string.Empty)))
            {
                createLogDirectory(this.config.GetFolder());
            }
            if (Directory.Exists(this.config.GetFolder()))
            {
                return this.config.GetFolder();
            }
        }
        catch (Exception)
        {
        }
        return AppDomain.CurrentDomain.BaseDirectory;
    }
    private string getLogPath(bool plain)
    {
        string extension = ResourceLoader.GetString(415317808);
        string directory = getDefaultDirPath();
        string fileName;
        using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
        {
            fileName = identity.Name;
        }
        fileName = fileName.Replace('\\', '.');
        if (plain)
        {
            extension = ResourceLoader.GetString(415317819);
        }
        // This index-0 path built from the account name is what gets returned when the file count
        // is zero or less and no file name is configured, since the loop below then never runs.
        string path = directory + ResourceLoader.GetString(415317800) + fileName + ResourceLoader.GetString(415317770) + 0.ToString() + extension;
        if (!string.IsNullOrEmpty(this.config.GetFileName()))
        {
            fileName = this.config.GetFileName();
        }
        // In single-file mode (at most one file and a configured name), the file has no index and
        // is emptied once it reaches the limit. For example, 10 MB means 10,485,760 bytes.
        if (this.config.GetFileCount() <= 1 && !string.IsNullOrEmpty(this.config.GetFileName()))
        {
            path = directory + ResourceLoader.GetString(415317800) + this.config.GetFileName() + extension;
            FileInfo info = new FileInfo(path);
            if (File.Exists(path) && (ulong)info.Length >= (ulong)(this.config.GetFileSizeMB() * 1048576))
            {
                try
                {
                    File.WriteAllText(path, string.Empty);
                }
                catch (Exception)
                {
                }
            }
            return path;
        }
        // Rotation picks the first index whose file is missing or below the size limit. When every
        // file is full, the oldest file matching the name pattern is deleted and its path reused.
        for (int index = 0; index < this.config.GetFileCount(); index++)
        {
            path = directory + ResourceLoader.GetString(415317800) + fileName + ResourceLoader.GetString(415317770) + index.ToString() + extension;
            FileInfo info = new FileInfo(path);
            if (File.Exists(path) && (ulong)info.Length < (ulong)(this.config.GetFileSizeMB() * 1048576) || !File.Exists(path))
            {
                break;
            }
            if (index + 1 == this.config.GetFileCount())
            {
                path = getOldestLogFile(directory, fileName + ResourceLoader.GetString(415317778) + extension);
                try
                {
                    File.Delete(path);
                }
                catch (Exception)
                {
                }
                break;
            }
        }
        return path;
    }
    private string getOldestLogFile(string directory, string pattern)
    {
        string[] files;
        int i;
        DateTime[] times;
        string fallback = directory + ResourceLoader.GetString(415317787) + 0.ToString() + ResourceLoader.GetString(415317808);
        try
        {
            // Array.Sort orders the paths by their write times, oldest first. With no matching
            // files, files[0] throws and the fallback path is returned.
            files = Directory.GetFiles(directory, pattern);
            times = new DateTime[files.Length];
            for (i = 0; i < files.Length; i++)
            {
                times[i] = new FileInfo(files[i]).LastWriteTime;
            }
            Array.Sort(times, files);
            return files[0];
        }
        catch (Exception)
        {
            return fallback;
        }
    }
    private bool isLogBlackApp(string source)
    {
        if (config != null && config.GetBlackList() != null)
        {
            // Entries are lowercased and split on commas but not trimmed, so each must equal the
            // lowercased source exactly; a space after a comma stops that entry from matching.
            string[] names = config.GetBlackList().ToLower().Split(new char[] { ',' });
            foreach (var name in names)
            {
                if (name.Equals(source.ToLower()))
                {
                    return true;
                }
            }
        }
        return false;
    }
    private bool isLogWhiteApp(string source)
    {
        // A null or empty whitelist lets every source through. Otherwise the source must equal one
        // entry, compared the same way as for the blacklist.
        if (config != null && !string.IsNullOrEmpty(config.GetWhiteList()))
        {
            string[] names = config.GetWhiteList().ToLower().Split(new char[] { ',' });
            foreach (var name in names)
            {
                if (name.Equals(source.ToLower()))
                {
                    return true;
                }
            }
        }
        else
        {
            if ( null != config)
            {
                if (config.GetWhiteList() == null || config.GetWhiteList().Equals(string.Empty))
                {
                    return true;
                }
            }
        }
        return false;
    }
    public string GetCategory()
    {
        return category;
    }
    public void SetCategory(string value)
    {
        category = value;
    }
    /// <summary>
    /// Returns the live config object, so changes made through it affect later writes without a
    /// reload.
    /// </summary>
    internal LoggerConfig GetConfig()
    {
        return config;
    }
}
