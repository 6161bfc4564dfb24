/*
 * Columns kept in header order, so list position matches each row's field position.
 */
using System.Collections.Generic;

namespace LanroRen
{
    public class PrinoniaColumns : List<PrinoniaColumn>
    {
        private PrinoniaColumn _column;
        public PrinoniaColumn column { get { return _column; } set { _column = value; } }
        public PrinoniaColumns()
        {
        }
    }
}
