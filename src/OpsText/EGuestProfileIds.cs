namespace Elmetor.Ops.OpsText
{
    /// <summary>
    /// Text ids of EGuestProfileIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum EGuestProfileIds
    {
        Add,
        AddAddress,
        AddGuest,
        AddPhone,
        AddToOrder,
        AddVehicle,
        Address,
        AddressLine1,
        AddressLine2,
        City,
        ClearAll,
        Default,
        DefaultIndicator,
        Delete,
        Description,
        EditAddress,
        EditGuest,
        EditPhone,
        EditVehicle,
        Email,
        FirstName,
        GS_CANT_CLOSE,
        GS_CANT_LOG_INIT,
        GuestNotListedInSearchResults,
        LastName,
        Less,
        LicensePlate,
        More,
        Name,
        NewOrder,
        NoMatchingResultMessage,
        PartialSearchResultDescription,
        Phone,
        PostalCode,
        Save,
        Search,
        SearchGuest,
        SearchResult,
        SearchResultDescription,
        Searching,
        State,
        UnableToProcessRequest,
        Vehicle,
        ViewDetail
    }
}
