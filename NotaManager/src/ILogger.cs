/*
 * Contract for writing one message tagged with a LogLevel.
 */
namespace NotaManager
{
	public interface ILogger
	{ 
		void Log(string message, LogLevel level);
	}
}
