/*
 * Holds one column's values in row order, as appended by ReadFile.
 */
using System.Collections.Generic;

namespace LanroRen
{
    public class PrinoniaCells : List<string>
    {
        private string _cell;
        public string cell { get { return _cell; } set { _cell = value; } }
        public PrinoniaCells()
        {
        }
    }
}
