using System.Collections.Generic;

namespace LanroRen
{
    /// <summary>
    /// Fields of one line. line keeps the raw line last read or written.
    /// </summary>
    public class PrinoniaCSVRow : List<string>
    {
        private string _line;
        public string line { get { return _line; } set { _line = value; } }
        public PrinoniaCSVRow()
        {
        }
    }
}
