namespace NotaManager
{
	/// <summary>
	/// Описывает уровень сообщения
	/// </summary>
	public enum LogLevel
	{ 
		/// <summary>
		/// Values run from 0 to 3 in declaration order, and numeric comparisons between levels
		/// depend on that order.
		/// </summary>
		Info,

		Warning,

		Error,

		CriticalError
	}
}
