/*
 * Writes rows as comma-separated lines: WriteRow joins the fields with commas, wraps any field
 * holding a quote or comma in quotes and doubles its quotes, so a"b becomes "a""b", then stores
 * the text in row.line and writes it.
 */
using System;
using System.IO;
using System.Text;

namespace LanroRen
{
    public class PrinoniaWriteCSV : StreamWriter
    {
        public PrinoniaWriteCSV(Stream stream) : base(stream) { }
        public PrinoniaWriteCSV(string filename) : base(filename) { }

        public void WriteRow(PrinoniaCSVRow row)
        {
            StringBuilder builder = new StringBuilder();
            bool firstcell = true;
            foreach (var cell in row)
            {
                if (!firstcell)
                    builder.Append(',');
                if (cell.IndexOfAny(new char[] { '"', ',' }) != -1)
                    builder.AppendFormat("\"{0}\"", cell.Replace("\"", "\"\""));
                else
                    builder.Append(cell);
                firstcell = false;
            }
            row.line = builder.ToString();
            WriteLine(row.line);
        }
    }
}
