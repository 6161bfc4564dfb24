namespace LanroRen
{
    /// <summary>
    /// Holds no state. Reading and writing live in PrinoniaReadCSV and PrinoniaWriteCSV.
    /// </summary>
    public class PrinoniaReadWriteCSV
    {
        public PrinoniaReadWriteCSV()
        {
        }
    }
}
