/*
 * Holds the files of one script and searches their lines, in file order and then line order, for a
 * substring in Jap, in Eng or in any Rus value. The search can resume after a given file and line.
 */
using System.Collections.Generic;
using System.Linq;

namespace NotaManager
{
    public class Script
    { 
        public string NotaID { get; set; }

        public List< File> Files { get; set; }

        public List<Line> FindLines(string text, string lastFileId = null, string lastLineId = null)
        {
            var result = new List<Line>();
            // Without a last line the search starts at once; with one, right after it.
            var started = lastFileId == null || lastLineId == null;
            foreach (var file in Files)
            {
                foreach (var line in file.Lines)
                {
                    // The line that matches lastFileId and lastLineId only switches the search on
                    // and is not tested itself. If no line matches, the result is empty.
                    if (!started)
                        started = file.NotaID == lastFileId && line.NotaID == lastLineId;
                    else if (line.Jap.Contains(text) || line.Eng.Contains(text) || line.Rus.Any(rus => rus.Value.Contains(text)))
                        result.Add(line);
                }
            }
            return result;
        }
    }
}
