/*
 * Commands that change the display language or the guest check and customer display language.
 * ChangeLanguageBase maps a language index to a language ID through the language properties,
 * prompts for a language, and applies a display language by rebuilding the check's menu item
 * names. NextLanguage steps to the next display language, the ChangeTo classes apply a fixed index
 * from 1 to 4, and the two prompt commands ask the operator, accepting a number typed beforehand
 * as a direct pick. A language ID of 0 means nothing was found or chosen.
 */
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Elmetor.Ops.CommandHandlers
{
    class ChangeLanguageBase : CommandHandlerBase
    {
        /// <summary>
        /// Offers every language property in the data store.
        /// </summary>
        internal int PromptForLanguage(ETitlesIds title, EPromptsIds prompt)
        {
            return PromptForLanguage(title, prompt, this.DS.ReadLanguageProperty());
        }

        /// <summary>
        /// A number typed before the command, read within 1 to 99999999, picks the listed language
        /// with that index directly, returning its ID without showing the list. For example, typing
        /// 2 with languages at indexes 1 and 2 returns the ID for index 2. With no typed number, or
        /// no match, the list is shown and the chosen language's ID is returned, or 0 when nothing
        /// is selected.
        /// </summary>
        public int PromptForLanguage(ETitlesIds title, EPromptsIds prompt, List<DbLanguageProperty> propertyLanguages, ITranslatableString emplDefaultLangName = null)
        {
            int selectedLangIndex = 0;
            if (!KeyboardData.IsEmpty)
            {
                KeyboardData.Read(out selectedLangIndex, 1, 99999999, OP.OpsNumberFormatInfo);
                // Cleared here so the typed number is consumed by this prompt.
                KeyboardData.Clear();
            }

            SelectionRequest langRequest = new SelectionRequest();
            if (emplDefaultLangName == null)
                langRequest.Init(OP.Text, title, prompt);
            else
                langRequest.Init(OP.Text, title, prompt, emplDefaultLangName);

            foreach (DbLanguageProperty langProp in propertyLanguages)
            {
                DbLanguageInformation langInfo = this.DS.ReadLanguageInformationByID(langProp.LangID);
                // Languages with no information record, or with a blank name in the current
                // display language, are left out and cannot be reached by a typed index either.
                if (langInfo != null && !langInfo.Name.GetText(OP.CurrentLangId).IsBlank())
                {
                    langRequest.Add(langProp.LangIndex, langInfo.Name, langProp.LangIndex, langInfo);

                    if (selectedLangIndex != 0)
                    {
                        if (langProp.LangIndex == selectedLangIndex)
                        {
                            return (int)langInfo.LangID;
                        }
                    }
                }
            }

            // Only whether an entry ended up selected matters; the request's own result is not
            // used.
            this.OP.RunRequest(langRequest);
            if (langRequest.SelectedEntry == null)
                return 0;
            else
                return (int)(langRequest.SelectedEntry.Data as DbLanguageInformation).LangID;
        }

        /// <summary>
        /// Returns the LangID of the first language property whose index matches, or 0 when none
        /// does.
        /// </summary>
        protected int FindLanguage(int index)
        {
            foreach (DbLanguageProperty langProp in this.DS.ReadLanguageProperty())
            {
                if (index == langProp.LangIndex)
                {
                    return (int)langProp.LangID;
                }
            }

            return 0;
        }

        protected CommandResult LanguageNotFound(int langIndex)
        {
            return new CommandResult(EErrorIds.LanguageIndexChangeFailed, langIndex);
        }

        /// <summary>
        /// Does nothing when langId is already the current display language. Otherwise it switches,
        /// rebuilds the expanded name of each menu item in the check detail for the new language,
        /// requests a re-sort of the detail when a transaction is active, and refreshes the context
        /// data.
        /// </summary>
        protected void UpdateDisplayLanguage(int langId)
        {
            if (langId != OP.CurrentLangId)
            {
                OP.SetDisplayLanguage(langId);

                foreach (var item in CS.GuestCheck.Detail.GetFlattenedMenuItemList())
                {
                    item.SetExpandedName(langId, CS.RvcDesc, CS.RvcConfig, OP.DataStore, item.Name2OnTs, item.Name3OnTs);
                }

                if (OP.CheckTransactionIsActive)
                {
                    CS.DoSortCheckDetail = true;
                }
                OP.OpsContext.UpdateData();
                OP.UpdateLastAction();
            }
        }
    }

    class NextLanguage : ChangeLanguageBase
    {
        protected override bool AllowedWithNoEmployee() { return true; }

        protected override bool AllowedWithNoTransaction() { return true; }

        protected override bool AllowedWithNoOperator() { return true; }

        protected override bool AllowedInVoidMode() { return true; }

        protected override CommandResult AllowCommand()
        {
            // With only one language defined there is nothing to step to, so the command is
            // Cancelled.
            if (!CS.Languages.MoreThanOneDefined)
                return CommandResult.Cancelled;
            else
                return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            int nextLangId = DS.GetNextLanguage(OP.CurrentLangId);
            UpdateDisplayLanguage(nextLangId);
            this.TransState = CommandHandlerBase.ETransState.AssembleLine;
            return CommandResult.Success;
        }
    }

    class ChangeDisplayLanguageBase : ChangeLanguageBase
    {
        protected override bool AllowedWithNoEmployee() { return true; }

        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// Subclasses override this with a fixed index.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            return CommandResult.NotImplemented;
        }

        /// <summary>
        /// For example, ChangeToLanguage3 calls this with 3; if no language property has index 3,
        /// the result is LanguageIndexChangeFailed carrying 3.
        /// </summary>
        protected CommandResult ChangeLanguage(int langIndex)
        {
            int langId = FindLanguage(langIndex);
            if (langId == 0)
                return LanguageNotFound(langIndex);
            else
            {
                UpdateDisplayLanguage(langId);
                return CommandResult.Success;
            }
        }
    }

    class ChangeToLanguage1 : ChangeDisplayLanguageBase { protected override CommandResult RunCommand() { return ChangeLanguage(1); } }
    class ChangeToLanguage2 : ChangeDisplayLanguageBase { protected override CommandResult RunCommand() { return ChangeLanguage(2); } }
    class ChangeToLanguage3 : ChangeDisplayLanguageBase { protected override CommandResult RunCommand() { return ChangeLanguage(3); } }
    class ChangeToLanguage4 : ChangeDisplayLanguageBase { protected override CommandResult RunCommand() { return ChangeLanguage(4); } }


    class PromptForLanguage : ChangeDisplayLanguageBase
    {
        protected override CommandResult RunCommand()
        {
            // 0 means the prompt ended with no language chosen.
            int langId = PromptForLanguage(ETitlesIds.LanguageSelection, EPromptsIds.SelectLanguageForEH);
            if (langId == 0)
                return CommandResult.Cancelled;
            else
            {
                UpdateDisplayLanguage(langId);
                return CommandResult.Success;
            }
        }
    }

    class ChangePrintLanguageBase : ChangeLanguageBase
    {
        protected override bool AllowedWithNoEmployee() { return true; }

        protected override bool AllowedWithNoTransaction() { return true; }

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return CommandResult.NotImplemented;
        }

        /// <summary>
        /// Same index lookup as the display variant, but the language is applied to the guest check
        /// and customer display.
        /// </summary>
        protected CommandResult ChangeLanguage(int langIndex)
        {
            int langId = FindLanguage(langIndex);
            if (langId == 0)
                return LanguageNotFound(langIndex);
            else
            {
                OP.SetGuestCheckAndCustomerDisplayLanguage(langId, true);
                return CommandResult.Success;
            }
        }
    }

    class ChangeToPrintLanguage1 : ChangePrintLanguageBase { protected override CommandResult RunCommand() { return ChangeLanguage(1); } }
    class ChangeToPrintLanguage2 : ChangePrintLanguageBase { protected override CommandResult RunCommand() { return ChangeLanguage(2); } }
    class ChangeToPrintLanguage3 : ChangePrintLanguageBase { protected override CommandResult RunCommand() { return ChangeLanguage(3); } }
    class ChangeToPrintLanguage4 : ChangePrintLanguageBase { protected override CommandResult RunCommand() { return ChangeLanguage(4); } }


    class PromptForPrintLanguage : ChangePrintLanguageBase
    {
        protected override CommandResult RunCommand()
        {
            // 0 means the prompt ended with no language chosen.
            int langId = PromptForLanguage(ETitlesIds.PrintLanguageSelection, EPromptsIds.SelectLanguageForEJ);
            if (langId == 0)
                return CommandResult.Cancelled;
            else
            {
                OP.SetGuestCheckAndCustomerDisplayLanguage(langId, true);
                return CommandResult.Success;
            }
        }
    }
}
