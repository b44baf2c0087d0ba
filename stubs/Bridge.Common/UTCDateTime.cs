/*
 * Stands in for the maker's lorrevia.com.Bridge.Common library, which is not available: only the
 * members that lorrevia.com.UCS.Test calls.
 */
using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// UTCの日時
    /// </summary>
    public class UTCDateTime
    {
        /// <summary>
        /// 日時(UTC)
        /// </summary>
        public DateTime DateTime { get; private set; }

        /// <summary>
        /// 現在の日時(UTC)
        /// </summary>
        public static UTCDateTime NowDateTime
        {
            get
            {
                return new UTCDateTime { DateTime = DateTime.UtcNow };
            }
        }
    }
}
