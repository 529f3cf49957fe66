namespace FENLAVIK.Util.Log {
  public interface ILogger {
    /// <summary>
    /// Threshold that decides which of the level methods below are written.
    /// </summary>
    LogLevel LogLevel { get; set; }

    void LogCritical( string message );

    /// <summary>
    /// Composite-format overload; args fill the placeholders in format.
    /// </summary>
    void LogCritical( string format, params object[] args );

    void LogCritical( object data );

    /// <summary>
    /// Each overload family repeats this shape for one level, from Critical down to Verbose.
    /// </summary>
    void LogCritical( params object[] data );

    void LogError( string message );

    void LogError( string format, params object[] args );

    void LogError( object data );

    void LogError( params object[] data );

    void LogWarning( string message );

    void LogWarning( string format, params object[] args );

    void LogWarning( object data );

    void LogWarning( params object[] data );

    void LogInfo( string message );

    void LogInfo( string format, params object[] args );

    void LogInfo( object data );

    void LogInfo( params object[] data );

    void LogVerbose( string message );

    void LogVerbose( string format, params object[] args );

    void LogVerbose( object data );

    void LogVerbose( params object[] data );
  }

  /// <summary>
  /// The which log levels will be output.
  /// </summary>
  public enum LogLevel {
    /// <summary>
    /// Log file will only contain critical errors.
    /// </summary>
    Critical = 1,

    /// <summary>
    /// Log file will only contain errors.
    /// </summary>
    Error = 2,

    /// <summary>
    /// Log file will only contain warnings and errors.
    /// </summary>
    Warning = 4,

    /// <summary>
    /// Log file will only contain only info, warnings and errors.
    /// </summary>
    Info = 8,

    /// <summary>
    /// Informative messages that are only needed when debugging will be output.
    /// </summary>
    Verbose = 16
  }
}
