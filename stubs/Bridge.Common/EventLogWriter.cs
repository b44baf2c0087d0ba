/*
 * Stands in for the maker's lorrevia.com.Bridge.Common library, which is not available: only the
 * members that lorrevia.com.UCS.Test calls, handing each entry on to System.Diagnostics.EventLog.
 */
using System.Diagnostics;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// 一つのソース名でイベントログに書き込むクラス
    /// </summary>
    public class EventLogWriter
    {
        /// <summary>
        /// ソース名
        /// </summary>
        private string m_Source;

        /// <summary>
        /// First
        /// </summary>
        /// <param name="inSource">ソース名</param>
        public EventLogWriter(string inSource)
        {
            m_Source = inSource;
        }

        /// <summary>
        /// 情報を書き込む
        /// </summary>
        /// <param name="inEventID">イベントID</param>
        /// <param name="inMessage">メッセージ</param>
        public void WriteInformationMessage(int inEventID, string inMessage)
        {
            EventLog.WriteEntry(m_Source, inMessage, EventLogEntryType.Information, inEventID);
        }

        /// <summary>
        /// 警告を書き込む
        /// </summary>
        /// <param name="inEventID">イベントID</param>
        /// <param name="inMessage">メッセージ</param>
        public void WriteWarningMessage(int inEventID, string inMessage)
        {
            EventLog.WriteEntry(m_Source, inMessage, EventLogEntryType.Warning, inEventID);
        }

        /// <summary>
        /// 異常を書き込む
        /// </summary>
        /// <param name="inEventID">イベントID</param>
        /// <param name="inMessage">メッセージ</param>
        public void WriteErrorMessage(int inEventID, string inMessage)
        {
            EventLog.WriteEntry(m_Source, inMessage, EventLogEntryType.Error, inEventID);
        }
    }
}
