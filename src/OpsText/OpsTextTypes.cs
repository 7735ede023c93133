namespace Elmetor.Ops.OpsText
{
    /// <summary>
    /// The answers of a yes / no / send now / cancel question, as written in the OpsText
    /// namespace; each is the matching <see cref="Elmetor.Ops.Result"/> value that the
    /// question returns.
    /// </summary>
    public static class Result
    {
        public const Elmetor.Ops.Result YES = Elmetor.Ops.Result.YES;
        public const Elmetor.Ops.Result NO = Elmetor.Ops.Result.NO;
        public const Elmetor.Ops.Result SENDNOW = Elmetor.Ops.Result.SENDNOW;
        public const Elmetor.Ops.Result CANCEL = Elmetor.Ops.Result.CANCEL;
    }

    /// <summary>
    /// Text ids of the report names: the id of a report is its report number less one. Only a
    /// report whose id is named here has a name, and only those are listed (the sample's reports).
    /// </summary>
    public enum EReportNamesIds
    {
        RPT_TIMECARD_DETAIL = 10,
        RPT_SYSTEM_SALES = 38,
        RPT_EMPLOYEE_FINANCIAL = 61,
    }

    /// <summary>
    /// Edit modes of the closed check print (named by an alias only).
    /// </summary>
    public enum EditMode
    {
    }

    /// <summary>
    /// The numbered text ids of the backup kitchen controller commands, each the id of its own
    /// text list.
    /// </summary>
    public static class Ids
    {
        public const EErrorIds ERROR_36_NO_PRIV = EErrorIds.ERROR_36_NO_PRIV;
        public const EErrorIds ERROR_120_ACTIVATE_BACKUP = EErrorIds.ERROR_120_ACTIVATE_BACKUP;
        public const EErrorIds ERROR_123_RESTORE_PRIMARY = EErrorIds.ERROR_123_RESTORE_PRIMARY;
        public const EPromptsIds PROMPT_88_SYNC_RESTART = EPromptsIds.PROMPT_88_SYNC_RESTART;
    }
}
