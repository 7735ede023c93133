// Stand-in for the stored value command module: the events a stored value module raises back into the workstation.
using System;
using System.Collections.Generic;

namespace Elmetor.CommandModule.StoredValue
{
    public class DisplayStoredValueUIEventArgs : EventArgs
    {
        public DisplayStoredValueUIEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }

        public string UIElement { get; set; }

        public object UIData { get; set; }
    }

    public class DisplaySimpleStoredValueUIEventArgs : DisplayStoredValueUIEventArgs
    {
        public DisplaySimpleStoredValueUIEventArgs(StoredValueModuleData data)
            : base(data)
        {
        }

        public string Message { get; set; }
    }

    public class DisplayAmountStoredValueUIEventArgs : EventArgs
    {
        public DisplayAmountStoredValueUIEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }

        public string AmountInputTitle { get; set; }

        public string AmountInputPrompt { get; set; }
    }

    public class DisplayQuantityStoredValueUIEventArgs : EventArgs
    {
        public DisplayQuantityStoredValueUIEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }

        public string QuantityInputTitle { get; set; }

        public string QuantityInputPrompt { get; set; }
    }

    public class DisplayStoredValueAskYesNoEventArgs : EventArgs
    {
        public DisplayStoredValueAskYesNoEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }

        public string ConfirmationMessage { get; set; }
    }

    public class DisplayStoredValueSelectionEventArgs : EventArgs
    {
        public DisplayStoredValueSelectionEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }
    }

    public class RetrieveStoredValueOpsLanguageEventArgs : EventArgs
    {
        public RetrieveStoredValueOpsLanguageEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }
    }

    public class StoredValueErrorEventArgs : EventArgs
    {
        public StoredValueErrorEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }

        public Exception StoredValueException { get; set; }
    }

    public class StoredValueExtensibilityEventArgs : EventArgs
    {
        public StoredValueExtensibilityEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }
    }

    public class StoredValueLoyaltyOperationRequestEventArgs : EventArgs
    {
        public StoredValueLoyaltyOperationRequestEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }

        public string LoyaltyFunctionName { get; set; }
    }

    public class StoredValueOpsProcessingEventArgs : EventArgs
    {
        public StoredValueOpsProcessingEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }
    }

    public class StoredValueProcessOfflineEventArgs : EventArgs
    {
        public StoredValueProcessOfflineEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }

        public List<StoredValueFunction> LoyaltyFunctionsToProcess { get; set; }
    }

    public class StoredValuePromptForPINEventArgs : EventArgs
    {
        public StoredValuePromptForPINEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }

        public string DisplayMessage { get; set; }
    }

    public class StoredValueSaveDataEventArgs : EventArgs
    {
        public StoredValueSaveDataEventArgs(StoredValueModuleData data)
        {
            Data = data;
        }

        public StoredValueModuleData Data { get; set; }
    }
}
