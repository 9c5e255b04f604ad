/*
 * Holds one script file: its NotaID, its Title and the Lines it contains.
 */
using System.Collections.Generic;

namespace NotaManager
{
    public class File
    {
        public string NotaID { get; set; }

        public string Title { get; set; }

        public List<Line> Lines { get; set; }

    }
}
