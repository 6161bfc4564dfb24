/*
 * Returns the cell at the given index from the first column whose name matches, or an empty string
 * when no column matches.
 */
namespace LanroRen
{
	public class PrinoniaCSVUtils
	{
        public static string GetStringValue(int index, PrinoniaColumns columns, string columnName)
        {
            foreach (var item in columns)
            {
                if (item.columnName == columnName)
                {
                    return item.cells[index];
                }
            }
            return "";
        }
	}
}
