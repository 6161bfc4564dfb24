using System;
using System.IO;

namespace LanroRen
{
    public class PrinoniaReadCSV : StreamReader
    {
        public PrinoniaReadCSV(Stream stream) : base(stream) { }
        public PrinoniaReadCSV(string filename) : base(filename) { }
        public bool ReadRow(PrinoniaCSVRow row)
        {
            // End of stream or a blank line returns false, so ReadFile stops there.
            row.cell = ReadLine();
            if (String.IsNullOrEmpty(row.cell))
                return false;

            int pos = 0;
            int rows = 0;

            while (pos < row.cell.Length)
            {
                string cell;
                if (row.cell[pos] == '"')
                {
                    pos++;
                    int start = pos;
                    while (pos < row.cell.Length)
                    {
                        // A doubled quote is an escaped quote, so skip both. Otherwise step back
                        // onto the closing quote. `"a""b",c` gives `a"b`.
                        if (row.cell[pos] == '"')
                        {
                            pos++;
                            if (pos >= row.cell.Length || row.cell[pos] != '"')
                            { pos--; break; }
                        }
                        pos++;
                    }
                    // With no closing quote, the field runs to the end of the line.
                    cell = row.cell.Substring(start, pos - start);
                    cell = cell.Replace("\"\"", "\""); 
                }
                else
                {
                    int start = pos;
                    while (pos < row.cell.Length && row.cell[pos] != ',')
                        pos++; 
                    cell = row.cell.Substring(start, pos - start);
                }
                // Overwrites earlier entries so one row object can be reused for every line.
                if (rows < row.Count)
                    row[rows] = cell;
                else
                    row.Add(cell);
                rows++;

                // Drops any text between a closing quote and the next comma. A trailing comma adds
                // no empty last field.
                while (pos < row.cell.Length && row.cell[pos] != ',')
                    pos++;
                if (pos < row.cell.Length)
                    pos++;
            }

            // Removes fields left over from a longer previous line.
            while (rows < row.Count)
                row.RemoveAt(rows);

            return (row.Count > 0);
        }

        public bool ReadFile(PrinoniaColumns columns, bool hasHeader)
        {
            try
            {
                PrinoniaCSVRow row = new PrinoniaCSVRow();
                PrinoniaColumn column;
                int i;

                // Only files with a header row are loaded. Without one, nothing is added.
                if (hasHeader)
                {
                    ReadRow(row);
                    foreach (string name in row)
                    {
                        column = new PrinoniaColumn();
                        column.columnName = name;
                        column.cellCount = 0;
                        columns.Add(column);
                    }
                }
                else
                {
                    return false;
                }

                // A data row with more fields than the header throws. The catch then returns
                // false, keeping the rows already added.
                while (ReadRow(row))
                {
                    i = 0;
                    foreach (string name in row)
                    {
                        column = new PrinoniaColumn();
                        columns[i].cellCount++;
                        columns[i].cells.Add(name);
                        i++;
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

    }
}
