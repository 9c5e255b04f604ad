/*
 * One script line: its NotaID, the Jap and Eng strings, and a Rus list of RatedString values.
 */
using System.Collections.Generic;

namespace NotaManager
{
    public class Line
    { 
        public string NotaID { get; set; }

        public string Jap { get; set; }

        public string Eng { get; set; }

        public List<RatedString> Rus { get; set; }
    }
}
