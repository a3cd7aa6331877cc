/// <summary>
/// The two loggers a class can pick: Null drops everything, Debug writes to UnityEngine.Debug.
/// </summary>
public static class Loggers
{
	public static readonly ILogger Null = new NullLogger();
	public static readonly ILogger Debug = new DebugLogger();

	class NullLogger : ILogger
	{
		public void Log( object message ) { }
		public void LogError( object message ) { }
		public void LogWarning( object message ) { }
	}

	class DebugLogger : ILogger
	{
		public void Log( object message ) { UnityEngine.Debug.Log( message ); }
		public void LogError( object message ) { UnityEngine.Debug.LogError( message ); }
		public void LogWarning( object message ) { UnityEngine.Debug.Log( "WARNING: " + message ); }
	}
}
