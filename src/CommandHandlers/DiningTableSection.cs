/*
 * Assigns or clears the seating section of dining tables, posts each change, then refreshes the
 * table summary display. The base handler checks the assign-section privilege and runs
 * UpdateSection with posting and reload both on; the PostOnly and ReloadOnly variants skip that
 * check and run one half. UpdateSection resolves the command's section number in the current
 * revenue center and visits the selected tables plus the named one. It posts where the section
 * differs or where the command asks to activate the seating section layout, mirroring the result
 * into the summary entry and DiningTableStatusList. DiningTableSectionSelection confirms with the
 * user, shows a section picker headed by a none entry, and feeds the choice back through
 * UpdateSection.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;

using Elmetor.Ops.OpsText;

using Elmetor.TotalsPosting;
using Elmetor.Ops;
using Elmetor.PosCore.EventNotifications;
using MessageType = Elmetor.PosCore.Text.MessageType;
using MessageLevel = Elmetor.PosCore.Text.MessageLevel;
using SelectionRequest = Elmetor.Ops.Input.SelectionRequest;
using NumericRequest = Elmetor.Ops.Input.NumericRequest;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops.TableManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal class DiningTableSection : CommandHandlerBase
    {
        /// <summary>
        /// Returning false here and true from AllowedWithNoTransaction means a signed-in employee
        /// is required but no open check is.
        /// </summary>
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // Fails unless the current employee holds the GMS table-assign-section privilege; the
            // authorization id goes along with the privilege check.
            if (!OpsContext.OpsProcessor.CheckEmployeeGMSPriv(new Elmetor.PosCore.DataStore.GMSPrivileges[]
                {
                    Elmetor.PosCore.DataStore.GMSPrivileges.GMS_TABLE_ASSIGN_SECTION
                }, EAuthorizationIds.DINING_ASSIGNSECTION))
            {
                return CommandResult.Failure;
            }
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return UpdateSection(true, true);
        }

        /// <summary>
        /// post decides whether the command data is read and tables are posted; reload is forwarded
        /// to posting and decides whether the summary is refreshed. With post false and reload
        /// true, only the refresh at the end runs.
        /// </summary>
        protected CommandResult UpdateSection(bool post, bool reload)
        {
            bool needsRefresh = false;
            if (post)
            {
                if (!(InitiatingCommand.Data is UpdateTableSectionData))
                {
                    OP.ShowErrorNoTranslation("Expected data to be UpdateTableSectionData");
                    return CommandResult.Failure;
                }
                UpdateTableSectionData commandData = InitiatingCommand.Data as UpdateTableSectionData;
                DbTMSSection section = null;
                // Section number 0 means remove the section: section stays null, so the new
                // section id and color below are both 0.
                if (commandData.SectionNumber != 0)
                {
                    // Sections are looked up by number within the workstation's current revenue
                    // center; an unknown number fails before any table is touched.
                    section = DS.ReadTMSSectionByNum((int)OP.CurrentWsRvcId, commandData.SectionNumber);
                    if (section == null)
                    {
                        OP.ShowErrorNoTranslation("unable to read section");
                        return CommandResult.Failure;
                    }
                }

                // A table matches when it is selected or carries the command's table number, so
                // several selected tables can change in one run.
                foreach (TableSummaryEntry table in OpsContext.TableSummaryData.Values)
                {
                    if (table.IsDiningTableSelected || (commandData.TableNumber == table.TableNumber))
                    {
                        // The selection flag is cleared on every matching table whether or not it
                        // gets posted.
                        table.IsDiningTableSelected = false;
                        long newSectionId = 0;
                        int sectionColor = 0;
                        if (section != null)
                        {
                            newSectionId = section.SectionID;
                            sectionColor = section.SectionColor;
                        }
                        // Posts when the section id differs, for example moving a table from
                        // section 3 to 5 or clearing it to 0. When ActivateSeatingSectionLayout is
                        // set, it also posts when the id is unchanged.
                        if ((table.SectionID != newSectionId) || commandData.ActivateSeatingSectionLayout)
                        {
                            // The database record supplies the table's id and hierarchy id; a
                            // missing record returns a failure, leaving tables posted earlier in
                            // the loop as they are.
                            DbDiningTable diningTable = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, table.TableNumber);
                            if (diningTable == null)
                            {
                                OP.ShowErrorNoTranslation("unable to read table");
                                return CommandResult.Failure;
                            }

                            CGwUpdateDiningTableSectionIDReq data = new CGwUpdateDiningTableSectionIDReq()
                            {
                                mDiningTableDbId = (int)diningTable.DiningTableID,
                                mDontNotify = false,
                                mHierStrucID = diningTable.HierStrucID,
                                mLastUpdateTime = System.DateTime.Now,
                            };
                            if (section == null)
                            {
                                data.mSectionID = 0;
                            }
                            else
                            {
                                data.mSectionID = section.SectionID;
                            }
                            // Tags the request with this workstation and its current revenue
                            // center.
                            data.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
                            data.mRevCtrID = OP.CurrentWsRvcId.Value;
                            // The same post and reload flags go to the posting layer; a failed
                            // result is returned unchanged and later tables are not visited.
                            CommandResult result = Posting.Update.DiningTableSectionID(OP, data, post, reload);
                            if (result.IsFailed)
                            {
                                return result;
                            }
                            // Only a reload-enabled posting marks the summary for refresh.
                            if (reload)
                            {
                                needsRefresh = true;
                            }
                            // After a successful posting, the summary entry takes the new id and
                            // the section's color, both 0 when cleared.
                            table.SectionID = data.mSectionID;
                            table.SectionColor = sectionColor;

                            // The status list is patched only when it already has this table.
                            if (OP.DiningTableStatusList.ContainsKey((int)diningTable.DiningTableID))
                            {
                                OpsProcessor.DiningTableStatusList[(int)diningTable.DiningTableID].mSectionID = data.mSectionID;
                            }

                        }
                    }
                }
            }
            // This refresh marks summaries changed and raises the status-data event only. It does
            // not mark employee table lines or update GMS data; DiningTableSectionSelection makes
            // the GMS update itself afterwards.
            if (needsRefresh || ((!post) && reload))
            {
                OP.OpsContext.SetTablesSummariesChangedSpecific();
                OP.UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent(OpsContext.WorkstationID));
            }
            return CommandResult.Success;
        }
    }
    internal class DiningTableSectionPostOnly : DiningTableSection
    {
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }
        protected override CommandResult RunCommand()
        {
            return UpdateSection(true, false);
        }

    }
    internal class DiningTableSectionReloadOnly : DiningTableSection
    {
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            return UpdateSection(false, true);
        }
    }
    /// <summary>
    /// Interactive version: confirms with the user, lets them choose a section from a list, then
    /// posts and reloads through UpdateSection.
    /// </summary>
    internal class DiningTableSectionSelection : DiningTableSection
    {


        protected override CommandResult AllowCommand()
        {
            return base.AllowCommand();
        }

        protected override CommandResult RunCommand()
        {

            // With as instead of is, data of the wrong type gives null and lands in the error
            // branch at the end.
            UpdateTableSectionData commandData = InitiatingCommand.Data as UpdateTableSectionData;
            if (commandData != null)
            {
                bool continueFurther = true;

                //  If the same table (Current table) is assigned with different  section :
                if (commandData.SectionNumber > 0)
                {
                    // A positive section number in the command always triggers the section-change
                    // question; declining cancels the command.
                    if (!OP.AskQuestion(OP.OpsContext.OpsTranslatedText.GetString(EGMSWarningsIds.TABLE_SECTION_CHANGE)))
                    {
                        continueFurther = false;
                    }
                }
                else
                {
                    //  If some table is already have assigned with the section then warn user that some info will change else continue with the navigation( if user cancel the process then stay in same context):
                    foreach (TableSummaryEntry table in OpsContext.TableSummaryData.Values)
                    {
                        // Only the first selected table that already has a section triggers the
                        // question, and either answer ends the loop. If no selected table has a
                        // section, the picker opens without asking.
                        if (table.IsDiningTableSelected && table.SectionID != 0)
                            {
                            if (!OP.AskQuestion(OP.OpsContext.OpsTranslatedText.GetString(EGMSWarningsIds.TABLE_SECTION_CHANGE)))
                            {
                                continueFurther = false;
                                break;
                            }
                            else
                            {
                                break;
                                
                            }
                        }
                    }
                }

                if (continueFurther)
                {
                    // Entries come from all sections of OpsContext.RvcID, with a none entry of
                    // section number 0 placed first so choosing it clears the section.
                    List<TMSSectionEntryItem> tableSectionEntryItemList = PrepareSelectionRequestEntries(OpsContext.DataStore.ReadAllTMSSections(OpsContext.RvcID));
                    // Title and prompt are formatted with the table number from literal text
                    // rather than the translated text tables.
                    SelectionRequest sectionSelectionRequest = PrepareTMSSectionSelectionRequest(tableSectionEntryItemList, string.Format("Assign Section for Table {0}", commandData.TableNumber), string.Format("Select a section to assign to table {0}", commandData.TableNumber));
                    // A false result from the request ends the command as Cancelled with nothing
                    // posted.
                    if (OP.RunRequest(sectionSelectionRequest))
                    {
                        // The selected entry's Data is the TMSSectionEntryItem attached in
                        // PrepareTMSSectionSelectionRequest.
                        TMSSectionEntryItem selectedTmsSectionEntryItem = sectionSelectionRequest.SelectedEntry.Data as TMSSectionEntryItem;
                        CommandResult result = UpdateSectionData(commandData.TableNumber, selectedTmsSectionEntryItem.SectionNumber);
                        // The GMS update runs after the section update whatever its result, and
                        // that result is then returned.
                        OP.OpsContext.TableManagement.GMSUpdateController.UpdateGMSData(GMSControllerUpdateType.Normal);

                        return result;
                    }
                    else
                    {
                        return CommandResult.Cancelled;
                    }
                }
                else
                {
                    return CommandResult.Cancelled;
                }
            }
            else
            {
                OP.ShowErrorNoTranslation("Expected data to be UpdateTableSectionData");
                return CommandResult.Failure;
            }
        }

        /// <summary>
        /// Replaces the command's data with a new UpdateTableSectionData holding only the table and
        /// section numbers, so ActivateSeatingSectionLayout is not carried over from the original
        /// data. It then runs the full post-and-reload update, which reads InitiatingCommand.Data.
        /// </summary>
        private CommandResult UpdateSectionData(int tableNumberForSectionModification, int assignedSectionNumber)
        {
            UpdateTableSectionData tableSectionData = new UpdateTableSectionData()
                                                           {
                                                               TableNumber = tableNumberForSectionModification,
                                                               SectionNumber = assignedSectionNumber
                                                           };
            InitiatingCommand.Data = tableSectionData;

            return UpdateSection(true, true);
        }

        /// <summary>
        /// Entries are numbered from 1 in list order, and the number is passed twice to Add, so the
        /// none entry is 1 and the first stored section is 2. Each item is attached as data for the
        /// caller to read back.
        /// </summary>
        private SelectionRequest PrepareTMSSectionSelectionRequest(List<TMSSectionEntryItem> TMSSectionEntryItemList, string selectionRequestTitle, string selectionRequestPrompt)
        {

            SelectionRequest selectionReq = new SelectionRequest();
            selectionReq.Init(selectionRequestTitle, selectionRequestPrompt);
            selectionReq.ShowNumericButtons = false;
            long i = 1;
            foreach (TMSSectionEntryItem TMSSectionEntryItemObj in TMSSectionEntryItemList)
            {
                FixedString s = new FixedString(TMSSectionEntryItemObj.SectionName);
                selectionReq.Add(i, s, i, TMSSectionEntryItemObj);
                i++;

            }

            return selectionReq;
        }

        private List<TMSSectionEntryItem> PrepareSelectionRequestEntries(List<DbTMSSection> DbTMSSectionList)
        {
            List<TMSSectionEntryItem> TMSSectionEntryItemList = new List<TMSSectionEntryItem>();

            // Show the Default Empty entry for Section
            TMSSectionEntryItemList.Add(CreateDefaultTMSSectionEntryItem());
            // A null section list yields a list holding only the none entry.
            if (DbTMSSectionList != null)
            {
                foreach (DbTMSSection DbTMSSectionObj in DbTMSSectionList)
                {

                    // The section's object number becomes SectionNumber, the value UpdateSection
                    // later looks up with ReadTMSSectionByNum.
                    TMSSectionEntryItemList.Add(CreateTMSSectionEntryItem(DbTMSSectionObj.ObjectNumber, DbTMSSectionObj.Name.ToString()));
                }
            }
            return TMSSectionEntryItemList;
        }

        private TMSSectionEntryItem CreateDefaultTMSSectionEntryItem()
        {
            // Uses section number 0 with the translated none text; UpdateSection treats 0 as
            // clearing the section.
            return new TMSSectionEntryItem() { SectionNumber = 0, SectionName = OpsContext.OpsTranslatedText.GetString(Elmetor.Ops.OpsText.EConfirmIds.NONE) };
        }

        private TMSSectionEntryItem CreateTMSSectionEntryItem(int sectionNumber, string sectionName)
        {
            return new TMSSectionEntryItem() { SectionNumber = sectionNumber, SectionName = sectionName };
        }

        /// <summary>
        /// Pairs a section number with its display name for the picker.
        /// </summary>
        private class TMSSectionEntryItem
        {
            public int SectionNumber { get; set; }
            public string SectionName { get; set; }
        }
    }
}
