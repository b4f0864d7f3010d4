// Stand-in for the host program's common data types (DalleRex.CommonData), holding objects and
// readings in memory: only what the plug-in, the example and the tests use.
using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
    public enum ObjectType
    {
        Folder,
        Datasource
    }

    public enum FileAction
    {
        None
    }

    public class EventData
    {
    }

    public class PWObject
    {
        public delegate PWObject RecurseObjectsHandler(PWObject a_objPWObject, object a_objData);

        private readonly List<PWObject> m_lstChildren = new List<PWObject>();

        public PWObject(ObjectType a_enType)
        {
            DataObjectType = a_enType;
        }

        public ObjectType DataObjectType { get; private set; }
        public DateTime SelectedDataStart { get; set; }
        public DateTime SelectedDataEnd { get; set; }

        public PWObject AddChild(PWObject a_objChild)
        {
            m_lstChildren.Add(a_objChild);
            return (a_objChild);
        }

        /// <summary>
        /// Calls the handler on this object, then on every object below it, and stops at the
        /// first non-null result, which it returns.
        /// </summary>
        public PWObject RecurseObjects(RecurseObjectsHandler a_objHandler, object a_objData)
        {
            PWObject objResult = a_objHandler(this, a_objData);
            for (int i = 0; objResult == null && i < m_lstChildren.Count; i++)
            {
                objResult = m_lstChildren[i].RecurseObjects(a_objHandler, a_objData);
            }
            return (objResult);
        }
    }

    public class DataUnits
    {
        public string Description { get; set; }
    }

    /// <summary>
    /// One logging function's readings, kept in time order.
    /// </summary>
    public class LoggingFunction
    {
        private readonly SortedList<DateTime, double> m_lstReadings = new SortedList<DateTime, double>();
        private int m_iReading;

        public LoggingFunction(string a_strSiteName, string a_strReadingsType, string a_strName, string a_strUnits)
        {
            SiteName = a_strSiteName;
            ReadingsType = a_strReadingsType;
            Name = a_strName;
            DataUnits = new DataUnits { Description = a_strUnits };
        }

        public string SiteName { get; private set; }
        public string ReadingsType { get; private set; }
        public string Name { get; private set; }
        public DataUnits DataUnits { get; private set; }
        public DateTime DataStart { get { return (m_lstReadings.Keys[0]); } }
        public DateTime DataFinish { get { return (m_lstReadings.Keys[m_lstReadings.Count - 1]); } }

        public void AddReading(DateTime a_dtTime, double a_dbValue)
        {
            m_lstReadings[a_dtTime] = a_dbValue;
        }

        /// <summary>
        /// Gives the first reading at or after the start; false when there is none.
        /// </summary>
        public bool GetFirstReading(out double a_dbValue, out DateTime a_dtTime, DateTime a_dtStart)
        {
            m_iReading = 0;
            while (m_iReading < m_lstReadings.Count && m_lstReadings.Keys[m_iReading] < a_dtStart)
            {
                m_iReading++;
            }
            return (GetReading(out a_dbValue, out a_dtTime, DateTime.MaxValue));
        }

        /// <summary>
        /// Gives the next reading while it is at or before the finish; false when there is none.
        /// </summary>
        public bool GetNextReading(out double a_dbValue, out DateTime a_dtTime, DateTime a_dtFinish)
        {
            m_iReading++;
            return (GetReading(out a_dbValue, out a_dtTime, a_dtFinish));
        }

        private bool GetReading(out double a_dbValue, out DateTime a_dtTime, DateTime a_dtFinish)
        {
            bool bFound = m_iReading < m_lstReadings.Count && m_lstReadings.Keys[m_iReading] <= a_dtFinish;
            a_dtTime = bFound ? m_lstReadings.Keys[m_iReading] : DateTime.MinValue;
            a_dbValue = bFound ? m_lstReadings.Values[m_iReading] : 0;
            return (bFound);
        }
    }
}
