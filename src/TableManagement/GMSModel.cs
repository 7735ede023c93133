namespace Elmetor.Ops.TableManagement
{
    /// <summary>
    /// Timer is 0, so an unset update type reads as Timer.
    /// </summary>
    internal enum GMSControllerUpdateType
    {
        Timer,
        Database,
        Normal
    }

    /// <summary>
    /// Fields that can be queried in GuestManagementSystem object
    /// </summary>
    public enum GMSField
    {
        /// <summary>
        /// Not applicable as a query
        /// </summary>
        NULL,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        Alert,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        GuestName,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        CoverCount,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        TablePreferences,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        PhoneNumber,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        GreetedDate,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        VIP,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        RequestMethod,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        CreationDate,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        AbandonTime,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        ConfirmationNumber,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        WaitQuote,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        PagerNumber,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        Notes,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        ReferralNotes,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        EstimatedWaitTime,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        ReservationTime,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        CancelDate,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        SummaryGreetedDate,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        SummaryCreationDate,
        /// <summary>
        /// Field can be queried in the UI 
        /// </summary>
        MaxCoverCount,
        /// <summary>
        /// LAST takes the next implicit value. NULL is 0 and MaxCoverCount is 21, so LAST is 22,
        /// equal to the number of members before it. A new field placed before LAST raises it by
        /// one and leaves it last; a field placed after it would not be counted below LAST.
        /// </summary>
        LAST
    }
}
