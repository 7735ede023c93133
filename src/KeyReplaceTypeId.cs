namespace Elmetor.Ops
{
    /// <summary>
    /// Types of the legacy key codes a key can be replaced with; the values are the legacy
    /// type numbers (1 menu item, 3 discount, 5 service charge, 7 tender, 9 keypad,
    /// 11 function key, 17 alphanumeric, 21 to 28 extension application inquire keys).
    /// </summary>
    public enum KeyReplaceTypeId
    {
        NoKey = 0,
        MiKey = 1,
        DiscKey = 3,
        ServiceChargeKey = 5,
        TenderKey = 7,
        NumberKey = 9,
        FuncKey = 11,
        AlphaKey = 17,
        ExtAppKey1 = 21,
        ExtAppKey2 = 22,
        ExtAppKey3 = 23,
        ExtAppKey4 = 24,
        ExtAppKey5 = 25,
        ExtAppKey6 = 26,
        ExtAppKey7 = 27,
        ExtAppKey8 = 28
    }

    /// <summary>
    /// Message types of the KDS controller backup status requests.
    /// </summary>
    public enum KdsMessageType
    {
        GET_KDS_CTLR_BACKUP_STATUS,
        UPDATE_KDS_CTLR_BACKUP_STATUS
    }
}
