/*
 * Exports the logged readings of data sources as one text file per series; import and event export
 * are not provided. The plug-in entry ExportObject(PWObject, IPlugBI) switches the thread culture
 * to en-GB, puts the database and the selected time range into an ExportInfo, and walks the object
 * tree with a private callback. For each Datasource that has logged data, the callback calls the
 * LoggingFunction overload. That overload writes a header and then one date, time and value line
 * per reading to a temporary file, and renames the file when it is done. The count of files
 * written builds up in the shared ExportInfo and is returned.
 */
using System;
using System.Text;
using DalleRex.PlugIn;
using DalleRex.CommonData;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using DalleRex.DataBaseLibrary;
using System.Resources;
using System.Reflection;


namespace DalleRex.DTDFormat
{
    /// <summary>
    /// Members implement IPlugInFileFormat explicitly, so they can only be reached through an
    /// interface reference, which is why the class casts this to the interface.
    /// </summary>
    public class DTDFileExport : IPlugInFileFormat
    {
        /// <summary>
        /// Only stored and returned by FileActionProperty; nothing else in this class reads it.
        /// </summary>
        private FileAction m_enFileAction;
        /// <summary>
        /// Names the output files and, by string replacement, gives the temporary file name too.
        /// </summary>
        private string m_strExtension = ".txt";
        /// <summary>
        /// Default folder, which the host can replace through OutputPath before exporting.
        /// </summary>
        private string m_strOutputPath = @"C:\DalleRex\Export";
        /// <summary>
        /// Supplies the localized display name and the header labels written into each file.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("DalleRex.DTDFormat.Language", Assembly.GetExecutingAssembly());

        public DTDFileExport()
        {
            ((IPlugInFileFormat)this).TextEncoding = Encoding.Default;
        }

        #region IPlugInFileFormat Members

        Encoding IPlugInFileFormat.TextEncoding
        {
            get;
            set;
        }

        string IPlugInFileFormat.FormatID
        {
            get { return "DTD"; }
        }

        string IPlugInFileFormat.DisplayName
        {
            get { return resourceManager.GetString("srDateTimeDataFileFormat"); }
        }

        string[] IPlugInFileFormat.FileExtensions
        {
            // A new array is built on each call.
            get { return new string[] { m_strExtension }; }
        }

        string IPlugInFileFormat.FileTypeDescription
        {
            get { return ""; }
        }

        ObjectType IPlugInFileFormat.SupportedObjectTypes
        {
            get { return ObjectType.Datasource; }
        }

        void IPlugInFileFormat.GetSettings(XmlElement objXmlElement)
        {
        }

        void IPlugInFileFormat.SaveSettings(XmlElement objXmlNode)
        {
        }

        string IPlugInFileFormat.OutputPath
        {
            get { return m_strOutputPath; }
            set { m_strOutputPath = value; }
        }

        bool IPlugInFileFormat.ImportSupport
        {
            get { return false; }
        }

        /// <summary>
        /// Import is not implemented, in line with ImportSupport returning false, so this returns
        /// null.
        /// </summary>
        LoggingFunction[] IPlugInFileFormat.ImportFile(string strFilename)
        {
            return (null);
        }

        bool IPlugInFileFormat.ExportSupport
        {
            get { return true; }
        }

        bool IPlugInFileFormat.EnableAdvancedExportOptions
        {
            get { return false; }
        }

        bool IPlugInFileFormat.EnableMinuteOfDayExportOption
        {
            get { return true; }
        }

        bool IPlugInFileFormat.EnableSelectedLocationExportOption
        {
            get { return true; }
        }

        bool IPlugInFileFormat.EnableFrequencyExportOption
        {
            get { return true; }
        }

        bool IPlugInFileFormat.CanExportAll
        {
            get { return false; }
        }

        void IPlugInFileFormat.ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn)
        {

      }

        bool IPlugInFileFormat.CanExport(PWObject a_PWObject)
        {
            // Every object is accepted here; the private callback skips objects that are not data
            // sources.
            return true;
        }

        bool IPlugInFileFormat.UseTimer
        {
            get { return true; }
        }

        string IPlugInFileFormat.ExportTime
        {
            get { return ""; }
        }

        FileAction IPlugInFileFormat.FileActionProperty
        {
            get
            {
                return m_enFileAction;
            }
            set
            {
                m_enFileAction = value;
            }
        }

        DialogResult IPlugInFileFormat.ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport)
        {
            return DialogResult.OK;
        }

        int IPlugInFileFormat.ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn)
        {
            int iSuccessfulExportCount = 0;

            // Saved so the finally block can restore it even if the export throws.
            CultureInfo objPreviousCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // With en-GB, ToShortDateString and ToLongTimeString give day/month/year dates and
                // a 24-hour time, and values use a period as the decimal point, whatever the
                // user's locale.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");

                ExportInfo objExportInfo = new ExportInfo();
                objExportInfo.Database = objExportPlugIn.Host.GetAppInfo().Database as DataBase;
                objExportInfo.StartTime = objPWObject.SelectedDataStart;
                objExportInfo.FinishTime = objPWObject.SelectedDataEnd;
                objExportInfo.SuccessfulExportCount = 0;

                // The callback runs once per object in the tree, and each file it writes adds one
                // to objExportInfo.SuccessfulExportCount.
                objPWObject.RecurseObjects(new PWObject.RecurseObjectsHandler(ExportObject), objExportInfo);
                iSuccessfulExportCount += objExportInfo.SuccessfulExportCount;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = objPreviousCulture;
            }

            return (iSuccessfulExportCount);
        }

        void IPlugInFileFormat.ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data)
        {
            // New data is used when given; the existing data is used only when lfnewdata is null.
            LoggingFunction lf = lfnewdata == null ? lfexistingdata : lfnewdata;

            ExportInfo info = data as ExportInfo;
            // Without an ExportInfo from the caller, the range is the logging function's own data
            // span, and the count goes into a local object that is then discarded.
            if (info == null)
            {
                info = new ExportInfo();
                info.StartTime = lf.DataStart;
                info.FinishTime = lf.DataFinish;
            }

            double dbVal;
            DateTime dt;

            // Spaces are removed from the joined name: site "North Well", readings type "Level"
            // and name "A 1" give "NorthWellLevelA1", which becomes "NorthWellLevelA1.txt".
            string file = string.Format("{0}{1}{2}", lf.SiteName, lf.ReadingsType, lf.Name).Replace(" ", "");

            string filename = Path.Combine(((IPlugInFileFormat)this).OutputPath, file + m_strExtension);
            // If the file already exists, it is skipped: it is not overwritten or appended to, and
            // it is not counted.
            if (!File.Exists(filename))
            {
                // Writing to a .tmp file first means the final file only appears once every line
                // has been written.
                string tempFile = filename.Replace(m_strExtension, ".tmp");
                using (FileStream fs = new FileStream(tempFile, FileMode.Create))
                {
                    StreamWriter writer = null;
                    try
                    {
                        writer = new StreamWriter(fs);
                        // First header line: the site-id label, then "1 - " and the site name.
                        writer.WriteLine(string.Format("{0}1 - {1}", resourceManager.GetString("srSITEID"), lf.SiteName));
                        // Column header: the date and time labels, then the units description in
                        // upper case.
                        writer.WriteLine("{0},{1},{2}",
                            resourceManager.GetString("srDATE"),
                            resourceManager.GetString("srTIME"),
                            lf.DataUnits.Description.ToUpper());

                        // Reading starts at StartTime; GetNextReading returns false after the last
                        // reading up to FinishTime, which ends the loop.
                        bool dataToExport = lf.GetFirstReading(out dbVal, out dt, info.StartTime);
                        while (dataToExport)
                        {
                            writer.WriteLine(string.Format("{0},{1},{2}",
                                                            dt.ToShortDateString(),
                                                            dt.ToLongTimeString(),
                                                            dbVal));

                            dataToExport = lf.GetNextReading(out dbVal, out dt, info.FinishTime);
                        }
                        // Disposing the writer also closes the underlying FileStream, so the
                        // temporary file is released before it is moved.
                        writer.Dispose();
                        File.Move(tempFile, filename);
                        // Counted only after the rename has succeeded.
                        info.SuccessfulExportCount++;
                    }
                    catch
                    {
                        // A failed write or rename leaves no partial temporary file, and its error
                        // goes to the caller.
                        writer.Close();
                        File.Delete(tempFile);
                        throw;
                    }
                    finally
                    {
                        if (writer != null)
                        {
                            writer.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event export and checking auto-export dates do nothing in this format.
        /// </summary>
        void IPlugInFileFormat.ExportObject(EventData evt, object data) { }
        void IPlugInFileFormat.CheckAutoExportDates(DateTime a_dtTime, PWObject a_objPWObject) { }
        #endregion

        /// <summary>
        /// Callback for RecurseObjects. Objects that are not of type Datasource are ignored, and it
        /// always returns null.
        /// </summary>
        private PWObject ExportObject(PWObject a_objPWObject, object a_objExportInfo)
        {
            if (a_objPWObject.DataObjectType == ObjectType.Datasource)
            {
                ExportInfo objExportInfo = (ExportInfo)a_objExportInfo;
                LoggingFunction objLoggingFunction = objExportInfo.Database.GetLoggedData(a_objPWObject);
                // Data sources with no logged data are skipped and add nothing to the count.
                if (objLoggingFunction != null)
                {
                    ((IPlugInFileFormat)this).ExportObject(null, objLoggingFunction, objExportInfo);
                }
            }
            return (null);
        }
    }
}
