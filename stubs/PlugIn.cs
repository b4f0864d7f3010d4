// Stand-in for the host program's plug-in API (DalleRex.PlugIn): only what the plug-in, the
// example and the tests use.
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DalleRex.CommonData;

namespace DalleRex.PlugIn
{
    public interface IPlugInFileFormat
    {
        Encoding TextEncoding { get; set; }
        string FormatID { get; }
        string DisplayName { get; }
        string[] FileExtensions { get; }
        string FileTypeDescription { get; }
        ObjectType SupportedObjectTypes { get; }
        void GetSettings(XmlElement objXmlElement);
        void SaveSettings(XmlElement objXmlNode);
        string OutputPath { get; set; }
        bool ImportSupport { get; }
        LoggingFunction[] ImportFile(string strFilename);
        bool ExportSupport { get; }
        bool EnableAdvancedExportOptions { get; }
        bool EnableMinuteOfDayExportOption { get; }
        bool EnableSelectedLocationExportOption { get; }
        bool EnableFrequencyExportOption { get; }
        bool CanExportAll { get; }
        void ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn);
        bool CanExport(PWObject a_PWObject);
        bool UseTimer { get; }
        string ExportTime { get; }
        FileAction FileActionProperty { get; set; }
        DialogResult ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport);
        int ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn);
        void ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data);
        void ExportObject(EventData evt, object data);
        void CheckAutoExportDates(DateTime a_dtTime, PWObject a_objPWObject);
    }

    public interface IPlugBI
    {
        PlugHost Host { get; }
    }

    /// <summary>
    /// What the host hands a plug-in: its application information, holding the database.
    /// </summary>
    public class PlugBI : IPlugBI
    {
        public PlugBI(object a_objDatabase)
        {
            Host = new PlugHost(a_objDatabase);
        }

        public PlugHost Host { get; private set; }
    }

    public class PlugHost
    {
        private readonly AppInfo m_objAppInfo;

        public PlugHost(object a_objDatabase)
        {
            m_objAppInfo = new AppInfo { Database = a_objDatabase };
        }

        public AppInfo GetAppInfo()
        {
            return (m_objAppInfo);
        }
    }

    public class AppInfo
    {
        public object Database { get; set; }
    }
}
