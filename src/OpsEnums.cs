/*
 * Shared enumerations of the Ops layer; where a type has a member with value 0, that member is the
 * default of an unset field of the type.
 */
using System;

namespace Elmetor.Ops
{
    /// <summary>
    /// Flags: members combine by bitwise OR, e.g. Number | Text is 3 and Index | Data is 20; None
    /// is the empty set.
    /// </summary>
    [Flags]
    public enum AllowedField
    {
        None = 0,
        Number = 1,
        Text = 2,
        Index = 4,
        Arguments = 8,
        Data = 16,
    }

    internal enum AndroidDeviceType
    {
        None = 0,
        MC40 = 1,
        Tablet = 2,
    }

    public enum CashierInfoListSortOrder
    {
        None = 0,
        ObjectNumber = 1,
        Name = 2,
    }

    public enum CommandCategory
    {
        CheckAddTransfer = 0,
        CheckBeginPickup = 1,
        CheckOperations = 2,
        Print = 3,
        Discount = 4,
        Extensibility = 5,
        GuestsSeats = 6,
        MenuItem = 7,
        MultiLanguage = 8,
        mylabor = 9,
        NLU = 10,
        NonCheckOperations = 11,
        OrderDevice = 12,
        PageControl = 13,
        PMC = 14,
        PMS = 15,
        TMS = 16,
        Reports = 17,
        Sales = 18,
        Tips = 19,
        Transaction = 20,
        Currency = 21,
        Fiscal = 22,
        ComboMeals = 23,
        Condiments = 24,
        Shift = 25,
        IntegratedCashManagement = 26,
        EventManagement = 27,
        Operations = 28,
        /// <summary>
        /// These four take negative values, outside the 0 to 28 range of the other categories.
        /// </summary>
        Internal = -1,
        Deprecated = -2,
        Future = -3,
        Uncategorized = -4,
    }

    internal enum DetailDragMode
    {
        Default = 0,
        ChangeSeat = 1,
        ChangeCourse = 2,
        ChangePlating = 3,
    }

    public enum DisplayOrientation
    {
        Landscape = 0,
        Portrait = 1,
    }

    public enum DisplayType
    {
        XAML = 0,
        HTML = 1,
    }

    public enum EmployeeInfoListSortOrder
    {
        None = 0,
        ObjectNumber = 1,
        FirstName = 2,
        LastName = 3,
    }

    /// <summary>
    /// No member is 0, so a default GroupType matches no name; the same holds for the two
    /// OpsActivityLog enums.
    /// </summary>
    public enum GroupType
    {
        Discount = 1,
        TaxOverride = 2,
    }

    internal enum IOSDeviceType
    {
        iPad = 0,
        iPod = 1,
        /// <summary>
        /// Numbered last, so the default value of this type is iPad, not none.
        /// </summary>
        none = 2,
    }

    public enum MenuItemCommandDataSource
    {
        Button = 0,
        CondimentOrderer = 1,
        SLU = 2,
    }

    public enum MenuItemInfoListType
    {
        AllDefinitions = 0,
        OnlySequenceOne = 1,
        LimitedByLevel = 2,
    }

    internal enum OpsActivityLogEntryControlType
    {
        Start = 1,
        Stop = 2,
    }

    public enum OpsActivityLogEntryType
    {
        Command = 1,
        Control = 2,
        ErrorMessage = 3,
        Authorization = 4,
    }

    internal enum OpsCommandField
    {
        /// <summary>
        /// Plain sequential values, not flags like AllowedField; Invalid is 0, the default.
        /// </summary>
        Invalid = 0,
        Number = 1,
        Index = 2,
        Text = 3,
        Arguments = 4,
        Sender = 5,
        Data = 6,
    }
}
