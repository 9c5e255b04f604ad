/*
 * Identifies a target file and line by their NotaIDs and carries the new Value for that line.
 */
namespace NotaManager
{
	public class NewTranslation
	{
		public string TargetFileNotaID { get; set; }

		public string TargetLineNotaID { get; set; }

		public string Value { get; set; }
	}
}
