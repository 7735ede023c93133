/*
 * Lets an employee edit the answer stored in a configurable prompt on the selected check detail.
 * The command first passes an override-pricing authorization and the offline-state check, then
 * reads the parent detail item as extensibility data. It deserializes that item's XML into a
 * ConfigurablePrompt and shows the dialog that matches the prompt's dialogType. The answer goes
 * into returnValue, and SaveCheckInfo reserializes the prompt into the same detail item.
 */
using Elmetor.Ops.Input;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace Elmetor.Ops.CommandHandlers;

/// <summary>
/// Command handler for the EditCheckPromptDetails command
/// </summary>
internal class EditPromptDetails : CommandHandlerBase
{
   
    protected override bool AllowedWithNoTransaction()
    {
        return true;
    }
   
    /// <summary>
    /// Tests if the command can run.  Only called when needed i.e., for regular commands and if this class sets (via ContextFilterMethod)    
    /// to AllowedWhenCmdContextFilter otherwise.
    /// </summary>
    /// <returns>Result should be CommandResult.Success if the command state is valid</returns>
    protected override CommandResult AllowCommand()
    {
        TestState(TestTransNotBegun | TestCashierActive | TestBankEntryRequired | TestServingPeriodValid | TestWorkstationTime);

        return CommandResult.Success;
    }

    /// <summary>
    /// Edits the details of the selected check prompt.
    /// </summary>
    /// <returns>The result of running the command</returns>    
    protected override CommandResult RunCommand()
    {
        CLogger logger = new CLogger("Begin Check");

        CommandResult rslt = BeginEditDetails();
        logger.End(rslt);

        return rslt;
    }
    /// <summary>
    /// Handle the editing of the prompt details
    /// </summary>
    /// <returns>The result of running the command</returns>    
    protected CommandResult BeginEditDetails()
    {
        // Authorization comes before any other work, so a refused or cancelled authorization
        // returns Cancelled without touching the check.
        if (OP.CheckEmployeeTransAuth(TransactionPrivileges.OverridePricing, EAuthorizationIds.OverrideTransactionPricing) == false)
        {
            return CommandResult.Cancelled;
        }

        // This result is kept and returned at the end, so a successful run reports whatever this
        // offline check returned.
        CommandResult rslt = OP.OfflineState.IsNewOperationAllowed(this);
        if (rslt.IsFailed)
        {
            return rslt;
        }

        DbExtensibilityDataDetail extensibilityCheckInfo;
        extensibilityCheckInfo = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) as DbExtensibilityDataDetail;
        // Only extensibility data details can be edited; a missing or different kind of item ends
        // the command with InvalidItem.
        if (extensibilityCheckInfo == null) return new CommandResult(EErrorIds.InvalidItem);

        // The sort flag is set before any dialog runs, so the detail is re-sorted however the
        // prompt dialog ends.
        OP.CheckSession.DoSortCheckDetail = true;
        
      
        
        ConfigurablePrompt prompt = new ConfigurablePrompt();
        
        
        // StringData holds the prompt serialized as XML; malformed XML makes Deserialize throw,
        // and nothing here catches it.
        using (StringReader reader = new StringReader(extensibilityCheckInfo.StringData))
        {
            var serializer = new XmlSerializer(typeof(ConfigurablePrompt));
            prompt = (ConfigurablePrompt)serializer.Deserialize(reader);
        }
        if (prompt != null)
        {
            string dialogType=prompt.dialogType;
            switch(dialogType)
            {
                case "AlphaNumeric":
					AlphaRequest alphaRequest = new AlphaRequest();
					alphaRequest.InitialValue = prompt.returnValue;
					alphaRequest.Init(prompt.title, prompt.promptText);
					OP.RunRequest(alphaRequest);
                    var tempresultString=alphaRequest.Value;
                    // A blank or whitespace-only entry keeps InitialValue, so typing "  " over
                    // "ABC" leaves "ABC" stored.
                    prompt.returnValue = !string.IsNullOrEmpty(tempresultString) && !string.IsNullOrEmpty(tempresultString.Trim()) ? alphaRequest.Value : alphaRequest.InitialValue;
                    break;
				
                    case "Numeric":
					NumericRequest numericRequest = new NumericRequest();
                    long sValue=0;
                        // TryParse leaves sValue at 0 when the text is not a whole number; the
                        // catch also turns a null returnValue into 0.
                        try{ long.TryParse(prompt.returnValue.ToString(),out sValue); }
                        catch{}
					numericRequest.InitialValue = sValue;
					numericRequest.Init(prompt.title, prompt.promptText);
					OP.RunRequest(numericRequest);
					// A zero result counts as no entry, so entering 0 over a stored 25 keeps 25.
					prompt.returnValue = numericRequest.Value != 0 ? numericRequest.Value.ToString() : numericRequest.InitialValue.ToString();
					break;

                    case "Date":
					LargeDateRequest dateRequest = new LargeDateRequest();
					string tempValue = prompt.returnValue;
                    if(!string.IsNullOrEmpty(tempValue))
                        {
                            try 
                            {
                                // Stored dates are parsed with the invariant culture; on a parse
                                // failure only InitialValue falls back to the current time.
                                dateRequest.InitialValue= Convert.ToDateTime(prompt.returnValue, CultureInfo.InvariantCulture);
								dateRequest.Value = Convert.ToDateTime(prompt.returnValue, CultureInfo.InvariantCulture);
                            } catch 
                            {
                                dateRequest.InitialValue=DateTime.Now; 
                            }
                        }
                    else
                        {
                            dateRequest.InitialValue =DateTime.Now;
                            dateRequest.Value = DateTime.Now;
                        }
					dateRequest.Init(prompt.title, prompt.promptText);
					OP.RunRequest(dateRequest);
					// The time of day is dropped and the date is stored in month/day/year form,
					// which the next edit parses again.
					prompt.returnValue = dateRequest.Value.Date.ToString("MM/dd/yyyy");
					break;

                    case "List":
                        CheckPromptSelectionRequest promptSelectionRequest = new CheckPromptSelectionRequest();
						promptSelectionRequest.Init(prompt.title, prompt.promptText);
                        string tempValue1 = prompt.returnValue;
                        int defaultSelection = 0;
                        // Entries are numbered by list index. The preselected entry is the last
                        // item equal to the stored value, or index 0 when nothing matches.
                        if(prompt.List!=null && prompt.List.Items != null)
                        {
                            for (int i = 0; i < prompt.List.Items.Count; i++)
                            {
								promptSelectionRequest.Add(i, new FixedString(prompt.List.Items[i]));
								if (prompt.returnValue.Equals(prompt.List.Items[i]))
                                {
                                    defaultSelection = i;

                                }
                            }
                        }
                        
						promptSelectionRequest.IsEntryRequired = false;
						// An entry is marked selected only when FindByNum finds one with the
						// default number.
						promptSelectionRequest.SelectedEntry = promptSelectionRequest.FindByNum(defaultSelection);
						if (promptSelectionRequest.SelectedEntry != null)
						{
							promptSelectionRequest.SelectedEntry.IsSelected = true;
						}
						OP.RunRequest(promptSelectionRequest);
						// The selected entry's name is stored in the current language; with no
						// selection the previous value is kept.
						prompt.returnValue = promptSelectionRequest.SelectedEntry != null ? promptSelectionRequest.SelectedEntry.Name.GetString(OP.CurrentLangId) : tempValue1;
						break;
                    // Unknown dialog types show nothing and leave returnValue as it was, but the
                    // prompt is still saved below.
                    default:
                        break;

            }

            SaveCheckInfo(prompt, extensibilityCheckInfo);
        }
        return rslt;
    }
    /// <summary>
    /// Save new info in check.
    /// </summary>
    /// <param name="checkInfoString">Edited prompt.</param>
    /// <param name="extDetail">Extensibility data item.</param>
    private void SaveCheckInfo(ConfigurablePrompt checkInfoString, DbExtensibilityDataDetail extDetail)
    {
        // This new instance only supplies WriteToXmlString; the edited prompt passed in is what
        // gets serialized.
        ConfigurablePrompt prompt = new ConfigurablePrompt();
        
        // DisplayName mirrors the answer so the check detail shows the edited value.
        extDetail.DisplayName = checkInfoString.returnValue;
        extDetail.StringData = prompt.WriteToXmlString(checkInfoString);        
        
    }
}
