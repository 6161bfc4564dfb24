using System.Collections.Generic;

namespace LanroRen
{
    /// <summary>
    /// Fields of one line. cell keeps the raw line last read or written.
    /// </summary>
    public class PrinoniaCSVRow : List<string>
    {
        private string _cell;
        public string cell { get { return _cell; } set { _cell = value; } }
        public PrinoniaCSVRow()
        {
        }
    }
}
