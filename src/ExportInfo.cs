using System;
using DalleRex.DataBaseLibrary;

namespace DalleRex.DTDFormat
{
    /// <summary>
    /// The database, time range and running success count that an export hands between calls.
    /// </summary>
    public class ExportInfo
    {
        public DataBase Database { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime FinishTime { get; set; }
        public int SuccessfulExportCount { get; set; }
    }
}
