/// <summary>
/// Three-level logging contract; every method accepts any object as message.
/// </summary>
public interface ILogger
{
	void Log(object message);

	void LogError(object message);

	void LogWarning(object message);
}
