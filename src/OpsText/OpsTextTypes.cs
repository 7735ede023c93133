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
    /// Text ids of the report names: the id of a report is its report number less one.
    /// No named ids are loaded; a report number is looked up by its value.
    /// </summary>
    public enum EReportNamesIds
    {
    }

    /// <summary>
    /// Edit modes of the closed check print (named by an alias only).
    /// </summary>
    public enum EditMode
    {
    }
}
