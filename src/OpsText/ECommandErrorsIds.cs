/*
 * Declares a single enum of text ids, none of which sets an explicit value.
 */
namespace Elmetor.Ops.OpsText
{
    /// <summary>
    /// Text ids of ECommandErrorsIds; the text of an id is looked up by the id in the loaded OpsText translations, and is the id name where none is loaded.
    /// </summary>
    public enum ECommandErrorsIds
    {
        /// <summary>
        /// With no explicit values, each member takes its position from zero: BaseAllowCommand is 0
        /// and CheckWasConflictingEditedByAnother is 1. Inserting or reordering a member shifts
        /// every value after it.
        /// </summary>
        BaseAllowCommand,
        CheckWasConflictingEditedByAnother,
        CommandWrongForPaymentMethod,
        CustomRequestNotProcessed,
        ECMD_ID_EXTENSIBILITY_DATA_NOT_FOUND,
        ECMD_ID_ONLY_ONE_EXTENSIBILTY_DATA_PER_PARENT,
        EDataEntryQuestionNoText,
        ERR_1BC,
        EngageDefaultHubPage,
        FailedToObtainCMD,
        InvalidOperation,
        LOYALTY_POS_OPTION_ADD_TO_CHECK_FAILED,
        LOYALTY_POS_OPTION_EXTENSBIILTY_CREATION_ERROR_DESERIALIZATION,
        LOYALTY_POS_OPTION_EXTENSBIILTY_CREATION_ERROR_SERIALIZATION,
        LOYALTY_POS_OPTION_EXTENSIBILITY_CREATION_FAILED,
        NOT_IMPLEMENTED,
        ParseError,
        PmsCheckInPostingError,
        PmsCheckInPostingLinkError,
        PmsInterfaceError,
        PmsInterfaceLinkError,
        ProcessingError,
        STR_UNABLE_EXECUTE_COMMAND,
        SerializationFailureError,
        StoredValueOperationFailed,
        UNKNOWN_ERROR,
        UndefinedOpSequence,
        UnhandledCommand,
        UnkownCommandType,
        eAccountNumberStringEmpty,
        eCheckStringForCheckDisplayIsEmpty,
        eConstructCheckDisplayError,
        eInvalidDataForCommand,
        eInvalidModification,
        eLoyaltyModuleDataIsNull,
        /// <summary>
        /// C# names are case-sensitive, so this and eSafeBytearrayisnull are two separate members,
        /// with values 35 and 36.
        /// </summary>
        eSafeByteArrayIsNull,
        eSafeBytearrayisnull,
        eUnableToConvertCardNumber,
        errPmsSwitchToBackupHost,
        errSIMPmsPleaseTryAgain,
        pmsInquireFailed,
        /// <summary>
        /// Last member, with value 41; an id appended after it leaves every earlier value
        /// unchanged.
        /// </summary>
        pmsInquireFailedException
    }
}
