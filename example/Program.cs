/*
 * The library's example: writes the entries that its arguments ask for, printing each entry's
 * number, each wait, an error's message and the end, and stops when Ctrl+C is pressed.
 * Arguments: from to type level message header count interval, e.g.
 * 10 12 App Warning "hello" true 5 500
 */
using System;

namespace lorrevia.com.UCS.Test.Example
{
    /// <summary>
    /// EventLogWriter の使用例
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Ctrl+C が押されたか
        /// </summary>
        private static volatile bool m_Cancel;

        /// <summary>
        /// 引数に従って登録する
        /// </summary>
        /// <param name="inArgs">from to type level message header count interval</param>
        public static void Main(string[] inArgs)
        {
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; m_Cancel = true; };

            EventLogWriter v_Writer = new EventLogWriter(
                inLoopCount => m_Cancel,
                inLoopCount => Console.WriteLine("entry " + inLoopCount),
                inLoopCount => Console.WriteLine("waiting before entry " + inLoopCount),
                inException => Console.WriteLine("error: " + inException.Message),
                () => Console.WriteLine("end"));

            v_Writer.doIT(int.Parse(inArgs[0]), int.Parse(inArgs[1]), inArgs[2],
                (WriteEntryTypeCode)Enum.Parse(typeof(WriteEntryTypeCode), inArgs[3], true),
                inArgs[4], bool.Parse(inArgs[5]), int.Parse(inArgs[6]), int.Parse(inArgs[7]));

            Console.WriteLine("CreateCount: " + v_Writer.CreateCount);
        }
    }
}
