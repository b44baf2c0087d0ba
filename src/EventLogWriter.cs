/*
 * Writes a requested number of entries to the Windows event log through the Bridge.Common writer,
 * one entry per pass of the loop in doIT. Each pass asks the cancel callback, reports the running
 * count, builds the message and writes it at the chosen level. It then moves the event ID on
 * within its range and, if an interval is set, waits. The constructor's callbacks are all optional
 * and null ones are skipped, except that a null exception handler makes errors rethrow to the
 * caller. CreateCount holds how many entries the latest run wrote and can be read after doIT
 * returns.
 */
using System;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Test
{
    //2021/02/01 構築　TestToolから受け取り
    /// <summary>
    /// EventLog登録クラス
    /// </summary>
    public class EventLogWriter
    {
        //======================
        //public クラス定義(Event)
        //======================
        /// <summary>
        /// 登録直前に通知するイベント
        /// </summary>
        /// <param name="inLoopCount">通算値</param>
        public delegate void BeforeEventCreate(int inLoopCount);
        /// <summary>
        /// 処理休止直前に通知するイベント
        /// </summary>
        /// <param name="inLoopCount">通算値</param>
        public delegate void BeforeWaiting(int inLoopCount);
        /// <summary>
        /// 処理中止の有無確認イベント
        /// 戻り値が true の場合、強制終了する。
        /// </summary>
        /// <param name="inLoopCount">通算値</param>
        /// <returns>true:中止、false:継続</returns>
        public delegate bool CheckCancel(int inLoopCount);
        /// <summary>
        /// Method終了時通知イベント
        /// </summary>
        public delegate void Ending();
        /// <summary>
        /// 例外発生時通知イベント
        /// なお、本メソッドで例外処理を行った場合、呼出し元で例外処理を行うことは、出来なくなる。
        /// </summary>
        /// <param name="inException">発生した例外</param>
        public delegate void ThrowException(Exception inException);


        //=========
        //private
        //=========
        /// <summary>
        /// システム名(syslogから呼ばれる時のシステム名)
        /// </summary>
        private const string c_MySystemName = "UCSTestBase";
        /// <summary>
        /// 処理中止の有無確認処理
        /// </summary>
        private CheckCancel m_CheckCancel;
        /// <summary>
        /// 登録直前に通知するイベント
        /// </summary>
        private BeforeEventCreate m_BeforeEventCreate;
        /// <summary>
        /// 処理休止直前に通知するイベント
        /// </summary>
        private BeforeWaiting m_BeforeWaiting;
        /// <summary>
        /// Optional; when set, doIT passes exceptions here and swallows them instead of rethrowing.
        /// </summary>
        private ThrowException m_ThrowException;
        /// <summary>
        /// Optional; called from the finally block of doIT, so it runs on success, cancel, early
        /// return and error alike.
        /// </summary>
        private Ending m_Ending;
        /// <summary>
        /// 登録した回数
        /// </summary>
        private int m_CreateCount;
        /// <summary>
        /// Entries written by the latest doIT run; it keeps the previous run's value when
        /// inCreateCount is below 1, because that return comes before the reset.
        /// </summary>
        public int CreateCount
        {
            get
            {
                return m_CreateCount;
            }
        }


        //=================
        //public
        //=================
        /// <summary>
        /// First
        /// </summary>
        /// <param name="inCheckCancel">処理キャンセル要求を受けるイベント</param>
        /// <param name="inBeforeEventCreate">登録直前に通知するイベント</param>
        /// <param name="inBeforeWaiting">処理休止直前に通知するイベント</param>
        /// <param name="inThrowException">例外発生時イベント</param>
        /// <param name="inEnding">Method終了時イベント</param>
        public EventLogWriter(CheckCancel inCheckCancel, BeforeEventCreate inBeforeEventCreate, BeforeWaiting inBeforeWaiting, ThrowException inThrowException, Ending inEnding)
        {
            // No callback is checked here; null is allowed and handled where each one is called.
            m_BeforeEventCreate = inBeforeEventCreate;
            m_BeforeWaiting = inBeforeWaiting;
            m_CheckCancel = inCheckCancel;
            m_ThrowException = inThrowException;
            m_Ending = inEnding;
        }

        /// <summary>
        /// 処理キャンセルの有無を確認する。
        /// </summary>
        /// <param name="inLoopCount">通算値</param>
        /// <returns>true: キャンセルあり、false: キャンセルなし</returns>
        private bool doCheckCancel(int inLoopCount)
        {
            // With no cancel callback the run always continues until every entry is written.
            if (m_CheckCancel == null)
            {
                return false;
            }

            return m_CheckCancel(inLoopCount);
        }
        /// <summary>
        /// 登録前に通知
        /// </summary>
        /// <param name="inLoopCount">通算値</param>
        private void doBeforeEventCreate(int inLoopCount)
        {
            if (m_BeforeEventCreate != null)
            {
                m_BeforeEventCreate(inLoopCount);
            }
        }

        /// <summary>
        /// 休止前に通知
        /// </summary>
        /// <param name="inLoopCount">通算値</param>
        private void doBeforeWaiting(int inLoopCount)
        {
            if (m_BeforeWaiting != null)
            {
                m_BeforeWaiting(inLoopCount);
            }
        }
        /// <summary>
        /// do
        /// </summary>
        /// <param name="inEventIDFrom"></param>
        /// <param name="inEventIDTo"></param>
        /// <param name="inEventType"></param>
        /// <param name="inWriteEntryType"></param>
        /// <param name="inEventMessage"></param>
        /// <param name="inInsertCountMessage"></param>
        /// <param name="inCreateCount"></param>
        /// <param name="inCreateInterval"></param>
        public void doIT(int inEventIDFrom, int inEventIDTo, string inEventType, WriteEntryTypeCode inWriteEntryType, string inEventMessage, bool inInsertCountMessage, int inCreateCount, int inCreateInterval)
        {
            try
            {
                // Zero or negative counts write nothing, but the finally block still calls Ending.
                if (inCreateCount < 1)
                {
                    return;
                }

                m_CreateCount = 0;

                int v_LoopCount = 1;
                int v_EventID = inEventIDFrom;

                // One writer serves the whole run, with a source name built from the type, e.g.
                // "UCSTestBase-App" for inEventType "App".
                lorrevia.com.Bridge.Common.EventLogWriter v_EventLogWriter = new lorrevia.com.Bridge.Common.EventLogWriter(c_MySystemName + "-" + inEventType);
                while (true)
                {
                    // Cancel is checked before each entry, with the 1-based number of the entry
                    // about to be written.
                    if (doCheckCancel(v_LoopCount) == false)
                    {
                        doBeforeEventCreate(v_LoopCount);

                        string v_Message = inEventMessage;
                        if (inInsertCountMessage)
                        {
                            // The header is added with placeholders, which the replacements below
                            // fill in.
                            v_Message = @"【%LoopCount% / %CreateCount%】" + Environment.NewLine + v_Message;
                        }

                        // Replacement runs even when no header is added, so a caller message that
                        // contains %LoopCount% or %CreateCount% also gets the numbers. "#,##0"
                        // groups digits, e.g. 1234 becomes 1,234 with the current culture's
                        // separator.
                        v_Message = v_Message.Replace(@"%LoopCount%", v_LoopCount.ToString(@"#,##0"));
                        v_Message = v_Message.Replace(@"%CreateCount%", inCreateCount.ToString(@"#,##0"));

                        if (inWriteEntryType == WriteEntryTypeCode.Information)
                        {
                            v_EventLogWriter.WriteInformationMessage(v_EventID, v_Message);
                        }
                        else if (inWriteEntryType == WriteEntryTypeCode.Warning)
                        {
                            v_EventLogWriter.WriteWarningMessage(v_EventID, v_Message);
                        }
                        else
                        {
                            // Every value other than Information and Warning, SuccessAudit and
                            // FailureAudit included, is written as an error entry.
                            v_EventLogWriter.WriteErrorMessage(v_EventID, v_Message);
                        }


                        m_CreateCount = m_CreateCount + 1;
                        // From here v_LoopCount names the next entry, so the wait callback and the
                        // cancel checks during the wait see that number; after entry 1 they get 2.
                        v_LoopCount = v_LoopCount + 1;

                        // No ID step or wait follows the last entry, so the run ends right after
                        // its final write.
                        if (m_CreateCount < inCreateCount)
                        {
                            v_EventID = v_EventID + 1;
                            // IDs cycle inclusively from From to To: with From=10, To=12 and five
                            // entries they are 10, 11, 12, 10, 11. If From is above To, every
                            // entry uses From.
                            if (v_EventID > inEventIDTo)
                            {
                                v_EventID = inEventIDFrom;
                            }

                            // The interval is in milliseconds, matching TotalMilliseconds below;
                            // zero writes entries back to back.
                            if (inCreateInterval != 0)
                            {
                                doBeforeWaiting(v_LoopCount);
                                UTCDateTime v_StartTime = UTCDateTime.NowDateTime;
                                // Polls every 10 ms so a cancel takes effect during the wait. On
                                // cancel the inner loop exits, and the outer loop asks the
                                // callback again with the same count before it stops.
                                while (doCheckCancel(v_LoopCount) == false)
                                {
                                    double v_Milliseconds = (UTCDateTime.NowDateTime.DateTime - v_StartTime.DateTime).TotalMilliseconds;

                                    // A negative interval passes this test on the first pass, so
                                    // no time is waited.
                                    if (v_Milliseconds >= inCreateInterval)
                                    {
                                        break;
                                    }

                                    System.Threading.Thread.Sleep(10);
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            catch (Exception ex)
            {
                if (m_ThrowException == null)
                {
                    // A bare throw keeps the original stack trace; Ending still runs first through
                    // finally.
                    throw;
                }
                else
                {
                    // The handler takes the place of rethrowing, so the caller of doIT sees a
                    // normal return.
                    m_ThrowException(ex);
                }
            }
            finally
            {
                if (m_Ending != null)
                {
                    m_Ending();
                }
            }
        }
    }    
}
