// Stand-in for the host program's database (DalleRex.DataBaseLibrary), held in memory: only what
// the plug-in, the example and the tests use.
using System.Collections.Generic;
using DalleRex.CommonData;

namespace DalleRex.DataBaseLibrary
{
    public class DataBase
    {
        private readonly Dictionary<PWObject, LoggingFunction> m_dicLoggedData = new Dictionary<PWObject, LoggingFunction>();

        public void AddLoggedData(PWObject a_objPWObject, LoggingFunction a_objLoggingFunction)
        {
            m_dicLoggedData[a_objPWObject] = a_objLoggingFunction;
        }

        /// <summary>
        /// The logging function logged for the object, or null.
        /// </summary>
        public LoggingFunction GetLoggedData(PWObject a_objPWObject)
        {
            LoggingFunction objLoggingFunction;
            m_dicLoggedData.TryGetValue(a_objPWObject, out objLoggingFunction);
            return (objLoggingFunction);
        }
    }
}
