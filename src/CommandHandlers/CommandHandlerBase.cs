/*
 * Provides the shared base for Ops command handlers: a factory that builds a handler from a
 * command's type name, a fixed run pipeline, bit-mask state tests, and prompt helpers that read
 * from the keyboard buffer or ask the operator. A caller creates a handler, sets its OpsProcessor,
 * InitiatingCommand and CommandProcessor, optionally fills KeyboardData, and then calls Run. Run
 * checks the command, runs the derived RunCommand, and then recalculates, re-discounts and sorts
 * the check through flags on the shared CheckSession. Handlers invoke other handlers by copying
 * their initial state into the new one and running it, sometimes copying TransState back. CS, DS
 * and OpsContext all reach their objects through the OpsProcessor field, so that field must be set
 * before those members are used.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml.Schema;

using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Input;
using Elmetor.Ops.State;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Common;

using Elmetor.Ops.ComboMeal;
using Elmetor.Ops.Hardware;
using Elmetor.LES.EGateway;
using Elmetor.Ops.Common;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.CommandHandlers
{
   /// <summary>
   /// Base class for classes that implement Ops command handlers.
   /// </summary>
   internal class CommandHandlerBase 
   {
      /// <summary>
      /// The maximum length of a check name.
      /// </summary>
      public int MAXCHECKNAMELEN = 20;

      /// <summary>
      /// The Ops processor running this command
      /// </summary>
      public OpsProcessor OpsProcessor;

      /// <summary>
      /// The command processor running this command
      /// </summary>
      public CommandProcessorBase CommandProcessor;

      /// <summary>
      /// The command that started this handler
      /// </summary>
      public OpsCommand InitiatingCommand;

      /// <summary>
      /// Shortcut to the processor's check session. Like DS and OpsContext, it reads through OP, so
      /// it throws a null reference exception until OpsProcessor is assigned.
      /// </summary>
      internal CheckSession CS
      {
         get { return OP.CheckSession; }
      }

      /// <summary>
      /// Data store client owned by the Ops processor, used below for employee, property, revenue
      /// center and lock status reads.
      /// </summary>
      internal DataStoreClient DS
      {
         get { return OP.DataStore; }
      }

      /// <summary>
      /// Alias for the OpsProcessor field and the root that CS, DS and OpsContext are reached
      /// through.
      /// </summary>
      internal OpsProcessor OP
      {
         get { return this.OpsProcessor; }
      }

      /// <summary>
      /// Exposes the processor's context to derived handlers through the same OpsProcessor field.
      /// </summary>
      internal OpsContext OpsContext
      {
         get { return OP.OpsContext; }
      }

      #region States

      /// <summary>
      /// Possible states of a command handler
      /// </summary>
      public enum ETransState
      {
         /// <summary>
         /// State indicating that a new line should be assembled, possibly prompting for
         /// quantity, condiments, or registration promotions
         /// </summary>
         AssembleLine,

         /// <summary>
         /// State indicating that the transaction exists, but no line yet exists
         /// </summary>
         NewLineInit,

         /// <summary>
         /// State indicating that no transaction is active
         /// </summary>
         NewTransInit
      }

      /// <summary>
      /// Current state of the command handler
      /// </summary>
      public ETransState TransState = ETransState.NewLineInit;

      #endregion

      #region Command handler creation helper stuff

      /// <summary>
      /// Cache of the constructors of the command handler types created so far.
      /// </summary>
      protected static Dictionary<String, ConstructorInfo> _typeCache =
         new Dictionary<string, ConstructorInfo>();

      /// <summary>
      /// Class level instance to support Run from ChainTo and CallTo
      /// </summary>
      internal KeyboardData KeyboardData = new KeyboardData();

      /// <summary>
      /// Creates the command handler whose class name matches the command type.
      /// </summary>
      public static CommandHandlerBase CreateCommandHandler(OpsCommand opsCommand)
      {
         // The handler class must live in this namespace and carry exactly the command type's
         // name, e.g. command MenuItem maps to Elmetor.Ops.CommandHandlers.MenuItem; an unmatched
         // name yields null.
         string typeName = "Elmetor.Ops.CommandHandlers." + opsCommand.Command.ToString();
         // The lookup key is the full type name, so the cache and reflective creation share one
         // entry per command type.
         object handler = null;

         // After the first successful creation, the cached constructor is invoked directly, which
         // skips the name search in the assembly.
         if (_typeCache.ContainsKey(typeName))
         {
            // Invoke with an empty argument array calls the cached parameterless constructor.
            handler = _typeCache[typeName].Invoke(new object[0]);
         }
         else
         {
            // CreateInstance searches only the executing assembly and needs a parameterless
            // constructor. It returns null when no type has this name, and such a name is not
            // cached, so later calls search again.
            handler = Assembly.GetExecutingAssembly().CreateInstance(typeName);
            // Only a successful creation is cached, keyed to the constructor of the new object's
            // runtime type.
            if (handler != null)
               _typeCache.Add(typeName, handler.GetType().GetConstructor(new Type[0]));
         }

         // A type that exists but does not derive from CommandHandlerBase also gives null here,
         // although its constructor stays cached.
         return handler as CommandHandlerBase;
      }

      /// <summary>
      /// Fills the keyboard data from the buffer or from the command text.
      /// </summary>
      /// <returns>false if both a buffer and a command text were given</returns>
      public bool SetKeyboardBuffer(OpsCommand command, string buffer)
      {
         // A buffer and command text are mutually exclusive: with both present, nothing changes
         // and false is returned. Example: buffer "12" with empty text gives KeyboardData of "12"
         // and true.
         if (!StringUtils.IsEmpty(buffer))
         {
            if (!StringUtils.IsEmpty(command.Text))
               return false;

            KeyboardData = new KeyboardData(buffer);
            return true;
         }

         // With no buffer, the command text is used. When both are empty, the existing
         // KeyboardData stays as it was and the call still returns true.
         if (!StringUtils.IsEmpty(command.Text))
            KeyboardData = new KeyboardData(command.Text);

         return true;
      }

      protected void LogStart(string s)
      {
         // The message is built inside a lambda, so the concatenation happens only if the logger
         // evaluates it.
         OpsLogger.LogLightFlow(() => s + ": Start");
      }

      protected void LogEnd(string s, CommandResult result)
      {
         // Any result whose IsSuccess is false is logged as Failure.
         if (result.IsSuccess)
         {
            OpsLogger.LogLightFlow(() => s + ": End: Success");
            return;
         }

         OpsLogger.LogLightFlow(() => s + ": End: Failure");
      }

      #region Const test values

      /// <summary>
      /// Test check picked up 
      /// </summary>
      protected static UInt64 TestCheckPickedUp = 0x0000001;
      /// <summary>
      /// Test covers entered 
      /// </summary>
      protected static UInt64 TestCoversEntered = 0x0000002;
      /// <summary>
      /// Test Tender required 
      /// </summary>
      protected static UInt64 TestTenderRequired = 0x0000004;
      /// <summary>
      /// Test exempt not allowed
      /// </summary>
      protected static UInt64 TestExemptNotAllowed = 0x0000008;
      /// <summary>
      /// Test trans
      /// </summary>
      protected static UInt64 TestTransBegun = 0x0000010;
      /// <summary>
      /// Test no trans
      /// </summary>
      protected static UInt64 TestTransNotBegun = 0x0000020;
      /// <summary>
      /// Test cashier active
      /// </summary>
      protected static UInt64 TestCashierActive = 0x0000040;
      /// <summary>
      /// Test media cashier active
      /// </summary>
      protected static UInt64 TestMediaCashierActive = 0x000080;
      /// <summary>
      /// Test condiment required
      /// </summary>
      protected static UInt64 TestCondimentRequired = 0x0000200;
      /// <summary>
      /// Test trans file full
      /// </summary>
      protected static UInt64 TestTransFileFull = 0x0000400;
      /// <summary>
      /// Test not fast trans
      /// </summary>
      protected static UInt64 TestNotFastTrans = 0x0000800;
      /// <summary>
      /// Test valid sales level
      /// </summary>
      protected static UInt64 TestValidSalesLevel = 0x00001000;
      /// <summary>
      /// Test not item weighed
      /// </summary>
      protected static UInt64 TestNotItemWeighed = 0x0002000;
      /// <summary>
      /// Test return not allowed
      /// </summary>
      protected internal static UInt64 TestReturnNotAllowed = 0x00004000;
      /// <summary>
      /// Test void not allowed
      /// </summary>
      protected static UInt64 TestVoidNotAllowed = 0x00008000;
      /// <summary>
      /// Test credit card required
      /// </summary>
      protected static UInt64 TestCreditCardRequired = 0x0010000;
      /// <summary>
      /// Test not closed check adjust
      /// </summary>
      protected static UInt64 TestNotClosedCheckAdjust = 0x0020000;
      /// <summary>
      /// Test memo tender required
      /// </summary>
      protected static UInt64 TestMemoTenderRequired = 0x0040000;
      /// <summary>
      /// Test order type active
      /// </summary>
      protected internal static UInt64 TestOrderTypeActive = 0x00080000;
      /// <summary>
      /// Test chain detail not allowed
      /// </summary>
      protected static UInt64 TestChainDetailNotAllowed = 0x00100000;
      /// <summary>
      /// Test table entered
      /// </summary>
      protected static UInt64 TestTableEntered = 0x00200000;
      /// <summary>
      /// Test seat entered
      /// </summary>
      protected static UInt64 TestSeatEntered = 0x00400000;
      /// <summary>
      /// Test not credit card posting
      /// </summary>
      protected internal static UInt64 TestNotCreditCardPosting = 0x01000000;
      /// <summary>
      /// Test not void
      /// </summary>
      protected static UInt64 TestNotTransVoid = 0x02000000;
      /// <summary>
      /// Test bank entry required
      /// </summary>
      protected static UInt64 TestBankEntryRequired = 0x04000000;
      /// <summary>
      /// Test serving period valid
      /// </summary>
      protected static UInt64 TestServingPeriodValid = 0x08000000;
      /// <summary>
      /// Test no change on check
      /// </summary>
      protected static UInt64 TestNoChangeOnCheck = 0x10000000;
      /// <summary>
      /// Test check ID entered
      /// </summary>
      protected static UInt64 TestCheckIdEntered = 0x20000000;
      /// <summary>
      /// Test online
      /// </summary>
      protected static UInt64 TestOnline = 0x40000000;
      /// <summary>
      /// Test employee signed in
      /// </summary>
      protected static UInt64 TestEmployeeSignedIn = 0x80000000;
      /// <summary>
      /// Test no employee signed in
      /// </summary>
      protected static UInt64 TestNoEmployeeSignedIn = 0x100000000;
      /// <summary>
      /// Test start fast trans if needed
      /// </summary>
      protected static UInt64 TestStartFastTransIfNeeded = 0x200000000;
      /// <summary>
      /// Test not void
      /// </summary>
      protected static UInt64 TestNotVoid = 0x400000000;
      /// <summary>
      /// Test not trans return
      /// </summary>
      protected static UInt64 TestNotTransReturn = 0x800000000;
      /// <summary>
      /// Test combo meal inactive
      /// </summary> 
      protected static UInt64 TestComboMealInactive = 0x1000000000;
      /// <summary>
      /// if date time of the check server and the workstation are too far off in time
      /// </summary>
      protected static UInt64 TestWorkstationTime = 0x10000000000;
      /// <summary>
      /// Test if order confirmed already
      /// </summary>
      protected static UInt64 TestOrderNotConfirmed = 0x2000000000;

      /// <summary>
      /// Test if order type DisallowSales=True
      /// </summary>
      protected static UInt64 TestSalesNotDisallowed = 0x4000000000;

      /// <summary>
      /// Composite masks OR single-bit tests together so a handler can pass one value to TestState.
      /// This mask demands a fully started transaction: a signed-in employee, a picked-up check,
      /// covers, table, check ID, a begun transaction, valid sales levels and an active cashier.
      /// </summary>
      protected static UInt64 TestTransFullyStarted =
         TestEmployeeSignedIn | TestCheckPickedUp | TestCoversEntered |
         TestTableEntered | TestCheckIdEntered | TestTransBegun |
         TestValidSalesLevel | TestCashierActive;

      /// <summary>
      /// Idle means no outstanding state blocks the check: no full trans file, required tender,
      /// required condiment, required memo tender, required credit card or active combo meal.
      /// </summary>
      protected static UInt64 TestTransIdle =
         TestTransFileFull | TestTenderRequired |
         TestCondimentRequired | TestMemoTenderRequired | TestCreditCardRequired | TestComboMealInactive;

      /// <summary>
      /// Same as TestTransIdle but without TestCreditCardRequired, for commands that must still run
      /// while a credit card entry is pending.
      /// </summary>
      protected static UInt64 TestTransIdleCcRequired =
         TestTransFileFull | TestTenderRequired |
         TestCondimentRequired | TestMemoTenderRequired | TestComboMealInactive;

      /// <summary>
      /// Union of the started and idle masks. TestServiceTotalAllowed builds on it.
      /// </summary>
      protected internal static UInt64 TestTransFullyStartedAndIdle =
         TestTransFullyStarted | TestTransIdle;

      /// <summary>
      /// Variant of the union above that leaves out the credit card required test.
      /// </summary>
      protected internal static UInt64 TestTransFullyStartedAndIdleCcRequired =
          TestTransFullyStarted | TestTransIdleCcRequired;

      /// <summary>
      /// Mask for cover or table number entry. It lacks TestTransBegun, so it can pass with no
      /// transaction active.
      /// </summary>
      protected static UInt64 TestCoversOrTableNumber =
         TestCashierActive | TestNotItemWeighed | TestTableEntered | TestCheckIdEntered |
         TestNotCreditCardPosting | TestCondimentRequired | TestComboMealInactive;

      /// <summary>
      /// Discount mask. TestStartFastTransIfNeeded lets the state allow a fast transaction when
      /// none is active, and the return and void bits reject return and void modes.
      /// </summary>
      protected static UInt64 TestDiscountOk =
         TestStartFastTransIfNeeded | TestTransIdle | TestNotCreditCardPosting |
         TestNotClosedCheckAdjust | TestNoChangeOnCheck |
         TestReturnNotAllowed | TestVoidNotAllowed;

      /// <summary>
      /// Closed check operations need no active transaction, the cashier and media cashier tests,
      /// no order chaining, no pending bank entry and a valid serving period.
      /// </summary>
      protected static UInt64 TestClosedCheckOperation =
         TestTransNotBegun | TestCashierActive |
         TestMediaCashierActive | TestChainDetailNotAllowed | TestBankEntryRequired |
         TestServingPeriodValid;

      /// <summary>
      /// Service total mask that adds return mode, non-revenue posting, closed check adjust and
      /// order type tests to the started-and-idle mask.
      /// </summary>
      internal static UInt64 TestServiceTotalAllowed =
         TestTransFullyStartedAndIdle | TestReturnNotAllowed | TestNotCreditCardPosting 
         | TestNotClosedCheckAdjust | TestOrderTypeActive; 
      /// <summary>
      /// Payments only test that no credit card entry is outstanding.
      /// </summary>
      internal static UInt64 TestPaymentAllowed =
         TestCreditCardRequired;

      /// <summary>
      /// Starting a transaction requires that none is active, an active cashier when configured, no
      /// pending bank entry, no order chaining and a valid serving period.
      /// </summary>
      internal static UInt64 TestOkToStartTransaction =
         TestTransNotBegun | TestCashierActive | TestBankEntryRequired |
         TestChainDetailNotAllowed | TestServingPeriodValid;

      #endregion

      #endregion

      #region State tests

      /// <summary>
      /// Runs the state tests selected by the given bit mask.
      /// </summary>
      /// <param name="tests">combination of the Test... values</param>
      /// <returns>Success or the first failure found</returns>
      internal CommandResult TestState(UInt64 tests)
      {
         // Tests run in a fixed order and the first failure is returned, so this order decides
         // which error the operator sees when several tests fail.
         CommandResult res = CommandResult.Success;

         // The online test is the only one checked before the sign-in branch, so it also applies
         // when no employee is signed in.
         if ((tests & TestOnline) != 0 && OP.OfflineState.IsOfflineState)
            return new CommandResult(OpsText.EErrorIds.WorkstationOffline);

         // All remaining tests run only for a signed-in employee. When nobody is signed in, only
         // TestEmployeeSignedIn is looked at and every other requested bit is ignored, so a mask
         // without that bit succeeds.
         if (CS.EmplSession.EmployeeSignedIn)
         {
            // With no active transaction, TestStartFastTransIfNeeded passes only if the revenue
            // center allows fast transactions and the operator is not required to pick up a check.
            // The transaction itself is not begun here.
            if ((tests & TestStartFastTransIfNeeded) != 0 && !CS.GuestCheck.CheckTransactionIsActive)
            {
               // A disabled fast transaction option fails before the pickup option is considered.
               if (!CS.RvcParm.General.FastTrans)
                  return new CommandResult(OpsText.EErrorIds.FastTransNotAllowed);

               if (CS.EmplSession.Operator.ChkPickupReqd)
                  return new CommandResult(OpsText.EErrorIds.CheckPickupRequired);
            }

            // This branch runs only when someone is signed in, so requesting
            // TestNoEmployeeSignedIn always fails here.
            if ((tests & TestNoEmployeeSignedIn) != 0 && CS.EmplSession.EmployeeSignedIn)
               return new CommandResult(OpsText.EErrorIds.EmployeeAlreadySignedIn);

            // Transaction-wide void and return modes are flags on the session, while the line void
            // test further down reads LineFlags.
            if ((tests & TestNotTransVoid) != 0 && CS.TF_TRANS_VOID)
               return new CommandResult(OpsText.EErrorIds.NotAllowedInTransVoid);

            if ((tests & TestNotTransReturn) != 0 && CS.TF_TRANS_RETURN)
               return new CommandResult(OpsText.EErrorIds.NotAllowedInTransReturn);

            if ((tests & TestChainDetailNotAllowed) != 0 && CS.OrderChainingActive)
               return new CommandResult(OpsText.EErrorIds.NotAllowedDuringOrderChaining);

            // The cashier tests fail only when the revenue center requires a cashier and none is
            // active. Without that option they pass.
            if ((tests & TestCashierActive) != 0 && CS.RvcParm.Confirm.CshrReqd && !CS.EmplSession.CashierActive)
               return new CommandResult(OpsText.EErrorIds.CashierRequired);

            if ((tests & TestMediaCashierActive) != 0 && CS.RvcParm.Confirm.MediaCshrReqd && !CS.EmplSession.CashierActive)
               return new CommandResult(OpsText.EErrorIds.MediaCashierRequired);

            // Pickup is required only when the operator's option is set, no transaction is active
            // and no non-revenue service posting is in progress.
            if ((tests & TestCheckPickedUp) != 0 && CS.EmplSession.EmployeeSignedIn &&
                CS.EmplSession.OperatorActive && CS.EmplSession.Operator.ChkPickupReqd &&
                !CS.GuestCheck.CheckTransactionIsActive && !CS.GuestCheck.TF_NON_REVENUE_SVC_POSTING)
               return new CommandResult(OpsText.EErrorIds.CheckPickupRequired);

            // Gift card and gift certificate transactions are exempt from the non-revenue posting
            // block.
            if ((tests & TestNotCreditCardPosting) != 0 && CS.GuestCheck.TF_NON_REVENUE_SVC_POSTING &&
                !CS.TF_GIFT_CARD_TRANSACTION && !CS.TF_GIFT_CERT_TRANSACTION)
               return new CommandResult(OpsText.EErrorIds.NotAllowedDuringNonRevenuePosting);

            if ((tests & TestVoidNotAllowed) != 0 && CS.LineFlags.TF_VOID)
               return new CommandResult(OpsText.EErrorIds.NotAllowedInVoidMode);

            if ((tests & TestReturnNotAllowed) != 0 && CS.TF_RETURN)
               return new CommandResult(OpsText.EErrorIds.NotAllowedInReturnMode);

            if ((tests & TestNotItemWeighed) != 0 && CS.LineFlags.TF_ITEM_WEIGHED)
               return new CommandResult(OpsText.EErrorIds.NotAllowedItemWeighed);

            // Without an active transaction, only TestTransBegun can fail in this block. With one,
            // the transaction-specific tests run and TestTransBegun is simply met.
            if (!CS.GuestCheck.CheckTransactionIsActive)
            {
               if ((tests & TestTransBegun) != 0)
                  return new CommandResult(OpsText.EErrorIds.NoTransactionActive);
            }
            else
            {
               res = DoActiveTransactionTests(tests);
               if (res.IsFailed)
                  return res;
            }

            if ((tests & TestSeatEntered) != 0)
            {
               // CheckCurrentSeat is called with false, and its result is returned unchanged on
               // failure.
               res = CS.CheckCurrentSeat(false);
               if (res.IsFailed)
                  return res;
            }

            if ((tests & TestValidSalesLevel) != 0)
            {
               // Main and sub levels must each be between 1 and 8 inclusive. A level of 0 or 9
               // fails with the matching error.
               if (CS.ActiveMainLevel <= 0 || CS.ActiveMainLevel > 8)
                  return new CommandResult(OpsText.EErrorIds.InvalidMainLevel);

               if (CS.ActiveSubLevel <= 0 || CS.ActiveSubLevel > 8)
                  return new CommandResult(OpsText.EErrorIds.InvalidSubLevel);
            }

            // BankEntryRequired is given the data store, so this test may read from it.
            if ((tests & TestBankEntryRequired) != 0 && CS.EmplSession.BankEntryRequired(DS))
               return new CommandResult(OpsText.EErrorIds.BankEntryRequired);

            if ((tests & TestServingPeriodValid) != 0)
            {
               res = OP.CheckServingPeriodValid();
               if (res.IsFailed)
                  return res;
            }

            // IsWorkstationTimeValid and ServerDateTime are static members of PostSaleTotals. The
            // server time is passed on to build the message shown to the operator.
            if ((tests & TestWorkstationTime) != 0 && !PostSaleTotals.IsWorkstationTimeValid)
               return TellUserWorstationTimeIsInvalid(PostSaleTotals.ServerDateTime);
         }
         else if ((tests & TestEmployeeSignedIn) != 0 && !CS.EmplSession.EmployeeSignedIn)
         {
            // Logging errors are swallowed so that a failure to log still returns the sign-in
            // error. The stack trace records which caller reached this test.
            try
            {
               OpsLogger.LogAlways(string.Format("OPS command [{0}] requires user to be logged in (level {1})\n{2}",
                  InitiatingCommand.Command.ToString(), OP.CommandProcessorCount, Environment.StackTrace));
            }
            catch (Exception)
            {
            }

            return new CommandResult(OpsText.EErrorIds.EmployeeNotSignedIn);
         }

         return CommandResult.Success;
      }

      private CommandResult TellUserWorstationTimeIsInvalid(DateTime serverDateTime)
      {
         CommandResult res = CommandResult.Success;
         // Times are shown in the time zone of the workstation's property record, looked up by its
         // hierarchy structure ID. Without that record, the local clock and the raw server time
         // are used and the zone name stays empty.
         DbProperty property = DS.ReadPropertyByID((int)this.OpsProcessor.UwsDef.HierStrucID.Value);
         DateTime workstationTime = DateTime.Now;
         DateTime serverTime = serverDateTime;
         string timeZoneName = "";

         if (property != null)
         {
            TimeZoneInformation timeZone = TimeZoneInformation.FromIndex(property.TZIndex);
            if (timeZone != null)
               timeZoneName = timeZone.DisplayName;

            // Both times are converted from UTC with the property's zone index, so the server
            // value is treated as UTC here.
            workstationTime = TimeZoneInformation.FromUniversalTime(property.TZIndex, DateTime.UtcNow);
            serverTime = TimeZoneInformation.FromUniversalTime(property.TZIndex, serverDateTime);
         }

         // DateTime.MinValue means no server time is known. The test uses the unconverted value,
         // and that message carries only the workstation time and zone name. Otherwise three
         // values are formatted: server time, workstation time and zone name.
         if (serverDateTime == DateTime.MinValue)
         {
            res = new CommandResult(OpsText.EErrorIds.WorkstationTimeNoServerTime, new object[] {
               workstationTime.ToString("g", this.OpsProcessor.CurrentCultureInfo.DateTimeFormat),
               timeZoneName });
         }
         else
         {
            // The "g" format gives short date and time in the processor's current culture.
            res = new CommandResult(OpsText.EErrorIds.WorkstationTimeInvalid, new object[] {
               serverTime.ToString("g", this.OpsProcessor.CurrentCultureInfo.DateTimeFormat),
               workstationTime.ToString("g", this.OpsProcessor.CurrentCultureInfo.DateTimeFormat),
               timeZoneName });
         }

         return res;
      }

      private CommandResult DoActiveTransactionTests(UInt64 tests)
      {
         // This method is called only with an active transaction, so any request for
         // TestTransNotBegun fails at once.
         if ((tests & TestTransNotBegun) != 0)
            return new CommandResult(OpsText.EErrorIds.TransactionAlreadyActive);

         // Fast transactions skip the check ID, table and covers tests. Only TestNotFastTrans can
         // fail for them in this branch.
         if (CS.GuestCheck.BegunAsFastTransaction)
         {
            if ((tests & TestNotFastTrans) != 0)
               return new CommandResult(OpsText.EErrorIds.NotAllowedInFastTrans);
         }
         else
         {
            // The check ID and table tests are waived when editing a closed check. The table test
            // is also waived during check transfer and waste.
            if ((tests & TestCheckIdEntered) != 0 && CS.EmplSession.EmployeeSignedIn &&
                CS.EmplSession.OperatorActive && CS.EmplSession.Operator.ReqGuestChkId &&
                !CS.GuestCheck.TF_CLSD_CHK_EDIT && !CS.GuestCheck.TF_CHK_ID_ENTERED)
               return new CommandResult(OpsText.EErrorIds.CheckIdRequired);

            if ((tests & TestTableEntered) != 0 && CS.EmplSession.EmployeeSignedIn &&
                CS.EmplSession.OperatorActive && CS.EmplSession.Operator.TableEntryReqd &&
                !CS.GuestCheck.TF_CLSD_CHK_EDIT && !CS.GuestCheck.TF_TABLE_ENTERED &&
                !CS.GuestCheck.TF_CHECK_TRANSFER_ACTIVE && !CS.GuestCheck.IsWasteActive)
               return new CommandResult(OpsText.EErrorIds.TableNumberRequired);

            // Whether covers are needed comes from CheckSession.OperatorNeedsToEnterCovers rather
            // than from flags read here.
            if ((tests & TestCoversEntered) != 0 && CS.EmplSession.EmployeeSignedIn &&
                CS.EmplSession.OperatorActive && CS.OperatorNeedsToEnterCovers)
               return new CommandResult(OpsText.EErrorIds.CoversRequired);
         }

         // Exempt means automatic service charges are turned off or any tax exempt bit is set, as
         // AnyExemptFlagsSet decides.
         if ((tests & TestExemptNotAllowed) != 0 && AnyExemptFlagsSet())
            return new CommandResult(OpsText.EErrorIds.ExemptNotAllowed);

         // Credit card required is a session flag, so a pending card entry blocks every command
         // whose mask includes this bit.
         if ((tests & TestCreditCardRequired) != 0 && CS.TF_CC_REQUIRED)
            return new CommandResult(OpsText.EErrorIds.CreditCardRequired);

         if ((tests & TestOrderTypeActive) != 0 && !CS.GuestCheck.TF_ORDR_TYPE_ACTIVE)
            return new CommandResult(OpsText.EErrorIds.OrderTypeNotActive);

         if ((tests & TestNotClosedCheckAdjust) != 0 && CS.GuestCheck.TF_CLSD_CHK_EDIT)
            return new CommandResult(OpsText.EErrorIds.NotAllowedClosedCheckAdjust);

         if ((tests & TestMemoTenderRequired) != 0 && CS.TF_MEMO_TENDER_REQD)
            return new CommandResult(OpsText.EErrorIds.MemoTenderRequired);

         if ((tests & TestNoChangeOnCheck) != 0 && CS.GuestCheck.TF_CHANGE_ON_CHK)
            return new CommandResult(OpsText.EErrorIds.ChangeOnCheck);

         if ((tests & TestComboMealInactive) != 0 && CS.ComboMeal.IsActive)
            return new CommandResult(OpsText.EErrorIds.ComboMealActive);

         // The confirmation test fails only for a check that is both a DTO check and already
         // confirmed.
         if ((tests & TestOrderNotConfirmed) != 0 && CS.GuestCheck.IsDTOCheck && CS.GuestCheck.IsConfirmed)
            return new CommandResult(OpsText.EErrorIds.OrderAlreadyConfirmed);

         if ((tests & TestSalesNotDisallowed) != 0 && CS.GuestCheck.SalesDisabled)
            return new CommandResult(OpsText.EErrorIds.SalesDisallowed);

         return CommandResult.Success;
      }

      protected bool AnyExemptFlagsSet()
      {
         if (CS.GuestCheck.AutoSvcTurnedOff)
            return true;

         // TaxExempt is a bit set, and any set bit counts as exempt.
         if (CS.GuestCheck.TaxExempt.AnyBitsSet)
            return true;

         return false;
      }

      #endregion

      #region Operator interaction methods

      /// <summary>
      /// These hooks default to the strictest choice. A derived handler overrides one to waive a
      /// gate in Allowed, or to opt into menu level restore, check state publishing or a UI refresh
      /// after success.
      /// </summary>
      protected virtual bool AllowedWithNoEmployee()
      {
         return false;
      }

      protected virtual bool AllowedWithNoOperator()
      {
         return false;
      }

      protected virtual bool AllowedWithNoTransaction()
      {
         return false;
      }

      protected virtual bool AllowedInVoidMode()
      {
         return false;
      }

      protected virtual bool ModifiesOpenClosedCheckState()
      {
         return false;
      }

      protected virtual bool RestoreMenuLevelsOnFailure()
      {
         return false;
      }

      protected virtual bool RequiresUIUpdate()
      {
         return false;
      }

      /// <summary>
      /// Runs first in Run, before any session state test. The default accepts every command
      /// number.
      /// </summary>
      protected virtual CommandResult ValidateCommandNumber()
      {
         return CommandResult.Success;
      }

      /// <summary>
      /// Test whether the given command is allowed, and then call the virtual function AllowCommand
      /// </summary>
      /// <returns>
      /// The result of processing the command
      /// </returns>
      protected virtual CommandResult AllowCommand()
      {
         // The base AllowCommand and RunCommand both throw with the same text, formatted with the
         // command type, so every handler that Run reaches must override both.
         string msg = OP.Text.GetString(OpsText.ECommandErrorsIds.BaseAllowCommand);
         string err = string.Format(msg, InitiatingCommand.Command);
         throw new Exception(err);
      }

      /// <summary>
      /// The derived concrete class should provide it's command processing implementation
      /// in this method
      /// </summary>
      protected virtual CommandResult RunCommand()
      {
         string msg = OP.Text.GetString(OpsText.ECommandErrorsIds.BaseAllowCommand);
         string err = string.Format(msg, InitiatingCommand.Command);
         throw new Exception(err);
      }

      /// <summary>
      /// Called after RunCommand whether it succeeded or failed, and before the shared post-command
      /// update.
      /// </summary>
      protected virtual void PostCommand()
      {
      }

      /// <summary>
      /// Validates, checks and runs the command, then applies the post command updates.
      /// </summary>
      public CommandResult Run()
      {
         // Run order is: number validation, the Allowed gates, the menu level snapshot, the
         // implementation check, RunCommand, PostCommand, the post-command update, then the
         // success-only updates. Each earlier failure returns before RunCommand.
         CommandResult result = ValidateCommandNumber();
         if (result.IsFailed)
            return result;

         result = Allowed();
         if (result.IsFailed)
            return result;

         // The snapshot is taken before RunCommand so a failed command can put the menu levels
         // back.
         CheckSession.MenuLevelState menuLevelState = null;
         if (RestoreMenuLevelsOnFailure())
            menuLevelState = OP.CheckSession.GetMenuLevelState();

         // Set only when RunCommand returns a failure. If RunCommand throws, it stays false and
         // the finally block restores nothing.
         bool restoreMenuLevels = false;
         try
         {
            // Returning here leaves restoreMenuLevels false, so the snapshot is discarded.
            CommandResult implemented = IsCommandImplemented(InitiatingCommand.Command);
            if (!implemented.IsSuccess)
               return implemented;

            // The profiler event wraps only RunCommand and is disposed by the using block even
            // when an exception is thrown.
            using (new ApplicationProfilerEvent("CommandHandler", GetType().Name))
            {
               result = RunCommand();
            }

            if (RestoreMenuLevelsOnFailure() && result.IsFailed)
               restoreMenuLevels = true;

            // These post steps run even for a failed result, so totals and sorting still reflect
            // whatever the command changed.
            PostCommand();
            PostCommandUpdate();

            // P2P check information and the UI flag are touched only after a result that did not
            // fail, and only for handlers that opt in.
            if (!result.IsFailed && ModifiesOpenClosedCheckState())
               OP.UpdateP2PCheckInfo();

            if (!result.IsFailed && RequiresUIUpdate())
               OP.RequireUIUpdate = true;

            return result;
         }
         finally
         {
            // Restoration happens in finally, after the post-command update has already run on the
            // failed state.
            if (restoreMenuLevels && menuLevelState != null)
               OP.CheckSession.RestoreMenuLevelState(menuLevelState);
         }
      }

      private CommandResult Allowed()
      {
         // Gates run in this order: sign-in, operator, transaction, void mode, then the handler's
         // own AllowCommand.
         if (!CS.EmplSession.EmployeeSignedIn && !AllowedWithNoEmployee())
         {
            try
            {
               OpsLogger.LogAlways(string.Format("OPS command [{0}] requires user to be logged in (level {1})\n{2}",
                  InitiatingCommand.Command.ToString(), OP.CommandProcessorCount, Environment.StackTrace));
            }
            catch (Exception)
            {
            }

            return new CommandResult(OpsText.EErrorIds.EmployeeNotSignedIn);
         }

         // A handler allowed with no employee is also let through without an active operator.
         if (!CS.EmplSession.OperatorActive && !AllowedWithNoEmployee() && !AllowedWithNoOperator())
            return new CommandResult(OpsText.EErrorIds.NoOperatorActive);

         if (!CS.GuestCheck.CheckTransactionIsActive && !AllowedWithNoTransaction())
            return new CommandResult(OpsText.EErrorIds.NoTransactionActive);

         // Void mode is read from the line flags of the current entry.
         if (CS.LineFlags.TF_VOID && !AllowedInVoidMode())
            return new CommandResult(OpsText.EErrorIds.NotAllowedInVoidMode);

         return AllowCommand();
      }

      /// <summary>
      /// Wraps the update in its own profiler event. Derived handlers may call it directly as well
      /// as through Run.
      /// </summary>
      protected void PostCommandUpdate()
      {
         using (new ApplicationProfilerEvent("PostCommandUpdate", (string)null))
         {
            RunPostCommandUpdate();
         }
      }

      private void RunPostCommandUpdate()
      {
         // During waste, automatic discounts and on-the-fly combo recognition are switched off
         // before anything else, even with no active transaction.
         if (CS.GuestCheck.IsWasteActive)
         {
            CS.AddAutomaticDiscounts = false;
            CS.DoAutoComboOnFly = false;
         }

         // With no active transaction, the pending flags below are left untouched and carry over
         // to a later command.
         if (!CS.GuestCheck.CheckTransactionIsActive)
            return;

         // Selecting a detail line skips combo recognition, bakery tax and automatic discounts,
         // but pending totals and sorting still run.
         if (InitiatingCommand.Command != OpsCommandType.DetailSelected)
         {
            if (CS.DoAutoComboOnFly)
            {
               AutoComboRecognition.RunAutoComboCheckIfNeeded(OP);
               CS.DoAutoComboOnFly = false;
            }

            if (CS.DoBakeryTax)
            {
               // The bakery rule can change taxes, so it forces a totals recalculation below.
               CS.ExecuteBakeryRule(OP.MIGroupDetailList, OP.OverrideTaxClassList);
               CS.DoCalculateTotals = true;
               CS.DoBakeryTax = false;
            }

            // When totals are pending, they are recalculated first so discounts are reapplied
            // against current amounts. If reapplying changed something, or filtering is active,
            // totals and sort order are flagged again.
            if (CS.AddAutomaticDiscounts && CS.AutoDiscountsActive)
            {
               if (CS.DoCalculateTotals)
               {
                  CS.CalculateTotals();
                  CS.DoCalculateTotals = false;
                  CS.GuestCheck.DoNotResetPreviousBalance = false;
               }

               CS.AddAutomaticDiscounts = false;

               if (CS.ReapplyAutomaticDiscounts(OP) || CS.GuestCheck.FilteringActive)
               {
                  CS.DoCalculateTotals = true;
                  CS.DoSortCheckDetail = true;
               }
            }
         }

         // CalculateTransTotalsPending on the guest check triggers the same recalculation and
         // UpdatePCD call as the session flag.
         if (CS.DoCalculateTotals || CS.GuestCheck.CalculateTransTotalsPending)
         {
            CS.CalculateTotals();
            CS.UpdatePCD(false);
         }

         if (CS.DoSortCheckDetail)
            CS.SortCheckDetail();

         // UpdateLastAction reads the same flags before they are cleared below, so it must stay
         // ahead of the resets.
         if (CS.DoCalculateTotals || CS.GuestCheck.CalculateTransTotalsPending)
            OP.UpdateLastAction();

         // All three flags are reset after use so the next command starts with none pending.
         CS.DoSortCheckDetail = false;
         CS.DoCalculateTotals = false;
         CS.GuestCheck.CalculateTransTotalsPending = false;

         // A one-shot request to clear the detail selection; its flag is reset right after
         // clearing.
         if (CS.LineFlags.TF_CLEAR_DETAIL_SELECTION)
         {
            CS.ClearDetailSelections();
            CS.LineFlags.TF_CLEAR_DETAIL_SELECTION = false;
         }
      }

      /// <summary>
      /// Unlike the post-command update, this always reapplies automatic discounts, recalculates
      /// and sorts, whatever the flags say. Only the first recalculation depends on pending totals
      /// and active automatic discounts, and DoCalculateTotals is cleared only in that case.
      /// </summary>
      protected void ApplyAutomaticUpdates()
      {
         if (CS.DoCalculateTotals && CS.AutoDiscountsActive)
         {
            CS.CalculateTotals();
            CS.DoCalculateTotals = false;
         }

         CS.ReapplyAutomaticDiscounts(OP);
         CS.CalculateTotals();
         CS.SortCheckDetail();
      }

      /// <summary>
      /// Hands the processor, command and command processor to another handler. KeyboardData is not
      /// copied, so the target keeps its own buffer.
      /// </summary>
      protected void CopyInitialStateTo(CommandHandlerBase other)
      {
         other.OpsProcessor = this.OpsProcessor;
         other.InitiatingCommand = this.InitiatingCommand;
         other.CommandProcessor = this.CommandProcessor;
      }

      /// <summary>
      /// The reverse copy also takes the other handler's KeyboardData.
      /// </summary>
      protected void CopyInitialStateFrom(CommandHandlerBase other)
      {
         this.OpsProcessor = other.OpsProcessor;
         this.InitiatingCommand = other.InitiatingCommand;
         this.KeyboardData = other.KeyboardData;
         this.CommandProcessor = other.CommandProcessor;
      }

      /// <summary>
      /// Only TransState is carried back.
      /// </summary>
      protected void CopyFinalStateFrom(CommandHandlerBase other)
      {
         this.TransState = other.TransState;
      }

      /// <summary>
      /// ChainTo does not copy TransState back. CallTo does, so the caller continues in the state
      /// the called handler left.
      /// </summary>
      protected CommandResult ChainTo(CommandHandlerBase to)
      {
         CopyInitialStateTo(to);
         return to.Run();
      }

      protected CommandResult CallTo(CommandHandlerBase to)
      {
         CopyInitialStateTo(to);
         CommandResult r = to.Run();
         CopyFinalStateFrom(to);
         return r;
      }

      protected CommandResult DoSignIn(string magCardEntry)
      {
         SignIn si = new SignIn();

         CopyInitialStateTo(si);

         // The entry text is put on the sign-in handler's command, and MagCardUsedForEntry is true
         // only for a non-empty entry. As with CallTo, TransState is copied back afterwards.
         si.InitiatingCommand.Text = magCardEntry;
         si.MagCardUsedForEntry = String.IsNullOrEmpty(magCardEntry) ? false : true;

         CommandResult r = si.Run();
         CopyFinalStateFrom(si);

         return r;
      }

      protected CommandResult DoSignOut()
      {
         CommandHandlerBase so = new SignOut();

         CopyInitialStateTo(so);

         CommandResult r = so.Run();
         CopyFinalStateFrom(so);

         return r;
      }

      /// <summary>
      /// Lets a caller hand its own keyboard buffer to this handler before Run.
      /// </summary>
      public void SetMyKeyboard(KeyboardData kd)
      {
         this.KeyboardData = kd;
      }

      #endregion

      #region CheckInProgress stuff

      /// <summary>
      /// check for quantity
      /// </summary>
      /// <param name="entryRequired">true if entry is required, or new entry is needed</param>
      /// <returns>
      /// Success or failure codes
      /// </returns>
      protected CommandResult CheckForQuantityEntry(bool entryRequired)
      {
         // Keyboard input takes priority: it is read within NumberRange.Quantity and stored as the
         // line count, and the buffer is not cleared here. With no input, the call succeeds and
         // leaves the count unchanged unless entry is required.
         if (!KeyboardData.IsEmpty)
         {
            int n = 1;
            // A read failure returns the reader's own result.
            if (!KeyboardData.Read(out n, NumberRange.Quantity, OP.OpsNumberFormatInfo))
               return KeyboardData.LastReadResult;

            CS.LineTotals.Count = n;
         }
         else if (entryRequired)
            return new CommandResult(OpsText.EErrorIds.NoQuantityEntered);

         return CommandResult.Success;
      }

      #endregion

      #region Range Validations

      protected CommandResult ValidateNumberRange(long min, long max, OpsText.EErrorIds errorId)
      {
         // Bounds are inclusive. On failure the error is given the number, min and max in that
         // order. Example: number 9 with range 1 to 8 fails with the arguments 9, 1, 8.
         if ((InitiatingCommand.Number < min) || (InitiatingCommand.Number > max))
         {
            object[] args = { InitiatingCommand.Number, min, max };
            return new CommandResult(errorId, args);
         }

         return CommandResult.Success;
      }

      protected CommandResult ValidateRvcIndex(OpsText.EErrorIds errorId)
      {
         // Overwrites the command's Number with its Index before the 1 to 8 check, so later reads
         // of Number see the index.
         InitiatingCommand.Number = InitiatingCommand.Index;
         return ValidateNumberRange(1, 8, errorId);
      }

      protected CommandResult IdentifyRvcByIndex(out RevCtrID rvcId)
      {
         // Retrieve from index
         rvcId = CS.UwsDef.RevenueCenters.GetRvcByIndex((short)InitiatingCommand.Index);
         // GetRvcByIndex gives 0 when no revenue center sits at that index. rvcId is assigned
         // either way, so callers receive it even on failure.
         if (rvcId == 0)
            return new CommandResult(OpsText.EErrorIds.RvcNotFound);

         // Verify that the RVC reported by PosControl actually exists in the database
         if (OP.RvcExistsInDatabase(rvcId) == false)
            return new CommandResult(OpsText.EErrorIds.RvcNotFound);

         // Figure out the HierStructId for the RVC that the index points to
         long rvcHierarchyStructureId = DS.RevCtrID_To_HierStrucID((int)rvcId);
         // A zero hierarchy structure ID is reported as a bad data store reply rather than as a
         // missing revenue center.
         if (rvcHierarchyStructureId == 0)
            return new CommandResult(OpsText.EErrorIds.InvalidReplyFromDs);

         // Read the RVC parameters for this RVC
         DbRevenueCenterParameter rvcParameters = DS.ReadRevenueCenterParameter((int)rvcId);

         // Now confirm that the HierStructId of the RVCs parameters record matches what we expect
         if ((rvcParameters == null) || (rvcParameters.HierStrucID != rvcHierarchyStructureId))
            return new CommandResult(OpsText.EErrorIds.RvcNotFound);              // should never see this, but just in case

         return CommandResult.Success;
      }

      #endregion


      #region Employee ID or Number

      protected bool PromptForEmployeeIdNumber(OpsText.ETitlesIds title,
                                               OpsText.EPromptsIds prompt,
                                               out DbEmployee emplDef)
      {
         // Loops until a valid employee is read or the operator cancels. emplDef is reset on each
         // pass, so a cancel returns false with null.
         while (true)
         {
            emplDef = null;

            EmployeeIDNumberRequest req =
               new EmployeeIDNumberRequest();
            req.Title = new TransTextString(title, OP.Text);
            req.Prompt = new TransTextString(prompt, OP.Text);
            if (!OP.RunRequest(req))
               return false;

            // An unknown ID number shows an error through EmployeeIsValid, and the loop prompts
            // again instead of returning.
            emplDef = OP.DataStore.ReadEmployeeByIdNumber(req.Value);

            if (EmployeeIsValid(emplDef))
               break;
         }

         return true;
      }

      protected bool PromptForEmployeeNumber(OpsText.ETitlesIds title,
                                             OpsText.EPromptsIds prompt,
                                             out DbEmployee emplDef)
      {
         // Same loop as above, but keyed by employee number with no range limit on the input.
         while (true)
         {
            emplDef = null;

            NumericRequest req = new NumericRequest();
            req.Init(OP.Text, title, prompt, NumberRange.NoRange);

            if (!OP.RunRequest(req))
               return false;

            int num = (int)req.Value;
            emplDef = OP.DataStore.ReadEmployeeByNum(num);

            if (EmployeeIsValid(emplDef))
               break;
         }

         return true;
      }

      private bool EmployeeIsValid(DbEmployee emplDef)
      {
         // Both checks show their error before returning false, so the prompting loops only need
         // to repeat.
         if (emplDef == null)
         {
            OP.ShowError(OpsText.EErrorIds.EmployeeNotFound);
            return false;
         }

         if (emplDef.IdNumber == 0)    // can happen if IdNumber field is blank in the database for an Employee Record
         {
            OP.ShowError(OpsText.EErrorIds.EmployeeIdInvalid);
            return false;
         }
         return true;
      }

      #endregion

      #region GetTableNumber

      /// <summary>
      /// Both overloads pass this handler's KeyboardData, so the processor's table lookup works
      /// from this handler's buffer.
      /// </summary>
      protected bool GetTableNumber(out Int32  tableNumber, Enum title, Enum prompt, int tableRvcId = 0)
      {
         return OP.GetTableNumber(out tableNumber, title, prompt, KeyboardData, tableRvcId);
      }

      internal bool GetTableNumber(out int tableNumber, out DbDiningTable diningTable, 
         Enum title, Enum prompt)
      {
         return OP.GetTableNumber(out tableNumber, out diningTable, title, prompt, KeyboardData);
      }

      #endregion GetTableNumber

      #region GetPercentageFromKeyboardAreaOrUser

      /// <summary>
      /// get Percentage From The User
      /// </summary>
      /// <param name="titleId">tittle of the prompt</param>
      /// <param name="name1">Name of the Discount</param>
      /// <returns>Success or failure codes</returns>
      protected CommandResult GetPercentageFromKeyboardAreaOrUser(
               OpsText.ETitlesIds titleId, DbStringEntry name1)
      {
         // Loops until a percentage of 100 or less is accepted or the prompt is cancelled.
         while (true)
         {
            if (!KeyboardData.IsEmpty)
            {
               decimal percent;

               // A bad keyboard value clears the buffer and shows the reader's error, so the next
               // pass prompts the operator instead.
               if (!KeyboardData.Read(out percent, OP.OpsNumberFormatInfo))
               {
                  KeyboardData.Clear();
                  OP.ShowError(KeyboardData.LastReadResult);
                  continue;
               }

               // The buffer is cleared after a good read too, so a later rejection in this loop
               // also falls through to a prompt.
               KeyboardData.Clear();
               CS.LineTotals.Percent = percent;
            }
            else
            {
               PercentRequest req = new PercentRequest();
               req.Init(OP.Text, titleId, OpsText.EPromptsIds.Percentage, name1);

               if (!OP.RunRequest(req))
                  return CommandResult.Cancelled;

               // A zero entered at the prompt is refused, but a zero typed in the keyboard area
               // passes as 0%.
               if (req.Value == 0)
               {
                  OP.ShowError(OpsText.EErrorIds.NoPercentage);
                  continue;
               }

               CS.LineTotals.Percent = req.Value;
            }

            // The stored value becomes a fraction. Example: 15 becomes 0.15 and is kept; 150
            // becomes 1.50, fails the 1.00 limit, is reset to 0, and the loop asks again.
            CS.LineTotals.Percent *= (decimal)0.01;      /* convert percentage to decimal */
            if (CS.LineTotals.Percent <= (decimal)1.00)   /* 100% or less? */
               break;

            OP.ShowError(OpsText.EErrorIds.InvalidDiscountAmt);
            CS.LineTotals.Percent = 0;
         }

         return CommandResult.Success;
      }

      #endregion GetPercentageFromKeyboardAreaOrUser

      #region GetEmployeeFromUser

      public CommandResult GetEmployeeFromUserByPayrollId(
            OpsText.ETitlesIds titleId,
            OpsText.EPromptsIds promptId, ref DbEmployee employee)
      {
         // Loops until a payroll ID matches. On cancel, employee keeps the caller's value if no
         // lookup ran yet, otherwise the null from the last failed lookup.
         while (true)
         {
            string restrictedAccessEmployeeIDItem = string.Empty;

            if (!OP.GetStringFromUser(titleId, promptId, true, out restrictedAccessEmployeeIDItem))
               return CommandResult.Cancelled;

            employee = DS.ReadEmployeeByPayrollID(restrictedAccessEmployeeIDItem);
            if (employee != null)
               break;

            OP.ShowError(OpsText.EErrorIds.EmployeeNotFound);
         }

         return CommandResult.Success;
      }


      public CommandResult GetEmployeeId(
         OpsText.ETitlesIds titleId,
         OpsText.EPromptsIds promptId, out long idNumber)
      {
         idNumber = 0;

         if (!KeyboardData.IsEmpty)
         {
            // Keyboard input is read within NumberRange.EmployeeIdNumber and cleared only after a
            // good read. A bad read returns its result with the buffer kept.
            if (!KeyboardData.Read(out idNumber, NumberRange.EmployeeIdNumber, OP.OpsNumberFormatInfo))
               return KeyboardData.LastReadResult;

            KeyboardData.Clear();
         }
         else
         {
            // With nothing typed, the ID is prompted for. A cancel returns Cancelled with idNumber
            // still 0.
            EmployeeIDNumberRequest req = new EmployeeIDNumberRequest(true);
            req.Init(OP.Text, titleId, promptId);

            if (!OP.RunRequest(req))
               return CommandResult.Cancelled;

            idNumber = req.Value;
         }

         return CommandResult.Success;
      }

      #endregion GetEmployeeFromUser

      #region GetCheckNumber

      /// <summary>
      /// get The Check Number From KeyBoardArea or in case no number had been 
      /// entered by the user then request it .
      /// </summary>
      /// <param name="title">check Name</param>
      /// <returns>Success or failure codes</returns>
      protected int GetCheckNumber(OpsText.ETitlesIds title)
      {
         int chkNum = 0;

         // Accepts 1 to 999999999 from the buffer or a prompt. On failure or cancel 0 is returned,
         // which lies outside that range and so marks that no check number was obtained.
         if (!OP.GetNumberFromKeyboardAreaOrUser(title,
            OpsText.EPromptsIds.ChkNum,
                           KeyboardData, 1,
                           999999999, out chkNum))
         {
            return 0;
         }

         return chkNum;
      }

      protected bool GetNewCheckNumber(out int result)
      {
         // The range comes from the workstation, or from the revenue center when it uses its own
         // check numbers, and out-of-range ends are then replaced. Example: min 0 and max 5000
         // gives 1 to 5000; min 700 and max 100 gives the full 1 to 999999999.
         int min = CS.UwsDef.SarChkNumMin;
         int max = CS.UwsDef.SarChkNumMax;

         if (CS.RvcParm.General.UseRvcCheckNumbers)
         {
            min = CS.RvcParm.CheckNumber.MinCheck;
            max = CS.RvcParm.CheckNumber.MaxCheck;
         }

         if (min < 1 || min > 999999999)
            min = 1;

         if (max < 1 || max > 999999999)
            max = 999999999;

         if (min > max)
         {
            min = 1;
            max = 999999999;
         }

         return OP.GetNumberFromKeyboardAreaOrUser(
            OpsText.ETitlesIds.NewCheck, OpsText.EPromptsIds.ChkNum,
            KeyboardData,
            min, max, out result);
      }


      /// <summary>
      /// gets the check name from the request.
      /// </summary>
      /// <param name="inputTitleID">input title id to pass down to the
      /// title of the AplhaRequest box .</param>
      /// <param name="checkName">the check name</param>
      /// <returns>true if operation was successful. false in case the user had cancelled</returns>
      protected bool GetCheckName(OpsText.ETitlesIds inputTitleID, out string checkName)
      {
         while (true)
         {
            // Buffered text is taken and cleared, so if it is too long the next pass prompts the
            // operator.
            if (!KeyboardData.IsEmpty)
            {
               checkName = KeyboardData.Text;
               KeyboardData.Clear();
            }
            else
            {
               AlphaRequest req = new AlphaRequest();
               req.Init(OP.Text, inputTitleID, OpsText.EPromptsIds.ChkNameOrTableNum);

               // A cancel returns false with a null name.
               if (!OP.RunRequest(req))
               {
                  checkName = null;
                  return false;
               }

               checkName = req.Value;
            }

            // Names up to MAXCHECKNAMELEN characters, 20 by default, are accepted. A 21-character
            // name shows ReferenceEntryLong with the limit and loops.
            if (checkName.Length <= this.MAXCHECKNAMELEN)
               break;

            OP.ShowError(OpsText.EErrorIds.ReferenceEntryLong, MAXCHECKNAMELEN);
            checkName = null;
         }

         return true;
      }
      #endregion

      #region ReferenceEntries

      /// <summary>
      /// Get Reference From CS InputList Buffer ,Validate Employee Reference &
      /// If exists .In case requed then request the employee reference
      /// from the user
      /// </summary>
      /// <param name="title">title of the prompt</param>
      /// <param name="name">name of the prompt</param>
      /// <param name="reference">reference number that could be enetered by the employee</param>
      /// <returns>true if the employee reference could be found . false if user cancels.</returns>
      protected CommandResult GetReferenceEntry(System.Enum title, System.Enum text,
         out string reference)
      {
         // Both overloads forward to the processor; this one takes a text ID for the prompt, the
         // next a name entry and a maximum length.
         return OP.GetReferenceEntry(title, text, out reference);
      }

      protected CommandResult GetReferenceEntry(System.Enum title, DbStringEntry name,
         int maxLength, out string reference)
      {
         return OP.GetReferenceEntry(title, name, maxLength, out reference);
      }
      #endregion

      #region GetKeyboardCount

      /// <summary>
      /// Get Keyboard Count.
      /// </summary>
      /// <param name="min">minimum number expected</param>
      /// <param name="max">maximum number expected</param>
      /// <param name="result">the number gathered from keyboard area</param>
      /// <param name="deflt">default value</param>
      /// <returns>true if no problem was encountered</returns>
      protected bool GetKeyboardCount(int min, int max, out int result, int deflt)
      {
         // The default becomes the result whenever the buffer is empty, and the call then returns
         // true without prompting.
         result = deflt;
         bool ret = true;

         if (!KeyboardData.IsEmpty)
         {
            // Read applies min and max, and a failure shows its error and returns false. The
            // buffer is cleared either way.
            if (!KeyboardData.Read(out result, min, max, OP.OpsNumberFormatInfo))
            {
               OP.ShowError(KeyboardData.LastReadResult);
               ret = false;
            }

            KeyboardData.Clear();
         }

         return ret;
      }
      #endregion

      /// <summary>
      /// if the employee has no check name on file then the method 
      /// returns the first name or last name that is on file .
      /// </summary>
      /// <param name="empl">DbEmployee object of the employee that needs the employee's
      /// name for check</param>
      /// <returns>string that contains name of the employee.In case the 
      /// employee had no name on file then it returns an empty string</returns>
      public static string GetEmplCheckName(DbEmployee empl)
      {
         // A null employee yields an empty string instead of throwing.
         if (empl == null)
            return string.Empty;

         return empl.CheckNameOrFirstNameOrLastName;
      }

      public static CommandResult PartialTenderRequireFinalizeRestriction(CheckSession CS)
      {
         // Static so it can run against any check session. When partial tenders are not allowed,
         // the payment flag is refreshed first, and then any payment already on the check blocks
         // the command.
         if (CS.RvcParm.Confirm.NoPartialTender)
         {
            CS.GuestCheck.CheckForPaymentOnCheck();
            if (CS.GuestCheck.TF_PAYMENT_ON_CHK)
            {
               return new CommandResult(OpsText.EErrorIds.ReqPaymentNotPermitted);
            }
         }

         return CommandResult.Success;
      }

      /// <summary>
      /// Menu item entry runs its state mask, then the privilege to add to or partly void another
      /// employee's check, then the partial tender rule, stopping at the first failure.
      /// </summary>
      protected CommandResult MenuItemAllowCommand()
      {
         // check for min state and proper privileges
         CommandResult res = TestState(CommandHandlerBase.TestStartFastTransIfNeeded |
            CommandHandlerBase.TestCheckPickedUp | CommandHandlerBase.TestCoversEntered |
            CommandHandlerBase.TestTableEntered | CommandHandlerBase.TestCheckIdEntered |
            CommandHandlerBase.TestTenderRequired | CommandHandlerBase.TestMemoTenderRequired |
            CommandHandlerBase.TestTransFileFull | CommandHandlerBase.TestValidSalesLevel |
            CommandHandlerBase.TestCreditCardRequired | CommandHandlerBase.TestNotCreditCardPosting |
            CommandHandlerBase.TestNotClosedCheckAdjust | CommandHandlerBase.TestNoChangeOnCheck |
            CommandHandlerBase.TestCashierActive | CommandHandlerBase.TestSalesNotDisallowed);

         if (res.IsFailed)
            return res;

         res = OP.CheckPrivToAddToOtherEmplCheck(
            Elmetor.PosCore.DataStore.TransactionPrivileges.VoidPart |
            Elmetor.PosCore.DataStore.TransactionPrivileges.AddToOtherEmplCheck);

         if (res.IsFailed)
            return res;

         res = PartialTenderRequireFinalizeRestriction(CS);

         return res;
      }

      /// <summary>
      /// Begins a fast transaction when no transaction is active.
      /// </summary>
      internal CommandResult CheckFastTransaction()
      {
         // Starts a check through a BeginCheck handler when none is active. With an active
         // transaction it returns Success at once.
         if (!CS.GuestCheck.CheckTransactionIsActive)
         {
            CommandHandlerBase bc = new BeginCheck();

            CopyInitialStateTo(bc);

            // The fast transaction flag is set before BeginCheck runs and cleared again if it
            // fails. TransState is copied back only on that failure path.
            CS.GuestCheck.BegunAsFastTransaction = true;
            CommandResult r = bc.Run();
            if (r.IsFailed)
            {
               CopyFinalStateFrom(bc);
               CS.GuestCheck.BegunAsFastTransaction = false;
               return r;
            }
         }

         return CommandResult.Success;
      }

      protected CommandResult OptionallyCheckCashDrawerAssignedAndClosedBeforeNewTransaction()
      {
         CommandResult res = CommandResult.Success;

         // Drawer selection runs only when cash management is off and the workstation forbids
         // transactions without a cash drawer. The chosen drawer number is not used further here.
         if (!OP.CheckSession.RvcParm.CmParameter.EnableCashManagement && OP.UwsDef.NoTransWithoutCashDrawer)
         {
            int drawer = 0;
            res = CashDrawers.SelectAndValidateCashDrawer(OP, out drawer);
         }

         if (res.IsFailed)
            return res;

         // The closure step runs whenever the drawer check passed or was skipped, and its result
         // is not examined.
         CashDrawers.CompulseCashDrawerClosure(OP, this, 0);
         return CommandResult.Success;
      }

      /// <summary>
      /// Converts a cash management result into a command result, logging failures.
      /// </summary>
      protected CommandResult CmCheck(CMResult cmResult)
      {
         // Client request failures and internal failures log the last cash management error when
         // one exists, and each maps to its own error ID.
         if (cmResult == CMResult.ClientRequestFailed)
         {
            OpsLogger.LogAlways("Cash Management client request failed: ");
            if (OP.CashManagement != null && OP.CashManagement.LastError != null)
               OpsLogger.LogAlways(OP.CashManagement.LastError.Message);

            return new CommandResult(OpsText.EErrorIds.CashManagementRequestFailed);
         }

         if (cmResult == CMResult.InternalFailure)
         {
            OpsLogger.LogAlways("Cash Management internal failure: ");
            if (OP.CashManagement != null && OP.CashManagement.LastError != null)
               OpsLogger.LogAlways(OP.CashManagement.LastError.Message);

            return new CommandResult(OpsText.EErrorIds.CashManagementInternalFailure);
         }

         // Any other non-success code is shown to the operator by name and returns Cancelled
         // rather than a failure.
         if (cmResult != CMResult.Success)
         {
            string msg = OP.Text.GetString(OpsText.EErrorIds.CashManagementError);
            OP.OpsContext.ShowError(string.Format(msg, cmResult.ToString()));
            OpsLogger.LogAlways("Cash Management Error : " + cmResult.ToString());
            return CommandResult.Cancelled;
         }

         return CommandResult.Success;
      }

      public CommandResult DoTransactionCancel()
      {
         // Runs a TransactionCancel handler the same way CallTo does, copying TransState back.
         CommandHandlerBase tc = new TransactionCancel();

         CopyInitialStateTo(tc);

         CommandResult r = tc.Run();
         CopyFinalStateFrom(tc);

         return r;
      }

      public CommandResult DoTransactionCancel(bool isSignOut, bool isNoPrompt)
      {
         // Same as the overload above, with the handler told whether to skip user confirmation and
         // whether the cancel is part of sign-out.
         CommandHandlerBase tc = new TransactionCancel()
         {
            NoUserConfirmation = isNoPrompt,
            isSignOut = isSignOut
         };

         CopyInitialStateTo(tc);

         CommandResult r = tc.Run();
         CopyFinalStateFrom(tc);

         return r;
      }

      protected internal CommandResult ParentDetailIsComplete()
      {
         DbMenuItemDetail parent =
            CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem) as DbMenuItemDetail;
         CommandResult res = CommandResult.Success;

         // No parent item, or one that is not a menu item detail, counts as complete.
         if (parent != null)
            res = MICompleteness.IsItemComplete(OP, parent, false);

         return res;
      }

      private CommandResult IsCommandImplemented(OpsCommandType commandType)
      {
         CommandResult res = CommandResult.Success;

         // Only TransferTablePush is reported as not implemented; every other command type passes.
         if (commandType == OpsCommandType.TransferTablePush)
            return CommandResult.NotImplemented;

         return res;
      }

      /// <summary>
      /// Removes the tax exempt reference entries from the check.
      /// </summary>
      public void RemoveTaxExemptCheckReference()
      {
         List<CheckDetailItem> toRemove = new List<CheckDetailItem>();

         // Reference detail items with subtype number 17 are collected first and removed in a
         // second loop, so the parent list is not changed while it is being enumerated.
         foreach (CheckDetailItem item in CS.GuestCheck.Detail.GetParentList())
         {
            if (item is DbReferenceDetail)
            {
               DbReferenceDetail reference = item as DbReferenceDetail;
               if (reference.SubTypeNum == 17)
                  toRemove.Add(reference);
            }
         }

         foreach (CheckDetailItem item in toRemove)
            CS.GuestCheck.Detail.RemoveParentItem(item, true);
      }

      protected bool IsTransactionLocked()
      {
         // A locked status shows TransactionLocked before returning true, so callers only need to
         // stop.
         if (OP.DataStore.CheckLockUnlockStatus(OP.OpsContext.WorkstationID, 0, QueryIndex.TransactionLockStatus))
         {
            OP.ShowError(OpsText.EErrorIds.TransactionLocked);
            return true;
         }

         return false;
      }

      public CommandResult RefreshQuote()
      {
         // Defaults both ignore options to false.
         return this.RefreshQuote(false, false);
      }

      public CommandResult RefreshQuote(bool ignoreFulfillmentMethodFeeVoidFlag, bool ignoreFulfillmentMethodUpdate = false)
      {
         // Runs a RefreshQuote handler with the two options set, copying TransState back
         // afterwards.
         RefreshQuote rq = new RefreshQuote();
         rq.IgnoreFulfillmentMethodFeeVoidFlag = ignoreFulfillmentMethodFeeVoidFlag;
         rq.IgnoreFulfillmentMethodUpdate = ignoreFulfillmentMethodUpdate;

         CopyInitialStateTo(rq);

         CommandResult r = rq.Run();
         CopyFinalStateFrom(rq);

         return r;
      }


   }
}
