/*
 * One named column: ReadFile sets its name from the header row, then appends each later row's
 * field to cells and raises cellCount with each one.
 */
namespace LanroRen
{
    public class PrinoniaColumn
    {
        public PrinoniaCells cells;
        private string _columnName;
        private int _columnIndex;
        private int _cellCount;
        public string columnName { get { return _columnName; } set { _columnName = value; } }
        public int columnIndex { get { return _columnIndex; } set { _columnIndex = value; } }
        public int cellCount { get { return _cellCount; } set { _cellCount = value; } }
        public PrinoniaColumn() { cells = new PrinoniaCells(); }
    }
}
