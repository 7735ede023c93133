// Stand-in for the loyalty command module: the events a loyalty module raises back into the workstation.
using System;
using System.Collections.Generic;

namespace Elmetor.CommandModule.Loyalty
{
    public class AddCRMLinkDataToCheckDetailEventArgs : EventArgs
    {
        public AddCRMLinkDataToCheckDetailEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class AddLoyaltyPOSOptionsToCheckEventArgs : EventArgs
    {
        public AddLoyaltyPOSOptionsToCheckEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class DisplayAccountSelectionEventArgs : EventArgs
    {
        public DisplayAccountSelectionEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }

        public bool PerformIssuePointsAllowedCheck { get; set; }
    }

    public class DisplayAmountLoyaltyUIEventArgs : EventArgs
    {
        public DisplayAmountLoyaltyUIEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }

        public string AmountInputTitle { get; set; }

        public string AmountInputPrompt { get; set; }
    }

    public class DisplayLoyaltyAskYesNoEventArgs : EventArgs
    {
        public DisplayLoyaltyAskYesNoEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class DisplayLoyaltyCouponNumberEventArgs : EventArgs
    {
        public DisplayLoyaltyCouponNumberEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class DisplayLoyaltyMultipleSelectionEventArgs : EventArgs
    {
        public DisplayLoyaltyMultipleSelectionEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class DisplayLoyaltyNumberEntryEventArgs : EventArgs
    {
        public DisplayLoyaltyNumberEntryEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }

        public string AmountInputTitle { get; set; }

        public string AmountInputPrompt { get; set; }
    }

    public class DisplayLoyaltySelectionEventArgs : EventArgs
    {
        public DisplayLoyaltySelectionEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }

        public object DisplayData { get; set; }
    }

    public class DisplayLoyaltyUIEventArgs : EventArgs
    {
        public DisplayLoyaltyUIEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }

        public string UIElement { get; set; }

        public object UIData { get; set; }
    }

    public class DisplaySimpleLoyaltyUIEventArgs : DisplayLoyaltyUIEventArgs
    {
        public DisplaySimpleLoyaltyUIEventArgs(LoyaltyModuleData data)
            : base(data)
        {
        }

        public string Message { get; set; }
    }

    public class DisplayPatronSelectionEventArgs : EventArgs
    {
        public DisplayPatronSelectionEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class DisplaySeatSelectionEventArgs : EventArgs
    {
        public DisplaySeatSelectionEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class FindAccountNumberInCheckEventArgs : EventArgs
    {
        public FindAccountNumberInCheckEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class LoyaltyCurrencyDataEventArgs : EventArgs
    {
        public LoyaltyCurrencyDataEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }

        public decimal Amount { get; set; }
    }

    public class LoyaltyErrorEventArgs : EventArgs
    {
        public LoyaltyErrorEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }

        public Exception LoyaltyException { get; set; }
    }

    public class LoyaltyExtensibilityEventArgs : EventArgs
    {
        public LoyaltyExtensibilityEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class LoyaltyModifyCheckDetialEventArgs : EventArgs
    {
        public LoyaltyModifyCheckDetialEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class LoyaltyPrintDataEventArgs : EventArgs
    {
        public LoyaltyPrintDataEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }

        public List<string> PrintTexts { get; set; }
    }

    public class LoyaltyProcessLoyaltyFunctionEventArgs : EventArgs
    {
        public LoyaltyProcessLoyaltyFunctionEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class LoyaltyProcessOfflineEventArgs : EventArgs
    {
        public LoyaltyProcessOfflineEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }

        public List<LoyaltyFunction> LoyaltyFunctionsToProcess { get; set; }
    }

    public class LoyaltyPromptForPINEventArgs : EventArgs
    {
        public LoyaltyPromptForPINEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }

        public string DisplayMessage { get; set; }
    }

    public class LoyaltyStoredValueOperationRequestEventArgs : EventArgs
    {
        public LoyaltyStoredValueOperationRequestEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }

        public string StoredValueFunctionName { get; set; }
    }

    public class RetrieveLoyaltyOpsLanguageEventArgs : EventArgs
    {
        public RetrieveLoyaltyOpsLanguageEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class RetrieveLoyaltyPOSOptionsFromCheckEventArgs : EventArgs
    {
        public RetrieveLoyaltyPOSOptionsFromCheckEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class RetrieveSeatAvailabilityEventArgs : EventArgs
    {
        public RetrieveSeatAvailabilityEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }

    public class RetrieveTransactionStatusEventArgs : EventArgs
    {
        public RetrieveTransactionStatusEventArgs(LoyaltyModuleData data)
        {
            Data = data;
        }

        public LoyaltyModuleData Data { get; set; }
    }
}
