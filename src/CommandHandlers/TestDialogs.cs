/*
 * Provides a developer command that opens the application's dialogs one at a time with sample
 * data, so each can be checked on screen. Each run rebuilds a sorted table from dialog name to a
 * private test method. The command text picks one of three modes: prompt for a single name, write
 * every name to a text file, or loop on a menu of all names. In the menu loop, the bool each test
 * method returns decides whether the menu is shown again, so a test that returns false ends the
 * session.
 */
using System;
using System.Collections.Generic;

using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.SIM.Input;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    #region Classes
    /// <summary>
    /// Command handler whose single entry point, RunCommand, sends control to the Test methods
    /// below by dialog name. Every test builds a request object, fills it with fixed strings or
    /// rows read from the data store, and passes it to the OP helper, which displays it.
    /// </summary>
    internal class TestDialogs : CommandHandlerBase
    {

        #region Protected Operations


        /// <summary>
        /// This override and the next return true in every case, so neither a signed-in employee
        /// nor an open transaction is required. The tests that need employees, checks or tables
        /// read them from the data store or the current context themselves.
        /// </summary>
        protected override bool AllowedWithNoEmployee() { return true; }
        protected override bool AllowedWithNoTransaction() { return true; }

        #endregion
        #region Private Operations

        /// <summary>
        /// Builds the name-to-test table that RunDialogByName, the menu and the list file all read.
        /// It must run before any of them, which is why RunCommand calls it first.
        /// </summary>
        private void CreateMap()
        {
            // A new SortedDictionary on every call, so a second run of the command does not hit
            // Add's duplicate-key exception. Its key order is the default string order rather than
            // the order of the Add calls. For example, SysKbdDialog and StandSheetDialog are added
            // last but still appear in sorted position in the menu and the file.
            _DelMap = new SortedDictionary<string, TestDialogDelegate>();

            // Each key must be unique, because a repeated name makes Add throw and stops the
            // command before anything is shown. The key is also the exact text a user must type at
            // the "$ask$" prompt.
            _DelMap.Add("ActiveSeatingSectionLayoutDialog", TestOpsTMSSectionLayoutDialog);
            _DelMap.Add("AlphaEntryDialog", TestAlpha);
            _DelMap.Add("AlphaEntryNotesDialog", TestAlphaEntryNotesDialog);
            _DelMap.Add("ApplyDepositDialog", TestApplyDepositDialog);
            _DelMap.Add("AskYesNoCancelDialog", TestQuestionYesNoCancel);
            _DelMap.Add("AskYesNoDialog", TestQuestion);
            _DelMap.Add("AskYesNoSendNowCancelDialog", TestQuestionYesNoSendNowCancel);
            _DelMap.Add("AssignEmployeeSectionDialog", TestAssignEmployeeSectionDialog);
            _DelMap.Add("AssignEmployeeTableDialog", TestAssignEmployeeTableDialog);
            _DelMap.Add("AssignSectionDialog", TestAssignSectionDialog);
            _DelMap.Add("AutoComboDialog", TestAutoCombo);
            _DelMap.Add("Calendar", TestCalendar);
            _DelMap.Add("CardEntryDialog", TestCardEntry);
            _DelMap.Add("CashDrawerClosureDetectionDialog", TestCashDrawerClosureDetection);
            _DelMap.Add("ChangeDueDialog", TestChangeDue);
            _DelMap.Add("CheckConfirmationDialog", TestCheckConfirmation);
            _DelMap.Add("CheckDetailSelectionDialog", TestCheckDetailSelection);
            _DelMap.Add("CheckDialog", TestCheckRequest);
            _DelMap.Add("CheckPreviewDialog", TestCheckPreview);
            _DelMap.Add("ComboSelectionDialog", TestComboSelection);
            _DelMap.Add("CurrencyConversionDialog", TestCurrencyConversion);
            _DelMap.Add("DateDialog", TestDateDialog);
            _DelMap.Add("EditEmployeePinDialog", TestEditEmployeePin);
            _DelMap.Add("EncryptCardEntryDialog", TestEncCardDialog);
            _DelMap.Add("ErrorDialog", TestShowError);
            _DelMap.Add("ExceptionDialog", TestException);
            _DelMap.Add("KeyboardEntryDialog", TestKeyboardEntry);
            _DelMap.Add("LegendAreaDialog", TestLegendAreaDialog);
            _DelMap.Add("LockUnlockDialog", TestLockUnlockDialog);
            _DelMap.Add("MessageDialog", TestShowMessage);
            _DelMap.Add("MoveTableDialog", TestMoveTableDialog);
            _DelMap.Add("MultipleSelectionDialog", TestMultipleSelection);
            _DelMap.Add("NumericEntryDialog", TestNumeric);
            _DelMap.Add("PopupAlphaNumericEntryDialog", TestPopupAlpha);
            _DelMap.Add("PopupNumericEntryDialog", TestPopupNumeric);
            _DelMap.Add("ProgressDialog", TestProgress);
            _DelMap.Add("QuickSeatDialog", TestQuickSeatDialog);
            _DelMap.Add("ReservationDialog", TestReservationDialog);
            _DelMap.Add("SearchDialog", TestSearch);
            _DelMap.Add("SelectCashierDialog", TestSelectCashier);
            _DelMap.Add("SelectEmployeeDialog", TestSelectEmployee);
            _DelMap.Add("SelectEmployeeIdDialog", TestSelectEmployeeId);
            _DelMap.Add("SelectEmployeeOkCancelDialog", TestSelectEmployeeOkCancel);
            _DelMap.Add("SelectIncEmployeeShiftDialog", TestSelectIncEmployeeShift);
            _DelMap.Add("SelectionDialog", TestSelection);
            _DelMap.Add("SelectOrderDeviceDialog", TestOrderDevice);
            _DelMap.Add("ServerUnAvailabilityDialog", TestServerUnAvailabilityDialog);
            _DelMap.Add("SimExceptionDialog", TestSimExcept);
            _DelMap.Add("SimInputDialog", TestSimInput);
            _DelMap.Add("SimSystemDialog", TestSimSystem);
            _DelMap.Add("StatusDialog", TestStatus);
            _DelMap.Add("SummaryAreaDialog", TestSummaryAreaDialog);
            _DelMap.Add("SystemInformationDialog", TestSysInfo);
            _DelMap.Add("TeamMemberDialog", TestTeamMemberDialog);
            _DelMap.Add("TeamServiceMainDialog", TestTeamServiceMainDialog);
            _DelMap.Add("TextDialog", TestShowText);
            _DelMap.Add("TimeDialog", TestTimeDialog);
            _DelMap.Add("ToggleEmployeeTraining", TestToggleEmployeeTraining);
            _DelMap.Add("UnassignSectionDialog", TestUnassignSectionDialog);
            _DelMap.Add("UnassignTableDialog", TestUnassignTableDialog);
            _DelMap.Add("UpdateTableDialog", TestUpdateTableDialog);
            _DelMap.Add("WaitListDialog", TestWaitListDialog);
            _DelMap.Add("WaitQuoteDialog", TestWaitQuoteDialog);
 			_DelMap.Add("SysKbdDialog", TestSysKbdDialog);
            _DelMap.Add("StandSheetDialog", TestStandSheetDialog);
        }

        /// <summary>
        /// Applies no extra condition of its own: every call reports Success, so the command is
        /// never refused here.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// Chooses the mode from the initiating command's text. The two exact values "$ask$" and
        /// "$createlist$" select the special modes, and any other text, including an empty one,
        /// starts the menu loop. Every path returns Success, even when the chosen dialog is
        /// cancelled or no test exists for it.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            // The map is rebuilt before any branch, because all three modes read _DelMap.
            CreateMap();

            if (InitiatingCommand.Text == "$ask$")
            {
                // A null entry skips the lookup, so cancelling the prompt opens nothing. The bool
                // from RunDialogByName is discarded here, since there is no loop to end in this
                // mode.
                string entry = OP.OpsContext.RequestAlphaEntry("Enter dialog name", String.Empty);

                if (entry != null)
                {
                    RunDialogByName(entry);
                }
            }
            else if (InitiatingCommand.Text == "$createlist$")
            {
                // Writes one name per line in the dictionary's sorted order. With the 65 names
                // added in CreateMap, the file has 65 lines.
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                foreach (string dialogName in _DelMap.Keys)
                {
                    builder.AppendLine(dialogName);
                }
                string fileName = "TestDialogs.txt";
                Elmetor.PosCore.Common.Classes.CF.WriteAllText(fileName, builder.ToString());
                OP.OpsContext.ShowMessage(String.Format("Dialog names written to {0}", fileName));
            }
            else
            {
                // Any command text other than the two special values ends up here.
                Test();
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Repeats the selection menu until DisplayDialogSelections clears the flag, then shows a
        /// closing message. The flag is cleared when the menu is cancelled or when a test returns
        /// false.
        /// </summary>
        private void Test()
        {
            bool displayDialogSelections = true;

            while (displayDialogSelections)
            {
                DisplayDialogSelections(ref displayDialogSelections);
            }

            OP.ShowMessage("This concludes the \"Test Dialogs\" function.");
        }


        /// <summary>
        /// Builds a fresh selection list on each pass and writes the loop's continue flag through
        /// the ref parameter. A cancelled menu sets it to false; otherwise it takes the chosen
        /// test's result.
        /// </summary>
        private void DisplayDialogSelections(ref bool booleanFlag)
        {
            SelectionRequest req = new SelectionRequest();
            req.Init("Test Dialogs", "Select a dialog to display.");

            // Entries are numbered from 1 in sorted key order, so the first sorted name is entry 1
            // and the last of 65 is entry 65.
            int i = 1;
            foreach (string name in _DelMap.Keys)
            {
                // The dialog name doubles as the display text, which is what lets the selected
                // entry's Name be mapped back to a test.
                req.Add(i++, new FixedString(name));
            }

            if (OP.RunRequest(req))
            {
                booleanFlag = DisplaySelectedDialog(req, req.SelectedEntry.Name);
            }
            else
            {
                booleanFlag = false;
            }
        }


        /// <summary>
        /// Turns the selected entry's name back into a plain string for the lookup. This relies on
        /// the string form of the FixedString matching the key; if it does not, the user gets the
        /// "please implement" message instead of a dialog. The req parameter is not used.
        /// </summary>
        private bool DisplaySelectedDialog(SelectionRequest req, ITranslatableString dialogName)
        {
            string strFormMoniker = dialogName.ToString();

            return RunDialogByName(strFormMoniker);
        }

        /// <summary>
        /// The lookup needs an exact key match under the dictionary's default comparer. For
        /// example, "alphaentrydialog" typed at the "$ask$" prompt does not find "AlphaEntryDialog"
        /// and falls through to the message.
        /// </summary>
        private bool RunDialogByName(String name)
        {
            if (_DelMap.ContainsKey(name))
            {
                return _DelMap[name]();
            }

            return ShowPleaseImplementMessage();
        }

        /// <summary>
        /// Returns true so that an unknown name keeps the menu loop running instead of ending it.
        /// </summary>
        private bool ShowPleaseImplementMessage()
        {
            OP.ShowMessage("Please Implement a Test for this Dialog in TestDialog.cs");
            return true;
        }

        /// <summary>
        /// Throws and immediately catches the exception so it carries a real stack trace when
        /// handed to the exception dialog. The message comes from a default
        /// NotImplementedException.
        /// </summary>
        private bool TestException()
        {
            try
            {
                throw new Exception(new NotImplementedException().Message);
            }
            catch (Exception ex)
            {
                OP.ShowException("Exception Dialog.", ex);
            }

            return true;
        }

        /// <summary>
        /// Same throw-and-catch pattern as TestException, but the caught exception is shown through
        /// the SIM exception request instead.
        /// </summary>
        private bool TestSimExcept()
        {
            try
            {
                throw new Exception(new NotImplementedException().Message);
            }
            catch (Exception ex)
            {
                OpsSimExceptionRequest req = new OpsSimExceptionRequest();

                req.TranslatableTitle = new FixedString("SIM Exception");
                req.Details = "This is a test of the SIM Exception Dialog";
                req.Exception = ex;
                // StackTrace is only filled in once the exception has actually been thrown, which
                // is why it is read inside the catch.
                req.StackTrace = ex.StackTrace;

                OP.RunRequest(req);
            }

            return true;
        }

        /// <summary>
        /// Requests a 3-row by 4-column grid for both the normal and the TS size, with magnetic
        /// card input, prompt and display grid turned on. The RunRequest result is passed back to
        /// the loop.
        /// </summary>
        private bool TestSimInput()
        {
            OpsSimInputRequest req = new OpsSimInputRequest();

            req.TranslatableTitle = new FixedString("Test SIM Input");
            req.TranslatablePrompt = new FixedString("SIM System Prompt");
            req.Rows = 3;
            req.Columns = 4;
            req.TSRows = 3;
            req.TSColumns = 4;
            req.SimCommand = SimCommandType.WindowInput;
            req.AllowMagCard = true;
            req.ShowPrompt = true;
            req.ShowDisplayGrid = true;

            return OP.RunRequest(req);
        }

        /// <summary>
        /// Opens no dialog and returns true, so choosing this entry just redisplays the menu.
        /// </summary>
        private bool TestSimSystem()
        {
            return true;
        }

        private bool TestShowError()
        {
            OP.ShowError("Error dialog test: this is an error dialog.");
            return true;
        }


        private bool TestShowMessage()
        {
            OP.ShowMessage("Message dialog test: this is a message.");
            return true;
        }

        /// <summary>
        /// Returns the answer from AskQuestion, so a false answer ends the menu loop.
        /// </summary>
        private bool TestQuestion()
        {
            return OP.AskQuestion("Ask question dialog: this is the prompt.");
        }

        /// <summary>
        /// The answer to the three-way question is ignored, and true is returned whatever button is
        /// pressed.
        /// </summary>
        private bool TestQuestionYesNoCancel()
        {
            OP.AskYesNoCancelQuestion(new FixedString("QuestionYesNoCancel dialog: this is the prompt.") as ITranslatableString);
            return true;
        }

        private bool TestQuestionYesNoSendNowCancel()
        {
            OP.AskYesNoSendNowCancelQuestion(new FixedString("QuestionYesNoSendNowCancel dialog: this is the prompt.") as ITranslatableString, new FixedString("Change question") as ITranslatableString, false);
            return true;
        }

        /// <summary>
        /// Opens the drawer-closure request for drawer 1, waits 2000 ms on the calling thread, then
        /// calls EndAsyncRequest. The dialog is therefore closed after about two seconds whatever
        /// happens to the drawer. Any exception along the way is shown in the exception dialog, and
        /// the test still returns true.
        /// </summary>
        private bool TestCashDrawerClosureDetection()
        {
            try
            {
                OpsCashDrawerClosureDetectionRequest req = new OpsCashDrawerClosureDetectionRequest();
                req.CashDrawerNumber = 1;
                req.CloseDrawerPrompt = "Close Cash Drawer";

                OP.RunRequest(req);

                System.Threading.Thread.Sleep(2000);

                OP.ApplicationContext.EndAsyncRequest();
            }
            catch (Exception ex)
            {
                OP.ShowException("Test Cash Drawer Closure Dialog", ex);
            }

            return true;
        }

        /// <summary>
        /// Fills each field with a literal naming that field, so a display mix-up between fields is
        /// easy to see. The dialog's result is ignored.
        /// </summary>
        private bool TestAutoCombo()
        {
            OpsAutoComboRequest request = new OpsAutoComboRequest();
            request.SavingsAmount = "SavingsAmount";
            request.Yes = true;
            request.ComboMealNameAndPrice = new ListItems("ComboMealName", "ComboMealAmount");
            request.TranslatableTitle = new FixedString("AutoCombo dialog: this is the title.");
            request.TranslatablePrompt = new FixedString("AutoCombo dialog: this is the prompt.");

            OP.RunRequest(request);
            return true;
        }

        private bool TestComboSelection()
        {
            OpsComboSelectionRequest request = new OpsComboSelectionRequest();
            request.TranslatableTitle = new FixedString("ComboSelection dialog: this is the title.");
            request.TranslatablePrompt = new FixedString("ComboSelection dialog: this is the prompt.");
            request.TranslatableMenuItemHeader = new FixedString("ComboSelection MenuItemHeader");


            OP.RunRequest(request);
            return true;
        }

        private bool TestCurrencyConversion()
        {
            OpsCurrencyConversionRequest request = new OpsCurrencyConversionRequest();
            request.TranslatableTitle = new FixedString("CurrencyConversion dialog: this is the title.");
            request.TranslatablePrompt = new FixedString("CurrencyConversion dialog: this is the prompt.");
            request.TranslatableBaseCurrencyName = new FixedString("");
            request.TranslatableForeignCurrencyName = new FixedString("");
            request.ForeignAmountString = "";
            request.BaseAmountString = "";

            OP.RunRequest(request);
            return true;
        }

        /// <summary>
        /// NumericRequest and AlphaRequest use the simple Init(title, prompt) form. Their
        /// RunRequest result goes back to the loop, so a false result from these dialogs ends the
        /// menu.
        /// </summary>
        private bool TestNumeric()
        {
            NumericRequest request = new NumericRequest();
            request.Init("Numeric title", "Numeric dialog: this is the prompt.");

            return OP.RunRequest(request);
        }

        private bool TestAlpha()
        {
            AlphaRequest request = new AlphaRequest();
            request.Init("Alpha title", "Alpha prompt dialog: this is the prompt.");

            return OP.RunRequest(request);
        }

        /// <summary>
        /// Seven UIData entries with null first arguments supply the heading and the six button
        /// captions in the order listed. Handheld terminals get a different dialog name with the
        /// same data.
        /// </summary>
        private bool TestCardEntry()
        {
            CustomRequest request = new CustomRequest();

            request.Title = new FixedString("Test Card Entry");
            request.Prompt = new FixedString("Card Entry Prompt");

            UIData[] data = new UIData[] { new UIData(null, "Enter Card Information"),
                                           new UIData(null, "Up"),
                                           new UIData(null, "Down"),
                                           new UIData(null, "OK"),
                                           new UIData(null, "Clear"),
                                           new UIData(null, "Cancel"),
                                           new UIData(null, "Backspace"),};

            string dialogName = "CardEntryDialog";
            if (OP.IsHandheldTerminal)
            {
                dialogName = "HHTDialogs.HHTCardEntryDialog";
            }

            request.Init(dialogName,
                         data,
                         null,    // object o
                         "",      // CFD
                         "");     // Path

            OP.RunRequest(request);
            return true;
        }

        private bool TestEncCardDialog()
        {
            CustomRequest request = new CustomRequest();

            request.Title = new FixedString("Test Encypted Card Entry");
            request.Prompt = new FixedString("Encrypted Card Entry Prompt");

            // The string array supplies the value for the {0} placeholder in the caption text.
            UIData[] data = new UIData[] { new UIData("CardEntryTitle", "Enter {0} Card Information", new string[] { "Credit" }) };

            // Unlike TestCardEntry, this passes a non-null object and "EntryArea" in the two slots
            // that TestCardEntry leaves as null and an empty string.
            request.Init("EncCardEntryDialog", data, new object(), "EntryArea", "");

            OP.RunRequest(request);
            return true;
        }

        /// <summary>
        /// Uses OpsCommandType.None and false for the last two constructor arguments. The button
        /// caption is the ops text looked up by EDialogIds.TaxInc.
        /// </summary>
        private bool TestCheckDetailSelection()
        {
            OpCheckDetailSelectionRequest req = new OpCheckDetailSelectionRequest(new FixedString("Test check detail selection") as ITranslatableString,
                                                                             new FixedString("Check Detail Selection Prompt") as ITranslatableString,
                                                                             OpsCommandType.None, false);
            req.ButtonText = OP.GetOpsText(EDialogIds.TaxInc);

            OP.RunRequest(req);
            return true;
        }


        /// <summary>
        /// Passes the text source, one title id, seven prompt ids and the base currency's decimal
        /// places from CS. The order of the ids must match the Init parameters.
        /// </summary>
        private bool TestChangeDue()
        {
            Elmetor.Ops.Input.ChangeDueRequest req = new Elmetor.Ops.Input.ChangeDueRequest();

            req.Init(OP.Text,
                     ETitlesIds.ChangeDue,
                     EPromptsIds.ChangeDue,
                     EPromptsIds.DueFrom,
                     EPromptsIds.Tendered,
                     EPromptsIds.Change,
                     EPromptsIds.Amount,
                     EPromptsIds.BaseCurrency,
                     EPromptsIds.ForeignCurrency,
                     CS.BaseCurrencyDp);

            OP.RunRequest(req);

            return true;
        }

        private bool TestKeyboardEntry()
        {
            Elmetor.Ops.Input.KeyboardRequest request = new Elmetor.Ops.Input.KeyboardRequest();

            request.Title = new FixedString("Test Keyboard Entry");
            request.Prompt = new FixedString("Keyboard Entry Prompt");

            return OP.RunRequest(request);
        }


        /// <summary>
        /// Five fixed entries numbered 1 through 5 in the order they are added.
        /// </summary>
        private bool TestSelection()
        {
            Elmetor.Ops.Input.SelectionRequest req = new Elmetor.Ops.Input.SelectionRequest();
            req.Init("Selection Request Title", "Select request prompt.");

            int i = 1;
            req.Add(i++, new FixedString("All"));
            req.Add(i++, new FixedString("Job Code"));
            req.Add(i++, new FixedString("Employee Summary"));
            req.Add(i++, new FixedString("Employee Detail"));
            req.Add(i++, new FixedString("Clock In Status"));

            return OP.RunRequest(req);
        }


        /// <summary>
        /// Shows the context's current check list. An empty list makes the test return true
        /// regardless of the dialog result, so an empty list never ends the menu; otherwise the
        /// dialog's result is returned.
        /// </summary>
        private bool TestCheckRequest()
        {
            OpsCheckRequest req = new OpsCheckRequest(OP.Text);

            req.CheckList = OP.OpsContext.CheckSummaryDataList;

            bool result = OP.RunRequest(req);

            if (req.CheckList.Count == 0)
            {
                return true;
            }
            return result;
        }

        /// <summary>
        /// Needs at least one check in the context and confirms only the first one. With no checks
        /// it asks whether to continue, and a false answer ends the loop.
        /// </summary>
        private bool TestCheckConfirmation()
        {
            if (OP.OpsContext.CheckSummaryDataList.Count > 0)
            {
                OpsCheckConfirmationRequest req = new OpsCheckConfirmationRequest(ETitlesIds.CheckConfirmation,
                                                                              OP.Text,
                                                                              OP.OpsContext.CheckSummaryDataList[0]);
                return OP.RunRequest(req);
            }
            else
            {
                return OP.AskQuestion("Check confirmation dialog error: there are no checks available. Continue?");
            }
        }


        /// <summary>
        /// The first bar runs 10 steps of 200 ms, about two seconds, with the step number passed as
        /// the position. For example, step 4 is reported as "Updating step 4" with value 4. The
        /// second call passes 0 for the last argument and, going by its title, shows no bar. It is
        /// held open for 2000 ms before being ended.
        /// </summary>
        private bool TestProgress()
        {
            object progressHandle = OP.ApplicationContext.StartProgress("Test Progress", "One moment please...", 10);
            for (int i = 1; i <= 10; i++)
            {
                OP.ApplicationContext.UpdateProgress(progressHandle, "Updating step " + i, i);
                System.Threading.Thread.Sleep(200);
            }
            OP.ApplicationContext.EndProgress(progressHandle);

            progressHandle = OP.ApplicationContext.StartProgress("Test Progress: hide bar", "One moment please...", 0);

            // add a little pause for demo purposes
            System.Threading.Thread.Sleep(2000);

            OP.ApplicationContext.EndProgress(progressHandle);

            return true;
        }

        /// <summary>
        /// Same 10-step, 200 ms loop as TestProgress, but with an empty title, 0 for the third
        /// argument, an extra 30.0 argument, and updates that carry text without a step value.
        /// </summary>
        private bool TestStatus()
        {
            object progressHandle = OP.ApplicationContext.StartProgress("", "One moment please...", 0, 30.0);
            for (int i = 1; i <= 10; i++)
            {
                OP.ApplicationContext.UpdateProgress(progressHandle, "Updating step " + i);
                System.Threading.Thread.Sleep(200);
            }
            OP.ApplicationContext.EndProgress(progressHandle);

            return true;
        }

        private bool TestShowText()
        {
            OP.ShowTextList("Text Request", new string[] { "Item 1", "Item 2", "Item 3" });
            return true;
        }

        private bool TestSysInfo()
        {
            OP.ShowSystemInformation();
            return true;
        }


        /// <summary>
        /// Needs at least one employee, because index 0 of the returned list is read without a
        /// count check and an empty list throws. The first employee is tied to the workstation's
        /// revenue centers, and a fixed four-digit value is placed into the request's input buffer
        /// before display.
        /// </summary>
        private bool TestEditEmployeePin()
        {
            EmployeeInfo empInfo = new EmployeeInfo(DS.ReadAllEmployees()[0], OP);
            empInfo.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);

            OpsEditEmpPinRequest req = new OpsEditEmpPinRequest(OP.Text);
            string pin = "0110";
            req.StuffBuffer(ref pin);

            req.Employee = empInfo;

            return OP.RunRequest(req);
        }

        /// <summary>
        /// The loop runs while i &lt; 100, so the list holds 99 entries, "Entry 1" through "Entry
        /// 99", with matching keys 1 to 99.
        /// </summary>
        private bool TestSearch()
        {
            SearchRequest request = new SearchRequest();

            request.Init("Search Request", "Search request prompt");

            for (int i = 1; i < 100; i++)
            {
                request.Add(i, new FixedString("Entry " + i));
            }
            return OP.RunRequest(request);
        }

        /// <summary>
        /// Copies the context's checks into a new CheckSummaryList, because the preview request is
        /// built from that list type. An empty context gives an empty preview.
        /// </summary>
        private bool TestCheckPreview()
        {
            CheckSummaryList checkList = new CheckSummaryList();
            foreach (CheckSummaryData checkData in OP.OpsContext.CheckSummaryDataList)
            {
                checkList.Add(checkData);
            }

            OpsCheckPreviewDialogRequest request = new OpsCheckPreviewDialogRequest(checkList);

            return OP.RunRequest(request);
        }

        /// <summary>
        /// Builds 15 labels: the first, at i == 0, is the bare "240", and the rest run from "240/1"
        /// to "240/14".
        /// </summary>
        private bool TestMultipleSelection()
        {
            List<String> checks = new List<String>();

            for (int i = 0; i < 15; i++)
            {
                if (i == 0)
                {
                    checks.Add("240");
                }
                else
                {
                    checks.Add("240/" + i);
                }
            }

            OpsMultipleSelectionDialogRequest request = new OpsMultipleSelectionDialogRequest(checks);
            // Headings for the two panes come from the split-check text ids Selected and
            // Available.
            request.InitTransText(OP.Text, ESplitCheckIds.Selected, ESplitCheckIds.Available);

            return OP.RunRequest(request);
        }

        private bool TestPopupNumeric()
        {
            OpsPopupNumericEntryRequest request = new OpsPopupNumericEntryRequest(false);

            request.TranslatableTitle = new FixedString("Test Popup Numeric Dialog");
            request.TranslatablePrompt = new FixedString("Popup Numeric Prompt");

            return OP.RunRequest(request);
        }

        private bool TestPopupAlpha()
        {
            // The caps-lock start state is read from the current check session's revenue center
            // format settings.
            OpsPopupAlphaNumericEntryRequest request = new OpsPopupAlphaNumericEntryRequest(OpsProcessor.CheckSession.RvcParm.Format.EnableCapsLockOnStart);

            request.TranslatableTitle = new FixedString("Test Popup Alpha Dialog");
            request.TranslatablePrompt = new FixedString("Popup Alpha Prompt");

            return OP.RunRequest(request);
        }

        /// <summary>
        /// Fills the order device list across all revenue centers, then displays it. Returning
        /// false when the revenue center list is null ends the menu loop; otherwise the test
        /// returns true whatever the dialog result.
        /// </summary>
        private bool TestOrderDevice()
        {
            OpsOrderDeviceRequest request = new OpsOrderDeviceRequest(OP.Text, OP.CurrentLangId);

            request.OrderDeviceList.PopulateRevenueCenters(OP);
            // Clear runs after PopulateRevenueCenters, and the null check below still tests
            // OrderDeviceRevenueCenters after it.
            request.OrderDeviceList.Clear();

            if (request.OrderDeviceList.OrderDeviceRevenueCenters == null)
            {
                return false;
            }

            foreach (OrderDeviceRevenueCenter revCtr in request.OrderDeviceList.OrderDeviceRevenueCenters)
            {
                // The filter is set to the center whose id matches the workstation's current
                // revenue center. If none matches, the filter is left unset.
                if (revCtr.RevenueCenterID == (int)OP.CurrentWsRvcId)
                {
                    request.OrderDeviceList.Filter.RevenueCenter = revCtr;
                }

                List<DbOrderDevice> odList = DS.ReadOrderDeviceList(revCtr.RevenueCenterID);

                if (odList != null)
                {
                    // Devices whose header is blank in the current language are skipped, but the
                    // number passed is still the 1-based position in the database list. For
                    // example, if index 0 is blank, the first device added is numbered 2.
                    for (int i = 0; i < odList.Count; ++i)
                    {
                        DbOrderDevice odDbRec = odList[i];

                        if (StringUtils.IsBlank(odDbRec.Header.GetText(OP.CurrentLangId)) == false)
                        {
                            OrderDeviceInfo orderDeviceInfo = new OrderDeviceInfo(i + 1, odDbRec, DS, OP);

                            request.OrderDeviceList.Add(orderDeviceInfo);
                        }
                    }
                }
            }

            OP.RunRequest(request);

            return true;
        }

        /// <summary>
        /// Shared body for the four employee-picking tests: each builds its own request type and
        /// passes it in here. Every employee from the data store is added with the workstation's
        /// revenue centers, sorted by last name, and run through the logger overload. The result is
        /// always true.
        /// </summary>
        private bool TestSelectEmployee(OpsEmployeeRequest request)
        {
            CLogger startUpLog = new CLogger("test");

            request.EmployeeList.PopulateRevenueCenters(OP);

            List<DbEmployee> employeeList = DS.ReadAllEmployees();
            for (int i = 0; i < employeeList.Count; ++i)
            {
                EmployeeInfo employeeInfo = new EmployeeInfo(employeeList[i], OP);
                employeeInfo.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);

                request.EmployeeList.Add(employeeInfo);
            }

            request.EmployeeList.SortOrder = EmployeeInfoListSortOrder.LastName;

            OP.RunRequest(startUpLog, request);

            return true;
        }

        private bool TestSelectEmployee()
        {
            OpsEmployeeRequest request = new OpsEmployeeRequest(OP.Text);

            return TestSelectEmployee(request);
        }

        private bool TestSelectEmployeeId()
        {
            OpsEmployeeIdRequest request = new OpsEmployeeIdRequest(OP.Text);

            return TestSelectEmployee(request);
        }

        private bool TestSelectEmployeeOkCancel()
        {
            OpsEmployeeOkCancelRequest request = new OpsEmployeeOkCancelRequest(OP.Text);

            return TestSelectEmployee(request);
        }

        private bool TestSelectIncEmployeeShift()
        {
            OpsIncEmployeeShiftRequest request = new OpsIncEmployeeShiftRequest(OP.Text);

            return TestSelectEmployee(request);
        }

        /// <summary>
        /// Reads cashiers for each cashier revenue center with an id above zero, so centers with id
        /// 0 or negative contribute nothing. The list is sorted by name and the test returns true
        /// whatever the dialog result.
        /// </summary>
        private bool TestSelectCashier()
        {
            OpsCashierRequest request = new OpsCashierRequest(OP.Text);

            request.CashierList.PopulateRevenueCenters(OP);

            foreach (EmployeeRevenueCenter emplRevCtr in request.CashierList.CashierRevenueCenters)
            {
                if (emplRevCtr.m_rvcId > 0)
                {
                    List<DbCashier> cashierList = OP.DataStore.ReadAllCashiers(emplRevCtr.m_rvcId);
                    for (int i = 0; i < cashierList.Count; ++i)
                    {
                        CashierInfo cashierInfo = new CashierInfo(cashierList[i], emplRevCtr.m_rvcId, OP);

                        request.CashierList.Add(cashierInfo);
                    }
                }
            }

            request.CashierList.SortOrder = CashierInfoListSortOrder.Name;

            OP.RunRequest(request);

            return true;
        }

        /// <summary>
        /// Starts from the current date and returns GetDateFromUser's bool; the chosen date itself
        /// is discarded.
        /// </summary>
        private bool TestDateDialog()
        {
            DateTime date;

            return OP.GetDateFromUser(ETitlesIds.Advance, EWaitListCommandsIds.DateRequest, DateTime.Now, out date);
        }

        private bool TestTimeDialog()
        {
            DateTime time;
            // The 24-hour setting comes from the property parameters, so the dialog's time format
            // follows the site configuration.
            bool requestTimeFormat24Hour = OP.TransactionState.PropertyParm.General._24HrTimeFmt;
            
            // Starts at the current time and returns GetTimeFromUser's bool, discarding the chosen
            // time.
            return OP.GetTimeFromUser(ETitlesIds.Advance, EWaitListCommandsIds.TimeRequest, DateTime.Now, 15, requestTimeFormat24Hour, out time);
        }

        /// <summary>
        /// Employee id and full name from every stored employee become the request's pick list. The
        /// table-assignment test below fills its list the same way.
        /// </summary>
        private bool TestAssignEmployeeSectionDialog()
        {
            OpsAssignEmployeeSectionRequest req = new OpsAssignEmployeeSectionRequest(OP.Text);

            List<DbEmployee> empList = DS.ReadAllEmployees();
            for (int i = 0; i < empList.Count; ++i)
            {
                req.EmployeeList.Add(empList[i].EmployeeID.Value, empList[i].FullName);
            }

            return OP.RunRequest(req);
        }

        private bool TestAssignEmployeeTableDialog()
        {
            OpsAssignEmployeeTableRequest req = new OpsAssignEmployeeTableRequest(OP.Text);

            List<DbEmployee> empList = DS.ReadAllEmployees();
            for (int i = 0; i < empList.Count; ++i)
            {
                req.EmployeeList.Add(empList[i].EmployeeID.Value, empList[i].FullName);
            }

            return OP.RunRequest(req);
        }

        /// <summary>
        /// Only the first revenue center of the workstation definition supplies tables and
        /// unassigned sections. When the workstation has no revenue centers, both lists stay empty
        /// but the employee list is still filled.
        /// </summary>
        public bool TestAssignSectionDialog()
        {
            OpsAssignSectionRequest req = new OpsAssignSectionRequest(OP.Text);

            if (OP.TransactionState.UwsDef.RevenueCenters.Count > 0)
            {
                List<DbDiningTable> diningTables = DS.ReadAllDiningTables(OP.TransactionState.UwsDef.RevenueCenters[0].RevCtrID);
                foreach (DbDiningTable diningTable in diningTables)
                {
                    req.DiningTableList.Add(diningTable.DiningTableID.Value, diningTable.Name.ToString());
                }

                List<DbTMSSection> sections = DS.ReadAllTMSSections(OP.TransactionState.UwsDef.RevenueCenters[0].RevCtrID);
                foreach (DbTMSSection section in sections)
                {
                    req.UnassignedSectionList.Add(section.SectionID, section.ToString());
                }
            }

            List<DbEmployee> empList = DS.ReadAllEmployees();
            for (int i = 0; i < empList.Count; ++i)
            {
                req.EmployeeList.Add(empList[i].EmployeeID.Value, empList[i].FullName);
            }

            return OP.RunRequest(req);
        }

        private bool TestOpsTMSSectionLayoutDialog()
        {
            OpsTMSSectionLayoutRequest request = new OpsTMSSectionLayoutRequest(OP.Text);

            return OP.RunRequest(request);
        }

        /// <summary>
        /// A plain (non-password) system keyboard request with fixed title and prompt; its
        /// RunRequest result is returned.
        /// </summary>
        private bool TestSysKbdDialog()
        {
            SysKbdRequest request = new SysKbdRequest();

            request.Prompt = new FixedString("Some Prompt");
            request.Title = new FixedString("Some Title");
            request.IsPassword = false;

            return OP.RunRequest(request);
        }

        /// <summary>
        /// Lists the dining tables of the first workstation revenue center, or none when there is
        /// no revenue center.
        /// </summary>
        public bool TestMoveTableDialog()
        {
            OpsMoveTableRequest req = new OpsMoveTableRequest(OP.Text);

            if (OP.TransactionState.UwsDef.RevenueCenters.Count > 0)
            {
                List<DbDiningTable> diningTables = DS.ReadAllDiningTables(OP.TransactionState.UwsDef.RevenueCenters[0].RevCtrID);
                foreach (DbDiningTable diningTable in diningTables)
                {
                    req.DiningTableList.Add(diningTable.DiningTableID.Value, diningTable.Name.ToString());
                }
            }

            return OP.RunRequest(req);
        }

        public bool TestQuickSeatDialog()
        {
            OpsQuickSeatDialogRequest req = new OpsQuickSeatDialogRequest();

            return OP.RunRequest(req);
        }

        public bool TestSummaryAreaDialog()
        {
            OpsSummaryAreaRequest request = new OpsSummaryAreaRequest(OP.Text);

            return OP.RunRequest(request);
        }

        /// <summary>
        /// Every section of the first revenue center is offered as assigned. The section-assign
        /// test offers the same sections as unassigned.
        /// </summary>
        public bool TestUnassignSectionDialog()
        {
            OpsUnassignSectionRequest request = new OpsUnassignSectionRequest(OP.Text);

            if (OP.TransactionState.UwsDef.RevenueCenters.Count > 0)
            {
                List<DbTMSSection> sections = DS.ReadAllTMSSections(OP.TransactionState.UwsDef.RevenueCenters[0].RevCtrID);
                foreach (DbTMSSection section in sections)
                {
                    request.AssignedSectionList.Add(section.SectionID, section.ToString());
                }
            }

            return OP.RunRequest(request);
        }

        /// <summary>
        /// Offers every dining table of the first revenue center as an assigned table. The update
        /// test below fills the same table list.
        /// </summary>
        public bool TestUnassignTableDialog()
        {
            OpsUnassignTable request = new OpsUnassignTable(OP.Text);

            if (OP.TransactionState.UwsDef.RevenueCenters.Count > 0)
            {
                List<DbDiningTable> diningTables = DS.ReadAllDiningTables(OP.TransactionState.UwsDef.RevenueCenters[0].RevCtrID);
                foreach (DbDiningTable diningTable in diningTables)
                {
                    request.AssignedDiningTableList.Add(diningTable.DiningTableID.Value, diningTable.Name.ToString());
                }
            }

            return OP.RunRequest(request);
        }

        public bool TestUpdateTableDialog()
        {
            OpsUpdateTable request = new OpsUpdateTable(OP.Text);

            if (OP.TransactionState.UwsDef.RevenueCenters.Count > 0)
            {
                List<DbDiningTable> diningTables = DS.ReadAllDiningTables(OP.TransactionState.UwsDef.RevenueCenters[0].RevCtrID);
                foreach (DbDiningTable diningTable in diningTables)
                {
                    request.DiningTableList.Add(diningTable.DiningTableID.Value, diningTable.Name.ToString());
                }
            }

            return OP.RunRequest(request);
        }

        public bool TestToggleEmployeeTraining()
        {
            OpsEmployeeTrainingRequest req = new OpsEmployeeTrainingRequest(OP.Text);

            return OP.RunRequest(req);
        }

        public bool TestWaitListDialog()
        {
            OpsWaitListDialogRequest request = new OpsWaitListDialogRequest();

            return OP.RunRequest(request);
        }

        public bool TestWaitQuoteDialog()
        {
            OpsWaitQuoteDialogRequest request = new OpsWaitQuoteDialogRequest();

            return OP.RunRequest(request);
        }

        public bool TestCalendar()
        {
            DateRequest request = new DateRequest();

            return OP.RunRequest(request);
        }

        public bool TestLegendAreaDialog()
        {
            OpsLegendAreaDialogRequest request = new OpsLegendAreaDialogRequest();

            return OP.RunRequest(request);
        }

        public bool TestReservationDialog()
        {
            OpsReservationListDialogRequest request = new OpsReservationListDialogRequest();

            return OP.RunRequest(request);
        }

        public bool TestApplyDepositDialog()
        {
            OpsApplyDepositRequest request = new OpsApplyDepositRequest(OP.Text);

            return OP.RunRequest(request);
        }

        /// <summary>
        /// IsNoteField is set before Init, which then supplies the title and prompt.
        /// </summary>
        public bool TestAlphaEntryNotesDialog()
        {
            FormattedRequest request = new FormattedRequest();

            request.IsNoteField = true;

            request.Init("Alpha with note title", "Alpha prompt with note dialog: this is the prompt.");

            return OP.RunRequest(request);
        }

        public bool TestServerUnAvailabilityDialog()
        {
            OpsServerUnAvailabilityDialogRequest request = new OpsServerUnAvailabilityDialogRequest();

            return OP.RunRequest(request);
        }

        /// <summary>
        /// Builds three in-memory teams, numbered 101, 102 and 103, all in the hierarchy structure
        /// mapped from the workstation's current revenue center, and marks the request as a test
        /// dialog. None of the teams is read from the data store.
        /// </summary>
        public bool TestTeamServiceMainDialog()
        {
            OpsTeamServiceMainDialogRequest request = new OpsTeamServiceMainDialogRequest(OP.Text);

            request.IsATestDialog = true;
            TeamInfoList teamList = new TeamInfoList();

            DbTeamDef dbTeam1 = new DbTeamDef();
            dbTeam1.TeamName = "Team 101";
            dbTeam1.HierStrucID = OP.DataStore.RevCtrID_To_HierStrucID((int)OP.CurrentWsRvcId);
            dbTeam1.ObjectNumber = 101;
            DbTeamDef dbTeam2 = new DbTeamDef();
            dbTeam2.TeamName = "Team 102";
            dbTeam2.HierStrucID = OP.DataStore.RevCtrID_To_HierStrucID((int)OP.CurrentWsRvcId);
            dbTeam2.ObjectNumber = 102;
            DbTeamDef dbTeam3 = new DbTeamDef();
            dbTeam3.TeamName = "Team 103";
            dbTeam3.HierStrucID = OP.DataStore.RevCtrID_To_HierStrucID((int)OP.CurrentWsRvcId);
            dbTeam3.ObjectNumber = 103;

            TeamInfo teamInfo1 = new TeamInfo(dbTeam1, OP);
            TeamInfo teamInfo2 = new TeamInfo(dbTeam2, OP);
            TeamInfo teamInfo3 = new TeamInfo(dbTeam3, OP);

            teamList.Add(teamInfo1);
            teamList.Add(teamInfo2);
            teamList.Add(teamInfo3);
            request.TeamList = teamList;

            return OP.RunRequest(request);
        }

        /// <summary>
        /// Adds only employees whose revenue center is the workstation's current one and whose role
        /// privileges mark them as available team members. The privilege lookup runs once for each
        /// employee in that revenue center.
        /// </summary>
        public bool TestTeamMemberDialog()
        {
            OpsTeamMemberRequest request = new OpsTeamMemberRequest(OP.Text);

            List<DbEmployee> employeeList = OP.DataStore.ReadAllEmployees();

            for (int i = 0; i < employeeList.Count; ++i)
            {
                EmployeeInfo employeeInfo = new EmployeeInfo(employeeList[i], OP);
                EmployeeID emplID = new EmployeeID(employeeInfo.EmployeeId);
                if (employeeInfo.RevenueCenter.RevenueCenterID == (int)OP.CurrentWsRvcId &&
                    OP.DataStore.ReadRolePrivilegesByEmployee(emplID).AvailableAsTeamSrvTeamMbr)
                {
                    request.EmployeeList.Add(employeeInfo);
                }
            }
            return OP.RunRequest(request);
        }

        public bool TestLockUnlockDialog()
        {
            FixedString lockUnlockWsDialogText = new FixedString("Lock unlock dialog test: This workstation is not locked.");
            bool isMultiLingual = OP.TransactionState.Languages.MoreThanOneDefined;

            OpsLockUnlockWsRequest request = new OpsLockUnlockWsRequest();
            request.TranslatableQuestion = lockUnlockWsDialogText;
            // The translate button is shown only when the text has a translation and more than one
            // language is defined.
            request.ShowTranslateButton = lockUnlockWsDialogText.HasTranslation && isMultiLingual;
            // Uses OpenRequest rather than RunRequest, and returns true whatever the outcome.
            OP.OpenRequest(request);

            return true;
        }

        /// <summary>
        /// Builds 20 items with PageSize 12, which gives a first page of 12 and a second of 8. Item
        /// i gets i*10, i, i, i and i*10 - i*3. For example, item 5 gets 50, 5, 5, 5 and 35.
        /// </summary>
        public bool TestStandSheetDialog()
        {
            OpsSVStandSheetRequest request = new OpsSVStandSheetRequest();

            request.EventID = "1";
            request.Title = "StandSheet Test Title";

            request.Items.PageSize = 12;

            for (int i = 0; i < 20; i++)
            {
                request.Items.Add(new SVStandSheetItem(i.ToString(),
                                    String.Format("Test Item {0}", i),
                                    i * 10,
                                    i,
                                    i,
                                    i,
                                    i * 10 - i * 3,
                                    Decimal.Zero));
            }

            // The items are read back after OpenRequest, so any edits made in the dialog are what
            // the summary shows.
            OP.OpenRequest(request);

            //for demo purposes...
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Only items flagged isUpdated are added to the summary. If none were changed, the
            // message is empty.
            foreach (SVStandSheetItem item in request.Items)
            {
                if (item.isUpdated)
                {
                    sb.AppendFormat("{0}: Returns: {1}, Spoilage: {2}, Gratis: {3}, EndCount: {4}", item.Name.ToString(), item.Returns.ToString(), item.Spoilage.ToString(), item.Gratis.ToString(), item.EndCount.ToString());
                }
            }

            OP.ShowMessage(sb.ToString());

            return true;
        }
        #endregion

        #region Data Elements

        /// <summary>
        /// Sorted map from dialog name to its test method. It is rebuilt by CreateMap on each run
        /// and read by the menu, the name lookup and the list export.
        /// </summary>
        private SortedDictionary<string, TestDialogDelegate> _DelMap;
        /// <summary>
        /// Signature shared by every test method: no arguments, and a bool whose false value ends
        /// the menu loop.
        /// </summary>
        private delegate bool TestDialogDelegate();

        #endregion
    }
    #endregion
}
