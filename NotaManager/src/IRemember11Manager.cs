/*
 * Contract to read the current text of a named process; a flag selects the Russian conversion.
 */
namespace NotaManager
{
	public interface IRemember11Manager
	{
		string GetCurrentText(string processName, bool russian = false);
	}
}
