/*
 * Checks the DTD export plug-in through IPlugInFileFormat, writing into a fresh temporary folder
 * for each test and feeding it the in-memory stubs. Tank gives a logging function with one reading
 * on each of four days, Expected gives the file lines those readings should yield over a span of
 * days, and Lines reads a written file back. ExportTree drives the tree export through PlugBI,
 * while the last test passes logging functions to the export directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using Xunit;

namespace DalleRex.DTDFormat.Tests
{
    public class DTDFileExportTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own random folder, which
        /// the constructor creates and Dispose deletes with its contents.
        /// </summary>
        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly IPlugInFileFormat m_objFormat = new DTDFileExport();

        public DTDFileExportTests()
        {
            Directory.CreateDirectory(m_strFolder);
            m_objFormat.OutputPath = m_strFolder;
        }

        public void Dispose()
        {
            Directory.Delete(m_strFolder, true);
        }

        // Readings at 05:06:07 on the 1st to the 4th of March 2026, valued day + 0.5.
        private static LoggingFunction Tank(string a_strName)
        {
            LoggingFunction lf = new LoggingFunction("North Tank", "Level", a_strName, "Metres");
            for (int iDay = 1; iDay <= 4; iDay++)
            {
                lf.AddReading(new DateTime(2026, 3, iDay, 5, 6, 7), iDay + 0.5);
            }
            return (lf);
        }

        private static string[] Expected(int a_iFirstDay, int a_iLastDay)
        {
            // Two header lines come first, then one line per day. The leading 0 is literal, so
            // this fits days 1 to 9 only.
            return (new[] { "SITE ID 1 - North Tank", "DATE,TIME,METRES" }.Concat(Enumerable.Range(a_iFirstDay, a_iLastDay - a_iFirstDay + 1)
                .Select(iDay => string.Format("0{0}/03/2026,05:06:07,{0}.5", iDay))).ToArray());
        }

        private string[] Lines(string a_strFile)
        {
            return (File.ReadAllLines(Path.Combine(m_strFolder, a_strFile + ".txt")));
        }

        // A root with two logged data sources, selected over the 2nd and 3rd of March, and one
        // data source with no logged data.
        private int ExportTree()
        {
            DataBase objDataBase = new DataBase();
            // The range ends at 23:00 on the 3rd, so of Tank's readings at 05:06:07 only those on
            // the 2nd and 3rd fall inside it.
            PWObject objRoot = new PWObject(ObjectType.Folder) { SelectedDataStart = new DateTime(2026, 3, 2), SelectedDataEnd = new DateTime(2026, 3, 3, 23, 0, 0) };
            objDataBase.AddLoggedData(objRoot.AddChild(new PWObject(ObjectType.Datasource)), Tank("L 1"));
            objDataBase.AddLoggedData(objRoot.AddChild(new PWObject(ObjectType.Datasource)), Tank("L 2"));
            // This data source has no database entry, so no file or count is expected for it.
            objRoot.AddChild(new PWObject(ObjectType.Datasource));
            return (m_objFormat.ExportObject(objRoot, new PlugBI(objDataBase)));
        }

        [Fact]
        public void RegistersAsExportOnlyDTDFormat()
        {
            Assert.Equal("DTD", m_objFormat.FormatID);
            Assert.Equal("Date Time Data File Format", m_objFormat.DisplayName);
            Assert.Equal(new[] { ".txt" }, m_objFormat.FileExtensions);
            Assert.True(m_objFormat.ExportSupport);
            Assert.False(m_objFormat.ImportSupport);
        }

        [Fact]
        public void TreeExportWritesEachLoggedDataSourceOverTheSelectedRangeOnce()
        {
            // en-US puts the month first, yet the expected dates put the day first. The test also
            // requires the export to leave the thread's culture object as it found it.
            CultureInfo objCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal(2, ExportTree());
            Assert.Same(objCulture, Thread.CurrentThread.CurrentCulture);
            // Exactly two entries means no other file, such as a temporary one, is left beside the
            // outputs. File names drop spaces, so "L 1" gives L1.
            Assert.Equal(2, Directory.GetFileSystemEntries(m_strFolder).Length);
            Assert.Equal(Expected(2, 3), Lines("NorthTankLevelL1"));
            Assert.Equal(Expected(2, 3), Lines("NorthTankLevelL2"));

            File.WriteAllText(Path.Combine(m_strFolder, "NorthTankLevelL1.txt"), "kept");
            // A second export into the same folder is expected to count no successes and to leave
            // the existing file untouched.
            Assert.Equal(0, ExportTree());
            Assert.Equal(new[] { "kept" }, Lines("NorthTankLevelL1"));
        }

        [Fact]
        public void TreeExportReportsAFailedRenameAndLeavesNoTemporaryFile()
        {
            // A directory with the first output's name makes that file's write fail. Single then
            // shows that neither a temporary file nor the second output remains.
            Directory.CreateDirectory(Path.Combine(m_strFolder, "NorthTankLevelL1.txt"));
            Assert.Throws<IOException>(() => ExportTree());
            Assert.Single(Directory.GetFileSystemEntries(m_strFolder));
        }

        [Fact]
        public void NewDataExportWritesTheNewElseTheExistingLoggingFunctionWhole()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            // When both are given, only the new function (L 2) is written; when the new one is
            // null, the existing one (L 3) is written, each over all four days.
            m_objFormat.ExportObject(Tank("L 1"), Tank("L 2"), null);
            m_objFormat.ExportObject(Tank("L 3"), null, null);
            Assert.False(File.Exists(Path.Combine(m_strFolder, "NorthTankLevelL1.txt")));
            Assert.Equal(Expected(1, 4), Lines("NorthTankLevelL2"));
            Assert.Equal(Expected(1, 4), Lines("NorthTankLevelL3"));
        }
    }
}
