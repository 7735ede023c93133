/*
 * Editable stand-sheet grid over a paged collection of items, with one shared entry area acting as
 * the editor for the selected cell. Only columns 3 to 7 map to item quantities: start count,
 * returns, spoilage, gratis and end count. Navigation commands work in three steps. First
 * SetupPreviousCell copies the current cell into PreviousRowIndex and PreviousColumnIndex. Then a
 * new cell is computed from those values, sometimes turning the page. Finally CellChange loads the
 * new cell's value into the entry area. Typing, backspace and clear go to base entry handling,
 * after which UpdateCellValue parses the entry area and writes the number back into the selected
 * cell.
 */
using System;
using Elmetor.PosCore.Common.Classes;
using OpsText = Elmetor.Ops.OpsText;
using System.Linq;
using Elmetor.Ops.Common;

namespace Elmetor.Ops
{
    public class OpsSVStandSheetRequest : OpsEntryRequest, ICommandProcessor
    {
        /// <summary>
        /// These bounds must match the hard-coded case labels 3 to 7 in UpdateCellValue and
        /// CellChange. Changing the constants alone does not change which fields are read or
        /// written.
        /// </summary>
        private const int FirstEditableColumnIndex = 3;
        private const int LastEditableColumnIndex = 7;
        private const int FirstRowIndex = 0;

        /// <summary>
        /// Null entries count toward row positions in the cell loops but are excluded by
        /// LastRowIndex. A null at the selected row stops reading and writing.
        /// </summary>
        public Elmetor.Ops.Common.PagingCollection<SVStandSheetItem> Items { get; set; }
        public string EventID { get; set; }
        public string Title { get; set; }
        public bool IsCancelled { get; set; }

        public string IDText { get { return OpsContext.OpsProcessor.Text.GetString(OpsText.EStandSheetIds.EStandSheetIDHeader, LanguageId); } }
        public string ItemNameText { get { return OpsContext.OpsProcessor.Text.GetString(OpsText.EStandSheetIds.EStandSheetItemNameHeader, LanguageId); } }
        public string IssuedQtyText { get { return OpsContext.OpsProcessor.Text.GetString(OpsText.EStandSheetIds.EStandSheetIssuedQtyHeader, LanguageId); } }
        public string StartCountText { get { return OpsContext.OpsProcessor.Text.GetString(OpsText.EStandSheetIds.EStandSheetStartingCountHeader, LanguageId); } }
        public string ReturnsText { get { return OpsContext.OpsProcessor.Text.GetString(OpsText.EStandSheetIds.EStandSheetReturnsHeader, LanguageId); } }
        public string SpoilText { get { return OpsContext.OpsProcessor.Text.GetString(OpsText.EStandSheetIds.EStandSheetSpoilHeader, LanguageId); } }
        public string GratisText { get { return OpsContext.OpsProcessor.Text.GetString(OpsText.EStandSheetIds.EStandSheetGratisHeader, LanguageId); } }
        public string EndCountText { get { return OpsContext.OpsProcessor.Text.GetString(OpsText.EStandSheetIds.EStandSheetEndingCountHeader, LanguageId); } }
        public string ValidationErrorText { get { return OpsContext.OpsProcessor.Text.GetString(OpsText.EStandSheetIds.EStandSheetModifyQtyBelowZeroError, LanguageId); } }

        /// <summary>
        /// The moves are computed from the Previous values, which SetupPreviousCell copies from
        /// these just before each move.
        /// </summary>
        public int SelectedRowIndex { get; set; }
        public int SelectedColumnIndex { get; set; }

        public int PreviousRowIndex { get; set; }
        public int PreviousColumnIndex { get; set; }

        public OpsSVStandSheetRequest() : base()
        {
            RequestType = OpsRequestType.StandSheetRequest;
            ResourceName = "StandSheetDialog";
            Items = new Elmetor.Ops.Common.PagingCollection<SVStandSheetItem>();
        }

        /// <summary>
        /// Gets a value indicating whether [next enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [next enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool NextEnabled { get { return Items.CurrentPage < Items.PageCount; } }
        /// <summary>
        /// Gets a value indicating whether [prev enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [prev enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool PrevEnabled { get { return Items.CurrentPage > 1; } }

        public void Initialize()
        {
        }

        public void Shutdown()
        {
        }

        public CommandResult ProcessCommand(OpsCommand command)
        {
            // Reset on every command, so IsCancelled is true only until the next command after a
            // Cancel.
            IsCancelled = false;

            switch (command.Command)
            {
                case OpsCommandType.DialogCancel:
                    IsCancelled = true;
                    OpsContext.CloseCurrentRequest();
                    break;
                case OpsCommandType.DialogOk:
                    OpsContext.CloseCurrentRequest();
                    break;
                // Save and OK both close without setting IsCancelled, so the caller cannot tell
                // them apart.
                case OpsCommandType.Save:
                    OpsContext.CloseCurrentRequest();
                    break;
                case OpsCommandType.DataGridCellSelected:
                    ProcessDataGridCellSelected(command);
                    break;
                case OpsCommandType.TabUp:
                    ProcessUp(command);
                    break;
                case OpsCommandType.TabDown:
                    ProcessDown(command);
                    break;
                case OpsCommandType.DialogLeft:
                    ProcessLeft(command);
                    break;
                case OpsCommandType.DialogRight:
                    ProcessRight(command);
                    break;
                case OpsCommandType.PreviousPage:
                    ProcessPreviousPage(command);
                    break;
                case OpsCommandType.NextPage:
                    ProcessNextPage(command);
                    break;
                case OpsCommandType.FirstPage:
                    ProcessFirstPage(command);
                    break;
                case OpsCommandType.LastPage:
                    ProcessLastPage(command);
                    break;
                // Transfer-table acceptance and row selection are consumed with no effect and
                // return Success.
                case OpsCommandType.AcceptTransferTableRequest:
                    break;
                case OpsCommandType.DataGridRowSelected:
                    {
                        break;
                    }
                default:
                    // Unlisted commands return the base handler's result directly, skipping the
                    // Success at the end of the method.
                    CommandResult retVal = OnProcessCommand(command);
                    // Only editing commands write back to the grid. UpdateCellValue runs even when
                    // OnProcessCommand returned Cancelled for a second decimal point, in which
                    // case the unchanged entry is written again.
                    if (command.Command == OpsCommandType.AsciiData || 
                            command.Command == OpsCommandType.Backspace || 
                            command.Command == OpsCommandType.ClearKey)
                    {
                        UpdateCellValue();
                    }
                    return retVal;
            }

            return CommandResult.Success;
        }

        private void ProcessDataGridCellSelected(OpsCommand command)
        {
            int selectedRowIndex = 0, selectedColumnIndex = 0;

            // Cache the current settig
            SetupPreviousCell();

            // Arguments must contain a "row,column" pair. A part that does not parse falls back to
            // the first row or the first editable column. For example, "2,5" selects row 2, column
            // 5 (spoilage). The column is not limited to 3 to 7.
            SelectedRowIndex = int.TryParse(command.Arguments.Split(',')[0], out selectedRowIndex) ? selectedRowIndex : FirstRowIndex;
            SelectedColumnIndex = int.TryParse(command.Arguments.Split(',')[1], out selectedColumnIndex) ? selectedColumnIndex : FirstEditableColumnIndex;

            CellChange();
        }

        protected override CommandResult OnProcessCommand(OpsCommand command)
        {
            // Rejects a second decimal point. For example, with "1.5" in the entry area, typing
            // "." returns Cancelled.
            if (command.Command == OpsCommandType.AsciiData && 
                command.Text == "." && 
                EntryArea.Contains('.'))
            {
                return CommandResult.Cancelled;
            }
            return base.OnProcessCommand(command);
        }

        private void ProcessLastPage(OpsCommand command)
        {
            // Every page move lands on row 0 in the first editable column.
            Items.CurrentPage = Items.PageCount;
            SelectedColumnIndex = FirstEditableColumnIndex;
            SelectedRowIndex = FirstRowIndex;
            PageChange();
        }

        private void ProcessFirstPage(OpsCommand command)
        {
            Items.CurrentPage = 1;
            SelectedColumnIndex = FirstEditableColumnIndex;
            SelectedRowIndex = FirstRowIndex;
            PageChange();
        }

        private void ProcessPreviousPage(OpsCommand command)
        {
            // PreviousPage returns false when no earlier page exists, and then the selection and
            // entry area are left unchanged.
            if (Items.PreviousPage())
            {
                SelectedColumnIndex = FirstEditableColumnIndex;
                SelectedRowIndex = FirstRowIndex;
                PageChange();
            }
        }

        private void ProcessNextPage(OpsCommand command)
        {
            if (Items.NextPage())
            {
                SelectedColumnIndex = FirstEditableColumnIndex;
                SelectedRowIndex = FirstRowIndex;
                PageChange();
            }
        }

        private void ProcessUp(OpsCommand command)
        {
            SetupPreviousCell();

            // At the top row, Up moves to the last row of the previous page. On the first page the
            // row stays put and CellChange just reloads the same cell. The column never changes.
            if (PreviousRowIndex == FirstRowIndex)
            {
                if (Items.PreviousPage())
                {
                    SelectedRowIndex = LastRowIndex();
                    PageChange();
                    return;
                }
            }
            else
            {
                SelectedRowIndex = PreviousRowIndex - 1;
            }

            CellChange();
        }

        private void ProcessDown(OpsCommand command)
        {
            SetupPreviousCell();

            // At the last row, Down turns to the next page's top row and also resets
            // PreviousRowIndex to it. With no next page the cell is only reloaded.
            if (PreviousRowIndex == LastRowIndex())
            {
                if (Items.NextPage())
                {
                    SelectedRowIndex = FirstRowIndex;
                    PreviousRowIndex = FirstRowIndex;
                    PageChange();
                    return;
                }
            }
            else
            {
                SelectedRowIndex = PreviousRowIndex + 1;
            }

            CellChange();
        }

        private void ProcessLeft(OpsCommand command)
        {
            SetupPreviousCell();

            // Left wraps from column 3 to column 7 of the row above, or of the last row of the
            // previous page. For example, row 2 column 3 becomes row 1 column 7.
            if (PreviousColumnIndex == FirstEditableColumnIndex)
            {
                if (PreviousRowIndex == FirstRowIndex)
                {
                    if (Items.PreviousPage())
                    {
                        SelectedRowIndex = LastRowIndex();
                        SelectedColumnIndex = LastEditableColumnIndex;
                        PageChange();
                        return;
                    }
                }
                else
                {
                    SelectedRowIndex = PreviousRowIndex - 1;
                    SelectedColumnIndex = LastEditableColumnIndex;
                }
            }
            else
            {
                SelectedColumnIndex = PreviousColumnIndex - 1;
            }

            CellChange();
        }

        private void ProcessRight(OpsCommand command)
        {
            SetupPreviousCell();

            // Right wraps from column 7 to column 3 of the next row, or of the first row of the
            // next page. At the very last cell it only reloads.
            if (PreviousColumnIndex == LastEditableColumnIndex)
            {
                if (PreviousRowIndex == LastRowIndex())
                {
                    if (Items.NextPage())
                    {
                        SelectedRowIndex = FirstRowIndex;
                        SelectedColumnIndex = FirstEditableColumnIndex;
                        PreviousRowIndex = SelectedRowIndex;
                        PageChange();
                        return;
                    }
                }
                else
                {
                    SelectedRowIndex = PreviousRowIndex + 1;
                    SelectedColumnIndex = FirstEditableColumnIndex;
                }
            }
            else
            {
                SelectedColumnIndex = PreviousColumnIndex + 1;
            }

            CellChange();
        }

        private int LastRowIndex()
        {
            // Counts only non-null entries, so an empty collection gives -1.
            return Items.Where(t => t != null).Count() - 1;
        }

        private void SetupPreviousCell()
        {
            PreviousRowIndex = SelectedRowIndex;
            PreviousColumnIndex = SelectedColumnIndex;
        }

        private void UpdateCellValue()
        {
            // If the entry area does not parse, for example after a clear, the value stays 0 and 0
            // is written into the cell.
            decimal value = default(decimal);
            if (decimal.TryParse(EntryArea, out value))
            {
                // Rounds to four decimal places. For example, 1.234567 becomes 1.2346.
                value = Math.Round(value, 4);
            }

            int Index = 0;

            foreach (SVStandSheetItem item in Items)
            {
                // Walks to the selected position. If the row is past the end, the loop finishes
                // without writing anything.
                if (Index != SelectedRowIndex)
                {
                    Index++;
                    continue;
                }

                if (item == null)
                {
                    break;
                }

                // A column outside 3 to 7 writes nothing, but both notifications below are still
                // raised.
                switch (SelectedColumnIndex)
                {
                    case 3:
                        item.StartCount = value;
                        break;
                    case 4:
                        item.Returns = value;
                        break;
                    case 5:
                        item.Spoilage = value;
                        break;
                    case 6:
                        item.Gratis = value;
                        break;
                    case 7:
                        item.EndCount = value;
                        break;
                    default:
                        break;
                }
                OnPropertyChanged("StandSheetEntries");
                OnPropertyChanged("EntryArea");
                break;
            }
        }

        /// <summary>
        /// Reads the selected cell into the entry area. A missing or null row, or a non-editable
        /// column, shows 0. decimal.ToString keeps the stored scale, so 1.50 shows as "1.50".
        /// </summary>
        private void CellChange()
        {
            int Index = 0;
            decimal displayValue = default(decimal);

            foreach (SVStandSheetItem item in Items)
            {
                if (Index != SelectedRowIndex)
                {
                    Index++;
                    continue;
                }

                if (item == null)
                {
                    break;
                }

                switch (SelectedColumnIndex)
                {
                    case 3:
                        displayValue = item.StartCount;
                        break;
                    case 4:
                        displayValue = item.Returns;
                        break;
                    case 5:
                        displayValue = item.Spoilage;
                        break;
                    case 6:
                        displayValue = item.Gratis;
                        break;
                    case 7:
                        displayValue = item.EndCount;
                        break;
                    default:
                        break;
                }
                break;
            }

            // StuffBuffer replaces the entry contents, so typing after a move edits the loaded
            // value, not a blank field.
            StuffBuffer(displayValue.ToString());
            OnPropertyChanged("EntryArea");
            OnPropertyChanged("SelectedRowIndex");
            OnPropertyChanged("SelectedColumnIndex");
            OnPropertyChanged("PreviousRowIndex");
            OnPropertyChanged("PreviousColumnIndex");
            OnPropertyChanged("StandSheetEntries");
        }

        /// <summary>
        /// Runs after a page turn. It reloads the cell, then tells the view to re-read the previous
        /// and next page button styles.
        /// </summary>
        private void PageChange()
        {
            CellChange();
            OnPropertyChanged("PreviousPageDisabledButtonStyle");
            OnPropertyChanged("PreviousPageButtonStyle");
            OnPropertyChanged("NextPageDisabledButtonStyle");
            OnPropertyChanged("NextPageButtonStyle");            
        }

    }

}
