/*
 * One translation Value with its Translator, Date and integer Rating; Script.FindLines searches
 * the Value.
 */
using System;

namespace NotaManager
{
    public class RatedString
    { 
        public string Translator { get; set; }

        public DateTime Date { get; set; }

        public string Value { get; set; }

        public int Rating { get; set; }
    }
}
