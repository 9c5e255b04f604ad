using System.Collections.Generic;

namespace NotaManager
{
    /// <summary>
    /// A script identified by NotaID and made up of its files.
    /// </summary>
    public class Script
    { 
        public string NotaID { get; set; }

        public List< File> Files { get; set; }

        public List<Line> FindLines(string text, string lastFileId = null, string lastLineId = null)
        {
            var result = new List<Line>();

            return result;
        }
    }
}
