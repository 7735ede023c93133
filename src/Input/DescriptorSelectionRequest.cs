namespace Elmetor.Ops.Input
{
    using System;
    using System.Collections.Generic;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.Text;
    using Elmetor.EGatewayHandlerCommon;
    using System.Collections;

    /// <summary>
    /// Pick list of descriptors for a check prompt; entries are added in the key order of the
    /// sorted list, so the prompt shows them in that order.
    /// </summary>
    class DescriptorSelectionRequest : CheckPromptSelectionRequest
    {
        /// <summary>
        /// List use for generic sort.
        /// </summary>
        /// <param name="ops">Ops processor, used to get current language.</param>
        /// <param name="descriptors">List of descriptors to display.</param>
        /// <param name="titleID">Title of this request.</param>
        /// <param name="promptID">Prompt of this request.</param>        
        internal DescriptorSelectionRequest(OpsProcessor ops, Descriptors descriptors, Enum titleID, Enum promptID)
        {
            // With no processor nothing is added and Init is never called, so the request is left
            // empty and uninitialised.
            if (ops == null)
            {
                CMLogger.LogAlways("An attempt to use DescriptorSectionRequest was made with a null OpsProcessor reference"); 
                return;
            }
            // Descriptors must be usable as a SortedList<int, Descriptor>; otherwise the cast
            // throws.
            foreach (KeyValuePair<int, Descriptor> kvp in (SortedList<int, Descriptor>)descriptors)
            {
                // Descriptors with no text in the current language are left out, so an
                // untranslated entry never shows as a blank choice.
                if (!string.IsNullOrEmpty(kvp.Value.GetText(ops.OpsContext.CurrentLangId)))
                {
                    Add(kvp.Key, kvp.Value.Name, kvp.Value.DescID, kvp.Value);
                }
            }
            Init(ops.Text, titleID, promptID);
        }

        /// <summary>
        /// List used for Void, Return and Waste  
        /// </summary>
        /// <param name="ops">Ops processor, used to get current language.</param>
        /// <param name="descriptors"> List of descriptors. </param>
        /// <param name="titleID">Title of this request.</param>
        /// <param name="promptID">Prompt of this request.</param>
        /// <param name="useforWaste"> Boolean flag to be used with Waste code.</param>
        internal DescriptorSelectionRequest(OpsProcessor ops, Descriptors descriptors, Enum titleID, Enum promptID, bool useforWaste)
        {
            if (ops == null)
            {
                CMLogger.LogAlways("An attempt to use DescriptorSectionRequest for Void, Return and Waste was made with a null OpsProcessor reference");
                return;
            }
            // Waste prompts require an entry; void and return prompts do not.
            IsEntryRequired = useforWaste;
            foreach (KeyValuePair<int, Descriptor> kvp in (SortedList<int, Descriptor>)descriptors)
            {
                // Unlike the general list, this filters on Name, and only then checks the option
                // bits and translated text.
                if (!String.IsNullOrEmpty(kvp.Value.Name.ToString()))
                {
                    // Each descriptor's option bits say whether it may serve as a waste reason, a
                    // refund reason, or both.
                    BitList reasonbits = new BitList(kvp.Value.OptionBits);
                    String Desc = String.Empty; 
                    if (useforWaste) // if this is used for waste process the following block.
                    {
                        if (reasonbits.GetOption(ReasonOptions.WasteReason))
                        {
                            Desc = kvp.Value.GetText(ops.OpsContext.CurrentLangId);
                        } 
                    }
                    else // if this is used for void and return, use the refund reasons.
                    {
                        if (reasonbits.GetOption(ReasonOptions.RefundReason))
                        {
                            Desc = kvp.Value.GetText(ops.OpsContext.CurrentLangId);
                        }
                    }
                    // Desc stays empty when the option bit is off or the text is untranslated;
                    // either way the descriptor is skipped.
                    if (!String.IsNullOrEmpty(Desc))
                    {
                        Add(kvp.Key, kvp.Value.Name, kvp.Value.DescID, kvp.Value);
                    }
                }
            }
            Init(ops.Text, titleID, promptID);
        }
    }
}
