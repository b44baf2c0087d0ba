namespace lorrevia.com.UCS.Test
{
    //2021/02/01 構築　TestToolから受け取り
    /// <summary>
    /// イベント種類
    /// </summary>
    public enum WriteEntryTypeCode
    {
        /// <summary>
        /// 情報
        /// </summary>
        Information = 100,
        /// <summary>
        /// 警告
        /// </summary>
        Warning = 200,
        /// <summary>
        /// 異常
        /// </summary>
        Error = 300,
        /// <summary>
        /// 成功
        /// </summary>
        SuccessAudit = 400,
        /// <summary>
        /// 失敗
        /// </summary>
        FailureAudit = 500,
    }
}
