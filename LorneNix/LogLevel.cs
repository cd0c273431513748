/// <summary>
/// Severity of a log entry, lowest first: Logger skips entries below the configured level.
/// </summary>
public enum LogLevel
{
    Debug,
    Info,
    High,
    Error,
    Critical,
    Fatal
}
