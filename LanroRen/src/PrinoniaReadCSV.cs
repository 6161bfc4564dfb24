/*
 * Reads comma-separated text into rows and columns. ReadRow splits one line into fields, reusing
 * the caller's row list and undoing quoted fields with doubled quotes. ReadFile reads the header
 * to create columns, then calls ReadRow until it returns false and appends each field to the
 * column at the same position.
 */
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
            row.line = ReadLine();
            // An empty line returns false just as end of stream does, so ReadFile stops at the
            // first blank line.
            if (String.IsNullOrEmpty(row.line))
                return false;

            int pos = 0;
            int cellCount = 0;

            while (pos < row.line.Length)
            {
                string cell;
                if (row.line[pos] == '"')
                {
                    pos++;
                    int start = pos;
                    while (pos < row.line.Length)
                    {
                        // A lone quote closes the field and pos stays on it; a doubled quote is
                        // stepped over whole and becomes one quote below.
                        if (row.line[pos] == '"')
                        {
                            pos++;
                            if (pos >= row.line.Length || row.line[pos] != '"')
                            { pos--; break; }
                        }
                        pos++;
                    }
                    cell = row.line.Substring(start, pos - start);
                    cell = cell.Replace("\"\"", "\""); 
                }
                else
                {
                    int start = pos;
                    while (pos < row.line.Length && row.line[pos] != ',')
                        pos++; 
                    cell = row.line.Substring(start, pos - start);
                }
                // Later fields overwrite the reused row's older entries and leftovers are removed
                // after the loop, so the row holds only this line's fields.
                if (cellCount < row.Count)
                    row[cellCount] = cell;
                else
                    row.Add(cell);
                cellCount++;

                // Skips anything after a closing quote up to the next comma, then steps past that
                // comma.
                while (pos < row.line.Length && row.line[pos] != ',')
                    pos++;
                if (pos < row.line.Length)
                    pos++;
            }

            while (cellCount < row.Count)
                row.RemoveAt(cellCount);

            return (row.Count > 0);
        }

        public bool ReadFile(PrinoniaColumns columns, bool hasHeader)
        {
            try
            {
                PrinoniaCSVRow row = new PrinoniaCSVRow();
                PrinoniaColumn column;
                int i;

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

                while (ReadRow(row))
                {
                    i = 0;
                    foreach (string cell in row)
                    {
                        // A row with more fields than the header throws here, so ReadFile returns
                        // false with columns partly filled.
                        columns[i].cellCount++;
                        columns[i].cells.Add(cell);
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
