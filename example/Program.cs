// Does the host program's part, which can't be had here: builds the object tree and database of
// the stand-in in stubs/ from a readings file and calls the plug-in as the host does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace DalleRex.DTDFormat.Example
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the readings file (site,type,name,units,time,value a line), the output folder
        /// and, for a tree export, the start and finish times; without them each logging function
        /// is exported as new data.
        /// </summary>
        public static void Main(string[] args)
        {
            DataBase objDataBase = new DataBase();
            PWObject objRoot = new PWObject(ObjectType.Folder);
            Dictionary<string, LoggingFunction> dicLoggingFunctions = new Dictionary<string, LoggingFunction>();
            foreach (string strLine in File.ReadAllLines(args[0]))
            {
                string[] astrFields = strLine.Split(',');
                string strKey = string.Join(",", astrFields, 0, 3);
                LoggingFunction lf;
                if (!dicLoggingFunctions.TryGetValue(strKey, out lf))
                {
                    lf = dicLoggingFunctions[strKey] = new LoggingFunction(astrFields[0], astrFields[1], astrFields[2], astrFields[3]);
                    objDataBase.AddLoggedData(objRoot.AddChild(new PWObject(ObjectType.Datasource)), lf);
                }
                lf.AddReading(DateTime.Parse(astrFields[4], CultureInfo.InvariantCulture), double.Parse(astrFields[5], CultureInfo.InvariantCulture));
            }

            IPlugInFileFormat objFormat = new DTDFileExport();
            Console.WriteLine("{0}: {1} ({2})", objFormat.FormatID, objFormat.DisplayName, string.Join(" ", objFormat.FileExtensions));
            objFormat.OutputPath = Directory.CreateDirectory(args[1]).FullName;
            if (args.Length > 3)
            {
                objRoot.SelectedDataStart = DateTime.Parse(args[2], CultureInfo.InvariantCulture);
                objRoot.SelectedDataEnd = DateTime.Parse(args[3], CultureInfo.InvariantCulture);
                Console.WriteLine(objFormat.ExportObject(objRoot, new PlugBI(objDataBase)));
            }
            else
            {
                foreach (LoggingFunction lf in dicLoggingFunctions.Values)
                {
                    objFormat.ExportObject(null, lf, null);
                }
            }
        }
    }
}
