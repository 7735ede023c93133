namespace Elmetor.Ops.State
{
	using EGateway = Elmetor.LES.EGateway;
	using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
	using MenuLevelType = Elmetor.PosCore.DataStore.MenuLevelType;
	using LogUtils = Elmetor.EGatewayHandlerCommon.LogUtils;
	using LogHelper = Elmetor.EGatewayHandlerCommon.LogHelper;

	using Elmetor.LES.MWS.Utils;
	using Elmetor.Ops.CashManagement;
	using Elmetor.Ops.CommandHandlers;
	using Elmetor.Ops.ComboMeal;
	using Elmetor.Ops.Hardware;
	using Elmetor.Ops.OpsText;
	using Elmetor.Ops.PosCoreText;
	using Elmetor.PosCore.Checks;
	using Elmetor.PosCore.Common;
	using Elmetor.PosCore.Common.Classes;
	using Elmetor.PosCore.DataStore;
	using Elmetor.PosCore.DataStore.DbRecords;
	using ExtensibilityDataInfo = Elmetor.PosCore.DataStore.DbRecords.ExtensibilityDataInfo;
	using Elmetor.PosCore.Extensibility;
	using Elmetor.PosCore.Extensibility.Ops;
	using Elmetor.PosCore.Posting;
	using Elmetor.PosCore.Printing;
	using Elmetor.PosCore.Text;
	using Elmetor.PosCore.Transaction;
	using Elmetor.Printing;

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;

	/// <summary>
	/// Per-check state for one OpsProcessor. Values such as RvcParm, EmplSession and TransState are
	/// read from the processor each time they are used, so a change in the processor's transaction
	/// state shows up here with no copy to refresh.
	/// </summary>
	internal class CheckSession : Elmetor.PosCore.Printing.IPrintInfo
	{
		// MenuLevelsState exists to save and restore the current state of the menu levels.
		public class MenuLevelState : Dictionary<int, int>
		{
			/// <summary>
			/// Main and Sub hold the active main and sub level indices. The dictionary entries hold
			/// the default custom ("other key") levels, mapped from menu level object number to
			/// level index.
			/// </summary>
			public int Main = 0;
			public int Sub = 0;
		}

		#region Debugging
        /// <summary>
        /// Provides a debug-friendly string representation of all pertinent check state information.
        /// </summary>
        /// <returns></returns>
		public string ToDebugString()
		{
			var lines = new System.Text.StringBuilder();

			lines.AppendLine("GUEST CHECK");
			// A check number above zero is the test for an active check; the detail lines are
			// listed only in that case.
			if (GuestCheck.CheckNumber > 0)
			{
				AddPair(lines, "CheckNumber", GuestCheck.CheckNumber);
				AddPair(lines, "Guid", GuestCheck.Guid);
				AddPair(lines, "CheckOpenTime", GuestCheck.CheckOpenTime);
				lines.AppendLine();
				lines.AppendLine("GUEST CHECK DETAIL");
				int i = 1;
				foreach (CheckDetailItem item in GuestCheck.Detail.Items)
				{
					// Detail lines are numbered from 1 in the order the check's Detail.Items
					// yields them.
					AddPair(lines, string.Format("[{0}]", i++), item.ToString());
				}
				lines.AppendLine();
			}
			else
			{
				lines.AppendLine("No check active\n");
			}

			lines.AppendLine("STATE");
			AddPair(lines, "ActiveMainLevel", ActiveMainLevel);
			AddPair(lines, "ActiveSubLevel", ActiveSubLevel);
			foreach (int key in m_ActiveMenuLevels.Keys)
			{
				AddPair(lines, $"Active Level {key}", m_ActiveMenuLevels[key]);
			}
			AddPair(lines, "DefaultMainLevel", DefaultMainLevel);
			AddPair(lines, "DefaultSubLevel", DefaultSubLevel);
			foreach (int key in m_DefaultMenuLevels.Keys)
			{
				AddPair(lines, $"Default Level {key}", m_DefaultMenuLevels[key]);
			}
			lines.AppendLine();
			return lines.ToString();
		}

		private void AddPair(System.Text.StringBuilder sb, string title, object thing)
		{
			// A null value is printed as "(null)" so that ToString is never called on null; each
			// pair ends with a bare "\n" rather than the platform newline.
			if (thing is null) thing = "(null)";
			sb.AppendFormat("{0} {1}\n", title, thing.ToString());
		}

		#endregion

		#region Fields

		// Fields that are true anywhere this session instance is referenced.
		internal SortedCheckDetail SortedDetail;
		/// <summary>
		/// Cache of the automatic discount definitions, filled by FindAndAddAutomaticDiscounts on
		/// its first run; in this class it is assigned only while it is still null.
		/// </summary>
		internal List<DbDiscount> AutoDiscounts;
		internal ComboMeals ComboMeal;


		internal bool ClearSelectionsIfComboCompletes;

		/// <summary>
		/// Deferred-work flags. SetFlagsToSortDetailAndCalcTotals sets the sort and totals flags,
		/// the discount-removal methods also set AddAutomaticDiscounts, and ClearCheckCalc resets
		/// all six flags at once.
		/// </summary>
		internal bool DoCalculateTotals;
		internal bool DoSortCheckDetail;
		internal bool DoAutoComboOnFly;
		internal bool AddAutomaticDiscounts;
		internal bool DoBakeryTax;
		internal bool PriceLevelChangeActive;
		private int m_ActiveMainLevel = 0;
		private int m_ActiveSubLevel;
		private int m_DefaultMainLevel = 0;
		private int m_DefaultSubLevel;
		internal DbKey.EmployeeID TransactionVoidAuthEmplId;

		private long m_DefaultCheckEventID = 0;
		internal string TaxExemptRefNum;
		/// <summary>
		/// Both maps go from a custom menu level's object number to its selected level index.
		/// SetDefaultCustomMenuLevels fills the default map and copies it into the active map.
		/// </summary>
		private Dictionary<int, int> m_DefaultMenuLevels = new Dictionary<int, int>();
		private Dictionary<int, int> m_ActiveMenuLevels = new Dictionary<int, int>();
		/// <summary>
		/// Filled by SetServingPeriod, either from the configured serving period or by automatic
		/// selection. It is exposed through the CurrentServingPeriod property.
		/// </summary>
		private CurrentServingPeriod CurrentServPeriod = new CurrentServingPeriod();
		private OpsProcessor m_OpsProcessor;

		/// <summary>
		/// Detail links of the selected parent and child lines. Zero means nothing is selected, and
		/// ClearDetailSelections sets both to zero.
		/// </summary>
		private int m_CurrentParentItem;
		private int m_CurrentChildItem;
		internal CheckDetailChangedHandler CheckDetailChanged;

		/// <summary>
		/// Starts from bit 0 of the RVC ScreenSort setting, is flipped by ToggleConsolidation, and
		/// is passed to SortCheckDetail whenever split-check sort mode is off.
		/// </summary>
		private bool mConsolidation;
		private const int EN_US_LOCALEID = 1033;
		private bool m_IsSplitCheckSortMode = false;
		private bool m_IsAutoBlockCheckTransferMode = false;

		/// <summary>
		/// Time budget in milliseconds that ReapplyAutomaticDiscounts gives the discount engine
		/// through FindAndAddAutomaticDiscounts.
		/// </summary>
		public const int DiscountEngineShortRunTime = 500;
		public const int DiscountEngineLongRunTime = 1500;
		/// <summary>
		/// Tax rates used by AddAutomaticDiscountsToCheck when a discount's tax class object number
		/// does not resolve to a tax class.
		/// </summary>
		private static TaxRates ZERO_TAXES;
		#endregion

		#region state keys
		/// <summary>
		/// Keys of StateDonkey. The constructor seeds every value of this enum with an empty
		/// string, so lookups by any key find an entry.
		/// </summary>
		public enum Keys {
			EmailAddresses,
			SkipCheckPrinting,
			SkipVoucherPrinting
		};

		/// <summary>
		/// Starts true. UpdateOCB sets it false after sending an active-check message and true
		/// after sending the clear message, so the clear message goes out once each time a check
		/// ends.
		/// </summary>
		private bool m_IsOCBCleared = true;

		#endregion

		/// <summary>
		/// True unless automatic discounts were disabled on the guest check, which
		/// InitializeSessionAndGuestCheckForNewCheck does when the RVC turns automatic discount
		/// calculation off.
		/// </summary>
		internal bool AutoDiscountsActive
		{
			get
			{
				return !GuestCheck.AutomaticDiscountsDisabled;
			}
		}

		internal int ActiveMainLevel
		{
			get
			{
				return m_ActiveMainLevel;
			}
			set
			{
				m_ActiveMainLevel = value;
			}
		}
		internal int ActiveSubLevel
		{
			get
			{
				return m_ActiveSubLevel;
			}
			set
			{
				m_ActiveSubLevel = value;
			}
		}

		// Defaults indices
		internal int DefaultMainLevel
		{
			get { return m_DefaultMainLevel; }
			set { m_DefaultMainLevel = value; }
		}
		internal int DefaultSubLevel
		{
			get { return m_DefaultSubLevel; }
			set { m_DefaultSubLevel = value; }
		}

		internal int CurrentParentItem
		{
			get
			{
				return (m_CurrentParentItem);
			}
			set
			{
				m_CurrentParentItem = value;
			}
		}
		internal int CurrentChildItem
		{
			get
			{
				return (m_CurrentChildItem);
			}
			set
			{
				m_CurrentChildItem = value;
			}
		}

		internal long DefaultCheckEventID
		{
			get
			{
				return m_DefaultCheckEventID;
			}
			set
			{
				m_DefaultCheckEventID = value;
			}
		}

		/// <summary>
		/// Read-only here; the value changes only through ToggleConsolidation.
		/// </summary>
		internal bool MConsolidation
		{
			get { return mConsolidation; }
		}

		// Chaining disabled.
		internal bool OrderChainingActive { get { return false; } }

		internal OpsProcessor OpsProc
		{
			get
			{
				return m_OpsProcessor;
			}
		}

		internal bool IsSplitCheckSortMode
		{
			get { return m_IsSplitCheckSortMode; }
			set { m_IsSplitCheckSortMode = value; }
		}

		internal bool IsAutoBlockCheckTransferMode
		{
			get { return m_IsAutoBlockCheckTransferMode; }
			set { m_IsAutoBlockCheckTransferMode = value; }
		}

		// Constructors
		internal CheckSession(OpsProcessor opsProcessor)
		{
			// Field initializers (GuestCheck, KdsState, the menu level maps and StateDonkey) have
			// already run, so the body can use those objects at once.
			this.m_OpsProcessor = opsProcessor;

			// Assignment to GuestCheck.AuthState performs an action that is 
			// a prerequisite for StillOwnCheck()
			GuestCheck.AuthState = opsProcessor.OpsAuthenticationState;

			this.KdsState.Initialize(this);

			// The check and this session share the processor's TransactionState object.
			this.GuestCheck.TransState = this.TransState;

			// When the auto service charge defaults to off, autogratuity is left alone here;
			// ApplyAutoServiceChargeByCoverCount decides it later from the cover count.
			if (!RvcParm.General.AutoSvcDefltToOff)
			{
				this.GuestCheck.SetAutogratuityFromTransState();
			}

			//The State must be initialized before using the UI.
			SetRvcServingPeriodAndMenuLevels();
			SetDefaultOrderType();
			// Bit 0 of ScreenSort selects consolidated sorting; for example, ScreenSort 3 turns it
			// on and ScreenSort 2 leaves it off.
			mConsolidation = (RvcParm.Format.ScreenSort & 1) != 0;
						// add an handler to re-calculate guest count
			this.GuestCheck.CheckDetailChanged+=new CheckDetailChangedHandler(OnCheckDetailChanged);
			// The check asks this session for guest counts, and GetGuestCount answers from the
			// processor's dining table status list.
			this.GuestCheck.CalculateGuestCount+=new Elmetor.PosCore.DataStore.DbRecords.GuestCheck.RecalculateGuestCount(GetGuestCount);
			// The sorted detail uses the processor's number format and calls
			// CheckDetailFormatOverride so that extensibility handlers can rewrite each line.
			this.SortedDetail = new SortedCheckDetail(opsProcessor.OpsNumberFormatInfo);
			this.SortedDetail.CheckDetailFormatOverride += new CheckDetailFormatOverride(CheckDetailFormatOverride);
			// UpdateKDSCommon reads ComboMeal.IsActive, so the instance has to exist before any
			// KDS update runs.
			this.ComboMeal = new ComboMeals(opsProcessor);

			// Every Keys value starts with an empty string, so the dictionary indexer finds each
			// key.
			foreach (Keys state in CF.GetEnumValues(typeof(Keys)))
			{
				StateDonkey[state] = string.Empty;
			}

			this.DefaultCheckEventID = 0;
		}

		/// <summary>
		/// Read through the processor on every access rather than cached, so it always reflects the
		/// processor's current transaction state.
		/// </summary>
		internal TransactionState TransState
		{
			get
			{
				return this.m_OpsProcessor.TransactionState;
			}
		}

		#region Cached Data

		// Used for "unmatched item" modifers. PREFIX_MODIFIER_MENU_ITEM_BY_PRICE_MATRIX_LEVEL
		internal DbMenuItemDetail CachedPrefix { get; set; }

		// Used for "unmatched item" modifers. PREFIX_MODIFIER_MENU_ITEM_BY_PRICE_MATRIX_LEVEL_2
		internal DbMenuItemDetail CachedPrefix2 { get; set; }
		/// <summary>
		/// Defaults to a no-op so that CalculateTotals can invoke it with no null check; callers
		/// may replace it to be told after each totals calculation.
		/// </summary>
		internal System.Action<Elmetor.PosCore.DataStore.DbRecords.GuestCheck> TotalsWereCalculated = g => { };


		#endregion

		/// <summary>
		/// Single check record for the session; the constructor wires its detail-changed and
		/// guest-count events to this instance.
		/// </summary>
		internal GuestCheck GuestCheck = new GuestCheck();

		internal Elmetor.PosCore.Common.KdsDomState KdsState = new Elmetor.PosCore.Common.KdsDomState();

		internal LineTotals LineTotals = new LineTotals();

		internal LineFlags LineFlags = new LineFlags();

		internal CurrencyConversionState CurrConv = new CurrencyConversionState();

		internal DbVoidReason TransactionVoidReason = new DbVoidReason();

		internal List<CashPullBalance> ReceptacleCashPullDetail = new List<CashPullBalance>();

		/// <summary>
		/// Free-form per-check values keyed by Keys; the constructor fills each key with an empty
		/// string.
		/// </summary>
		public Dictionary<Keys, string> StateDonkey = new Dictionary<Keys, string>();

		internal void InitializeSessionAndGuestCheckForNewCheck()
		{
			// Training mode always ends up equal to the check employee's training flag, including
			// when a different transaction employee is in training.
			this.GuestCheck.Training = this.GuestCheck.CheckEmployee.Training;

			if (this.GuestCheck.CheckEmployee.EmployeeID != this.GuestCheck.TransactionEmployee.EmployeeID
				&& this.GuestCheck.TransactionEmployee.Training == true)
			{
				GuestCheck.Training = GuestCheck.CheckEmployee.Training;
			}
			// The training flag is copied into the shared transaction state so that code reading
			// TransState sees the same mode as the check.
			this.TransState.TrainingModeActive = GuestCheck.Training;
			this.GuestCheck.SetDefaultSeat(this.RvcParm.General.DefltSeat1);
			// A new check begins with automatic discounts disabled whenever the RVC has automatic
			// discount calculation turned off.
			this.GuestCheck.AutomaticDiscountsDisabled = !this.RvcParm.General.EnableAutoDscCalc;
		}

        /// <summary>
        /// When the check detail is changed.
        /// </summary>
		public void OnCheckDetailChanged()
		{
			// Forwards the guest check's detail-changed event to whoever assigned
			// CheckDetailChanged; nothing happens if no handler is set.
			if (CheckDetailChanged != null)
			{
				CheckDetailChanged();
			}
		}

		public int GetGuestCount(int diningTableID)
		{
			int guestCount = 0;
			// An unknown table gives 0 guests; for example, table 12 with a status entry whose
			// cover count is 4 returns 4.
			if (this.m_OpsProcessor.DiningTableStatusList.ContainsKey(diningTableID))
			{
				guestCount = this.m_OpsProcessor.DiningTableStatusList[diningTableID].mCurrentCoverCount;
			}
			return guestCount;
		}

		public bool CheckDetailFormatOverride(CheckDetailItem item, SortedDetailBase sortedItem)
		{
			// Uses no particular device and the operator's current language, which is the shape
			// the sorted detail's format-override callback needs.
			return CheckDetailFormatOverride(item, sortedItem, DeviceType.NullDevice, this.OpsProc.CurrentLangId);
		}

		public bool CheckDetailFormatOverride(CheckDetailItem item, SortedDetailBase sortedItem, DeviceType deviceType, int langId)
		{
			// Team-information and DTO extensibility lines are not offered to handlers and report
			// false; every other line reaches the end and returns true, whether or not a handler
			// changed it.
			if (item is DbExtensibilityDataDetail itemAsExtensibilityItem && (itemAsExtensibilityItem.ExtensibilityAppName == "Elmetor.Ops.TeamInformation" || itemAsExtensibilityItem.IsDTOExtensibilityDetail))
			{
				return false;
			}
			OpsDetailFormatQueryEventArgs eventArgs;
			eventArgs = new OpsDetailFormatQueryEventArgs(deviceType, ExtCheckDetailFromDetail(item), sortedItem.FormattedCount, sortedItem.Name.GetString(langId), sortedItem.FormattedAmount);
			// Handlers receive the current count, name and amount texts; the texts are copied back
			// only when the event reports it was handled.
			if (RaiseEvent(eventArgs))
			{
				sortedItem.FormattedCount = eventArgs.SalesCountText;
				sortedItem.FormattedAmount = eventArgs.TotalText;
				sortedItem.ExtensibilityData = eventArgs.ReturnData;
				sortedItem.UIRenderHints = eventArgs.UIRenderHints;
				// A name that the handler changed becomes a fixed string and is marked
				// FormattedName, so it is no longer looked up by language.
				if (eventArgs.NameText != sortedItem.Name.GetString(langId))
				{
					sortedItem.Name = new FixedString(eventArgs.NameText);
					sortedItem.FormattedName = true;
				}
				else if (deviceType == DeviceType.DetailDisplay)
				{
					// On the detail display an unchanged name is still pinned to its text in the
					// requested language.
					sortedItem.Name = new FixedString(sortedItem.Name.GetString(langId));
				}
			}

			// Reached for every line that is not excluded above, whether or not any handler
			// responded.
			return true;
		}

		private Elmetor.PosCore.Extensibility.Ops.CheckDetailItem ExtCheckDetailFromDetail(CheckDetailItem item)
		{
			// Wraps the record in the extensibility view that matches its detail type; any type
			// not listed falls back to the generic OpsCheckDetailItem wrapper.
			switch (item.DetailType)
			{
				case DtlType.MenuItem:
					return new OpsMenuItemDetail(item as DbMenuItemDetail, GuestCheck);
				case DtlType.Discount:
					return new OpsDiscountDetail(item as DbDiscountDetail, GuestCheck);
				case DtlType.TenderMedia:
					return new OpsTenderMediaDetail(item as DbTenderMediaDetail, GuestCheck);
				case DtlType.ServiceCharge:
					return new OpsServiceChargeDetail(item as DbServiceChargeDetail, GuestCheck);
				case DtlType.ExtensibilityData:
					return new OpsExtensibilityDataDetail(item as DbExtensibilityDataDetail, GuestCheck);
				default:
					return new OpsCheckDetailItem(item, GuestCheck);
			}
		}

		internal void PrintGiftReceipt(CommandHandlerBase handler)
		{

			// create an instance of the printdefinitions object and initialize it with basic information
			PrintDefinitions defs = new PrintDefinitions();
			// The print definitions use the guest check and customer display language of the
			// handler's processor, and its extensibility and SIM event raisers.
			InitPrinterDefinitions(defs,handler.OP.GuestCheckAndCustomerDisplayLangId);
			defs.ExtensibilityEvent = handler.OP.RaiseEvent;
			defs.SimEvent = handler.OP.RaiseSimEvent;
			PrintJob job;

			PrintCustomerGiftReceipt msg = new PrintCustomerGiftReceipt(defs);
			msg.CreatePrintJob(out job);

			// The job is submitted only when the gift receipt message produced one.
			if (job != null)
			{
				// submit the print job
				Elmetor.PosCore.Printing.PrintManager.SubmitUnsupervisedJob(job);
			}
		}

		internal void AddCondimentExtensibilityData(List<MiSortedDetail> list, DeviceType deviceType, int langId)
		{
			// Walks the condiment tree depth first: each condiment is formatted before its own
			// condiments, at any depth of nesting.
			foreach (var subitem in list)
			{
				// Loop through the sorted detail to filter the update based on the device type.
				CheckDetailFormatOverride(subitem.MenuItem, subitem, deviceType, langId);
				AddCondimentExtensibilityData(subitem.Condiments, deviceType, langId);
			}
		}

		internal int GetDefaultMenuLevel(int index)
		{
			// Returns 0 for a custom level with no default entry, the same value as an unset
			// level.
			if (this.m_DefaultMenuLevels.ContainsKey(index))
			{
				return this.m_DefaultMenuLevels[index];
			}

			return 0;
		}

		internal int GetActiveMenuLevel(int index)
		{
			if (this.m_ActiveMenuLevels.ContainsKey(index))
			{
				return this.m_ActiveMenuLevels[index];
			}

			return 0;
		}

		internal void SetActiveMenuLevel(int menuLevelNumber, int index)
		{
			// Adds the entry or overwrites it; the default map is not touched.
			this.m_ActiveMenuLevels[menuLevelNumber] = index;
		}

		internal bool SelectAutoMenuLevel()
		{
			// No employee is signed in, so menu levels are left unchanged.
			if (!EmplSession.EmployeeSignedIn)
			{
				return false;
			}

			// During an active check transaction the levels are kept unless an event asked for its
			// menu levels to be applied.
			if (m_OpsProcessor.CheckTransactionIsActive
				&& !GuestCheck.UseEventMenuLevel)
			{
				return false;
			}

			// An explicit menu level override blocks automatic selection.
			if (TF_OVERRIDE_MENU_LVL)
			{
				return false;
			}
			// The event request is consumed here, so only one pass applies it.
			GuestCheck.UseEventMenuLevel = false;
			int oldMainLevel = this.ActiveMainLevel;
			int oldSubLevel = this.ActiveSubLevel;

			// Both levels start at 0 so that each later source fills only what the sources before
			// it left unset.
			this.ActiveMainLevel = 0;
			this.ActiveSubLevel = 0;

			// Start the main/sub at current serving period indices.
			SetMenuLevelsFromCurrentServingPeriod();

			// Restore across transaction.
			if (RvcParm.General.SaveMainLevelAcrossTransaction)
			{
				// Levels saved by the processor across transactions replace the serving period
				// values when the RVC enables this and a value was saved.
				if (m_OpsProcessor.SavedMainLevelIndex != null)
				{
					this.ActiveMainLevel = m_OpsProcessor.SavedMainLevelIndex.Value;
				}
			}
			if (RvcParm.General.SaveSubLevelAcrossTransaction)
			{
				if (m_OpsProcessor.SavedSubLevelIndex != null)
				{
					this.ActiveSubLevel = m_OpsProcessor.SavedSubLevelIndex.Value;
				}
			}
            //To set the Main and Sub Menu level from the Selected Event.
            //If we have the Main and Sub Level set for a Event it will
            //override the value set to Main and Sub Level from the automatic menu level
             if (GuestCheck.EventMainMenuLevel > 0)
			{
				this.ActiveMainLevel = this.GuestCheck.EventMainMenuLevel;
			}
			if (GuestCheck.EventSubMenuLevel > 0)
			{
				this.ActiveSubLevel = this.GuestCheck.EventSubMenuLevel;
			}
			// The time is read once so that every automatic menu level entry is tested against the
			// same moment.
			var now = DateTime.Now;
			// Precedence so far: serving period, then saved levels, then event levels. Automatic
			// menu levels fill only a level that is still 0.
			if (this.ActiveMainLevel == 0 || this.ActiveSubLevel == 0)
			{
				// walk through the auto menu level list to find the first valid level set
				foreach (var pair in this.RvcParm.AutoMenuLevels)
				{
					AutoMenuLevel autoMenuLevel = pair.Value;
					if (autoMenuLevel.IsEnabled && autoMenuLevel.PeriodValid(now))
					{
						// Example: main is already 3 from the serving period and sub is 0; the
						// first enabled entry valid now has main 5 and sub 2, so main stays 3 and
						// sub becomes 2.
						if (this.ActiveMainLevel == 0)
						{
							this.ActiveMainLevel = autoMenuLevel.MainLevelIndex;
						}

						if (this.ActiveSubLevel == 0)
						{
							this.ActiveSubLevel = autoMenuLevel.SubLevelIndex;
						}

						// Only the first enabled entry whose period is valid is used, even if it
						// filled just one of the two levels.
						break;
					}
				}
			}

			// The RVC's general main and sub indices are the last fallback for a level still at 0.
			if (this.ActiveMainLevel == 0)
			{
				this.ActiveMainLevel = (int)this.RvcParm.General.MainMenuLvlIndex;
			}

			if (this.ActiveSubLevel == 0)
			{
				this.ActiveSubLevel = (int)this.RvcParm.General.SubMenuLvlIndex;
			}

			// Levels are forced into the range 1 to 8; for example, 0 or 9 becomes 1.
			if (this.ActiveMainLevel < 1 || this.ActiveMainLevel > 8)
			{
				this.ActiveMainLevel = 1;
			}

			if (this.ActiveSubLevel < 1 || this.ActiveSubLevel > 8)
			{
				this.ActiveSubLevel = 1;
			}

			// The chosen levels become the defaults that ResetCurrentParentItem restores later.
			this.DefaultMainLevel = this.ActiveMainLevel;
			this.DefaultSubLevel = this.ActiveSubLevel;

			// Custom levels are rebuilt on every selection, and their defaults also overwrite the
			// matching active entries.
			SetDefaultCustomMenuLevels();

			//Determine whether the level has changed due ot this event
			// Return true if it was done, false otherwise
			if (oldMainLevel != this.ActiveMainLevel ||
				oldSubLevel != this.ActiveSubLevel)
			{
				return true;
			}

			return false;
		}


		// Starting point for menu level keys.
		internal void SetMenuLevelsFromCurrentServingPeriod()
		{
			// Nothing changes when no valid serving period is set.
			if (CurrentServingPeriod.IsValid)
			{
				// A zero index in the serving period definition leaves the current level as it is.
				if (this.CurrentServingPeriod.Def.MainLevelIndex != 0)
				{
					this.ActiveMainLevel = this.CurrentServingPeriod.Def.MainLevelIndex;
				}

				if (this.CurrentServingPeriod.Def.SubLevelIndex != 0)
				{
					this.ActiveSubLevel = this.CurrentServingPeriod.Def.SubLevelIndex;
				}
			}
		}

		// **************************** State-relevant command execution ***********************
		public void ResetCurrentParentItem()
		{
			// Clearing the selection first means no parent item is selected while the levels
			// return to their defaults.
			this.ClearDetailSelections();

			this.ActiveMainLevel = this.DefaultMainLevel;
			this.ActiveSubLevel = this.DefaultSubLevel;
			// Re-reading the defaults from configuration also resets the active custom levels that
			// have a default entry.
			this.SetDefaultCustomMenuLevels();
		}

		public void ResetCurrentParentAndChildItem()
		{
			CheckDetailItem item = this.GuestCheck.Detail.GetItemFromDetailLink(CurrentParentItem);
			// The selection is cleared only when the parent item exists and its seat is outside
			// the current seat filter; a missing item leaves the selection as it is.
			if ((item != null) && CurrentParentItem > 0 && !this.GuestCheck.Detail.SeatFilter.Contains(item.Seat))
			{
				CurrentParentItem = 0;
				CurrentChildItem = 0;
			}
		}

		public void ClearDetailSelections()
		{
			this.CurrentParentItem = 0;
			this.CurrentChildItem = 0;
		}

		public void ClearChildDetailSelections()
		{
			this.CurrentChildItem = 0;
		}

		public void SetActiveMenuLevelToDefault()
		{
			// Runs when parent and child are the same link, which includes 0 and 0 (nothing
			// selected). Active keys with no default entry keep their values.
			if (CurrentParentItem == CurrentChildItem)
			{
				foreach (int key in this.m_DefaultMenuLevels.Keys)
				{
					this.m_ActiveMenuLevels[key] = this.m_DefaultMenuLevels[key];
				}
			}
		}

		private int GetMainMenuLevelIndexFromId(DbKey.MainMenuLvlID id)
		{
			// Looks up the level in the workstation's RVC and returns its index, or 0 when the id
			// does not resolve.
			DbMainMenuLevel mainMenuLevel = m_OpsProcessor.DataStore.ReadMainMenuLevelByID((int)m_OpsProcessor.CurrentWsRvcId, id);
			if (mainMenuLevel != null)
			{
				return mainMenuLevel.MenuLvlIndex;
			}

			return 0;
		}

		private int GetSubMenuLevelIndexFromId(DbKey.SubMenuLvlID id)
		{
			DbSubMenuLevel subMenuLevel = m_OpsProcessor.DataStore.ReadSubMenuLevelByID((int)m_OpsProcessor.CurrentWsRvcId, id);
			if (subMenuLevel != null)
			{
				return subMenuLevel.MenuLvlIndex;
			}

			return 0;
		}

		private void SetDefaultCustomMenuLevels()
		{
			//Clear the dictionary
			this.m_DefaultMenuLevels.Clear();

			// Only "other key" menu levels have custom defaults; main and sub levels are handled
			// through ActiveMainLevel and ActiveSubLevel.
			foreach (DbMenuLevel menuLevel in TransState.RvcMenuLevels.MenuLevels)
			{
				//process only Other Keys and set the flags
				if (menuLevel.MenuLevelType == MenuLevelType.OtherKey)
				{
					foreach (DbMenuLevelEntry menuLevelEntry in menuLevel.MenuLevelEntries)
					{
						if (menuLevelEntry.Default)
						{
							// If a level has more than one entry marked default, the last one in
							// the list wins.
							this.m_DefaultMenuLevels[menuLevel.ObjectNumber] = menuLevelEntry.MenuLvlIndex;
						}
					}
				}
			}

			// Then for each menu level, set the active menu level
			// Copy the default to the active.
			foreach (int index in this.m_DefaultMenuLevels.Keys)
			{
				// Active entries for keys that are absent from the defaults are not removed.
				this.m_ActiveMenuLevels[index] = this.m_DefaultMenuLevels[index];
			}
		}


		public void SetMenuLevels(int mainMenuLvlIndex, int subMenuLvlIndex)
		{
			// A value of zero or below leaves that level unchanged, so callers can set only one of
			// the two.
			if (mainMenuLvlIndex > 0)
			{
				this.ActiveMainLevel = mainMenuLvlIndex;
			}

			if (subMenuLvlIndex > 0)
			{
				this.ActiveSubLevel = subMenuLvlIndex;
			}
		}

		public void UpdateBoundLevelsForCurrent()
		{
			// Only a menu item parent drives bound levels; any other selected line, or no
			// selection, changes nothing.
			CheckDetailItem item = GuestCheck.Detail.GetItemFromDetailLink(CurrentParentItem);
			if (item is DbMenuItemDetail)
			{
				DbMenuItemDetail menuItemDetail = item as DbMenuItemDetail;

				foreach (DbMenuLevel menuLevel in TransState.RvcMenuLevels.MenuLevels)
				{
					// Only levels configured as bound to the parent take the parent item's
					// recorded level.
					if (menuLevel.BoundToParent)
					{
						if (menuLevel.MenuLevelType == MenuLevelType.Main)
						{
							this.ActiveMainLevel = menuItemDetail.MainMenuLvlIndex;
						}
						else if (menuLevel.MenuLevelType == MenuLevelType.Sub)
						{
							this.ActiveSubLevel = menuItemDetail.SubMenuLvlIndex;
						}
						else
						{
							// A custom level is set only when the item recorded a value for that
							// level's object number.
							if (menuItemDetail.CustomLevels.ContainsKey(menuLevel.ObjectNumber))
							{
								int levelIndex = menuItemDetail.CustomLevels[menuLevel.ObjectNumber];
								this.SetActiveMenuLevel(menuLevel.ObjectNumber, levelIndex);
							}
						}
					}
				}
			}
		}

		internal PosCoreResult PickUpCheck(IAppOfflineInfo info, Elmetor.TotalsPosting.CGwCheck check, DataStoreClient DS)
		{
			// The check is loaded using the current serving period definition and the operator's
			// language.
			PosCoreResult pickupResult = this.GuestCheck.PickUpCheck(info, check, RvcParm, DS, CurrencyParm, TaxParm, this.CurrentServingPeriod.Def, CurrentLangId);
			if (pickupResult.IsFailed)
				return pickupResult;

			// The tax-exemption fixups run only after a successful pickup.
			PickupCheckTaxExemptionSupport(DS);

			return pickupResult;
		}

		private void PickupCheckTaxExemptionSupport(DataStoreClient DS)
		{
			// Cleared first, so a check with no exempt service total leaves it empty.
			this.TaxExemptRefNum = string.Empty;
			bool isTaxExempt = false;
			List<DbTenderMediaDetail> tenderList = GuestCheck.Detail.GetTenderMediaList();

			foreach (DbTenderMediaDetail tender in tenderList)
			{
				// isTaxExempt is reset at each service total, so the result reflects the last
				// service total in the tender list.
				if (tender.IsServiceTotal())
				{
					isTaxExempt = false;
					// Every service total is hidden here; UpdateServiceTotalDisplayStatus shows
					// the last one again afterwards.
					tender.CanDisplay = false;
					if(tender.TaxExempt)
					{
						DbReferenceDetail taxExemptReference = GuestCheck.GetTaxExemptReference(tender);
						if(taxExemptReference != null)
						{
							isTaxExempt = true;
							TaxExemptRefNum = taxExemptReference.Descriptor;
						}
					}
				}
			}
			//Only create the TE Reference and set control totals flags if a valid TE reference is found	
			if (isTaxExempt)
			{
				//Retrieve tax exempt text used in control totalling
				DbReferenceDetail TaxExemptPrefix = new DbReferenceDetail(PosCoreTransText.Text.GetString(EPrintingIds.TE_CONTROLTOTAL_REFERENCE_PREFIX),
					CheckDetailItem.StatusValue.NewRecord,
					DbReferenceDetail.RefSubType.Line1);
				// The prefix text is added as a new parent line and the reference number is
				// attached beneath it.
				CheckDetailItem prefix = GuestCheck.AddParentItem(TaxExemptPrefix);
				DbReferenceDetail TaxExemptReference = new DbReferenceDetail(TaxExemptRefNum,
					CheckDetailItem.StatusValue.NewRecord,
					DbReferenceDetail.RefSubType.Line1);
				GuestCheck.AddReference(prefix, TaxExemptReference);
			}

			// Configured tender exemptions are rebuilt before the service total display is
			// updated, after all reference lines have been added.
			SetConfiguredTenderMediaTaxExemptStatus(DS);
			UpdateServiceTotalDisplayStatus();
		}

		public void SetConfiguredTenderMediaTaxExemptStatus(DataStoreClient DS)
		{
			GuestCheck.ConfiguredTenderMediaTaxExemptStatus.ResetAll();
			foreach (var tender in GuestCheck.Detail.GetTenderMediaList())
			{
				// Tax bits 1 to 64 of every tender that is not a service total are combined into
				// one set on the check. For example, one tender exempt from tax 2 and another from
				// tax 5 leave bits 2 and 5 set.
				for (int i = 0; i < 64; i++)
				{
					if (!tender.IsServiceTotal() && tender.ConfiguredExemptTaxes.CheckBit(i + 1))
					{
						GuestCheck.ConfiguredTenderMediaTaxExemptStatus.SetBit(i + 1);
					}
				}
			}
		}

		public void UpdateServiceTotalDisplayStatus()
		{
			GuestCheck.Detail.GetServiceTotalList();
			// The list is walked in reverse, so the first element seen is the last service total.
			bool isFirst = true;

			// Only the last service total is shown; every earlier one is hidden.
			foreach (var last in Enumerable.Reverse(GuestCheck.Detail.GetServiceTotalList()))
			{
				if (isFirst)
				{
					last.CanDisplay = true;
					isFirst = false;
				}
				else
				{
					last.CanDisplay = false;
				}
			}
		}

		internal CommandResult PickUpCheckAndSetCheckEmployee(IAppOfflineInfo info, Elmetor.TotalsPosting.CGwCheck check, DataStoreClient DS, bool transferCheck)
		{
			// A failed pickup is returned at once, before any employee or cashier changes.
			var result = PickUpCheck(info, check, DS);
			if (result.IsFailed)
			{
				return new CommandResult(result);
			}

			DbKey.EmployeeID tmsEmpl = PickUpCheckUtils.GetTmsEmployee(DS, OpsProc.CurrentWsRvcId, RvcParm);

			// myCheck: the check's total record belongs to the signed-in employee. outsideCheck:
			// it comes from another RVC. systemCheck: a TMS new check owned by the TMS employee.
			bool myCheck = (check.total.EmployeeID == (long)EmplSession.Employee.EmployeeID);
			bool outsideCheck = (check.rvcDbId != (int)OpsProc.CurrentWsRvcId);
			bool systemCheck = (GuestCheck.TmsNewChk && GuestCheck.EmployeeID == tmsEmpl);

            // System and outside checks are checked first, so a check that is both outside and
            // mine takes this branch.
            if (systemCheck || outsideCheck)
			{
				this.GuestCheck.SetCheckEmployee(EmplSession, true);

				CommandResult setCashierResult = this.SetCheckCashier(EmplSession.Employee, false);

				if (setCashierResult.IsFailed)
				{
					return (setCashierResult);
				}
			}
			else if (myCheck)
			{
				this.GuestCheck.SetCheckEmployee(EmplSession, false);

				CommandResult setCashierResult = this.SetCheckCashier(EmplSession.Employee, false);

				if (setCashierResult.IsFailed)
				{
					return (setCashierResult);
				}
			}
			else
			{
				// A check owned by someone else keeps its own employee, which is read from the
				// data store; an unknown employee fails with INVALID_EMPLOYEE.
				CommandResult setCheckEmployeeResult = this.FindAndSetCheckEmployee(this.GuestCheck.EmployeeID, false);

				if (setCheckEmployeeResult.IsFailed)
				{
					return (setCheckEmployeeResult);
				}
			}

			// Authorization is needed only for another employee's check in the same RVC or an
			// outside check, and never when team information is in use.
			if (!(systemCheck || myCheck || RvcParm.Format.UseTeamInfo))
			{
				// If a transfer check command is being carried out then
				// we need to let the Operator know that they are transferring a check owned by someone else
				if (transferCheck == false)
				{
					if (!OpsProc.CheckEmployeeTransAuth(TransactionPrivileges.PickupChkOtherEmpl, EAuthorizationIds.PICKUP_CHECK_OTHER_EMPLOYEE))
					{
						return CommandResult.Cancelled;
					}
				}
				else
				{
					// Transfers from another RVC need the other-unit privilege; transfers from
					// another employee need the other-employee privilege.
					TransactionPrivileges transPriv = (outsideCheck ? TransactionPrivileges.TransfChkOtherUnit : TransactionPrivileges.TransfChkOtherEmpl);
					EAuthorizationIds eAuthIds = (outsideCheck ? EAuthorizationIds.TRANSFER_CHECK_OTHER_RVC : EAuthorizationIds.TRANSFER_CHECK_OTHER_EMPLOYEE);

					// In automatic block transfer mode the transfer authorization prompt is
					// skipped.
					if (!IsAutoBlockCheckTransferMode && !OpsProc.CheckEmployeeTransAuth(transPriv, eAuthIds))
					{
						return CommandResult.Cancelled;
					}
				}
			}

			// An auto-fire check (DoNotPostTtl) belonging to another operator needs a privilege
			// unless the operator's role already grants it.
			if (GuestCheck.DoNotPostTtl && !myCheck && !EmplSession.RolePrivileges.PickupAutofireChkOtherOper)
			{
				if (!OpsProc.CheckEmployeeTransAuth(TransactionPrivileges.PickupAutofireChkOtherOper, EAuthorizationIds.PICKUP_AUTO_FIRE_CHECK_OTHER_OPERATOR))
				{
					return (new CommandResult(EErrorIds.PICKUP_AUTO_FIRE_CHECK_OTHER_OPERATOR));
				}
			}
			//Set the current round to the round selected in #6-Rounds
			GuestCheck.SetCurrentRoundSeat(RvcParm.General.DefltSeat1);

			// Delivery employee and order status are copied from the matching check summary, when
			// one exists for this check's Guid.
			if (m_OpsProcessor.OpsContext.CheckSummaryDataList.Any(summary => summary.Guid == GuestCheck.Guid))
			{
				CheckSummaryData summaryData = m_OpsProcessor.OpsContext.CheckSummaryDataList.Find(summary => summary.Guid == GuestCheck.Guid);
				GuestCheck.SetDeliveryEmployee(new DbKey.EmployeeID(summaryData.DeliveryEmployeeID), DS);
				GuestCheck.OrderStatusID = summaryData.OrderStatusID;
			}
			return CommandResult.Success;
		}

		public CommandResult FindAndSetCheckEmployee(DbKey.EmployeeID emplId, bool newCheck)
		{
			// The employee is read from the data store; null gives INVALID_EMPLOYEE and the check
			// is left unchanged.
			DbEmployee myEmployee = m_OpsProcessor.DataStore.ReadEmployeeByID(emplId);

			if (myEmployee == null)
			{
				return new CommandResult(EErrorIds.INVALID_EMPLOYEE);
			}

			this.GuestCheck.SetCheckEmployee(myEmployee);

			CommandResult setCheckCashier = this.SetCheckCashier(myEmployee, newCheck);

			if (setCheckCashier.IsFailed)
			{
				return setCheckCashier;
			}

			return CommandResult.Success;
		}

		public CommandResult SetCheckCashier(DbEmployee employee, bool newCheck)
		{
			// A picked-up check is any call with newCheck false.
			bool pickedUpCheck = !newCheck;

			// A cashier already active in the employee session is always used, with no further
			// checks.
			if (this.EmplSession.CashierActive == true)
			{
				this.GuestCheck.CheckCashier = this.EmplSession.Cashier;
			}
			else if (RvcParm.Posting.PostChkCshr == true)
			{
				// Otherwise the operator's cashier is looked up only for new checks, or for
				// picked-up checks that already carry a non-zero cashier id.
				if (newCheck || (pickedUpCheck && (int)this.GuestCheck.CashierID != 0))
				{
					DbOperator checkOperator = m_OpsProcessor.DataStore.ReadOperatorByEmployeeID((int)m_OpsProcessor.CurrentWsRvcId, employee.EmployeeID);

					// An employee with no operator record in this RVC fails the command.
					if (checkOperator == null)
					{
						return new CommandResult(EErrorIds.OPERATOR_ID_NOT_FOUND);
					}
					else if (newCheck && RvcParm.Confirm.CshrReqd && this.UwsDef.AssignCshr == false && (int)checkOperator.CashierID == 0)
					{
						// A new check that requires a cashier fails when the workstation does not
						// assign one and the operator has no cashier linked.
						return new CommandResult(EErrorIds.CASHIER_LOGON_REQUIRED);
					}
					else if ((int)checkOperator.CashierID != 0)
					{
						// The linked cashier is read from the workstation's RVC.
						DbCashier checkCashier = m_OpsProcessor.DataStore.ReadCashierByID((int)m_OpsProcessor.CurrentWsRvcId, checkOperator.CashierID);

						// A missing cashier record fails only for new checks; a picked-up check
						// carries on with no cashier set.
						if (checkCashier == null && newCheck)
						{
							return new CommandResult(EErrorIds.CASHIER_LOGON_REQUIRED);
						}
						else if (checkCashier != null)
						{
							// The found cashier becomes both the session cashier and the check
							// cashier, and TF_CHK_CSHR_ACTIVE records that it was set.
							if (newCheck || !this.EmplSession.CashierActive)
							{
								this.EmplSession.Cashier = checkCashier;
								this.GuestCheck.CheckCashier = checkCashier;
								this.TF_CHK_CSHR_ACTIVE = true;
							}
						}
					}
				}
			}

			// Also reached when nothing was assigned, for example a picked-up check with cashier
			// id 0, or no posting to the check cashier.
			return CommandResult.Success;
		}


		// GetMenuLevelState and RestoreMenuLevelState save and restore the active main/sub
		// levels together with the default custom menu levels.
		public CheckSession.MenuLevelState GetMenuLevelState()
		{
			// Captures the active main and sub levels but the default custom levels, not the
			// active custom ones.
			CheckSession.MenuLevelState state = new CheckSession.MenuLevelState();
			state.Main = this.ActiveMainLevel;
			state.Sub = this.ActiveSubLevel;
			foreach (int k in m_DefaultMenuLevels.Keys)
			{
				state[k] = m_DefaultMenuLevels[k];
			}
			return state;
		}

		public void RestoreMenuLevelState(CheckSession.MenuLevelState state)
		{
			// Only the default custom map is replaced; active custom levels keep their values
			// until something copies the defaults in, such as SetActiveMenuLevelToDefault.
			this.ActiveMainLevel = state.Main;
			this.ActiveSubLevel = state.Sub;
			m_DefaultMenuLevels.Clear();
			foreach (int k in state.Keys)
			{
				m_DefaultMenuLevels[k] = state[k];
			}
		}


		internal void RemoveCurrentRoundAutomaticDiscountsTemporarily()
		{
			// The flags are set only when something was removed; AddAutomaticDiscounts asks for
			// the discounts to be added again later.
			if (GuestCheck.RemoveCurrentRoundAutomaticDiscounts() == true)
			{
				SetFlagsToSortDetailAndCalcTotals();
				AddAutomaticDiscounts = true;
			}
		}
		internal void RemoveCurrentRoundAutomaticDiscountsPermanently()
		{
			// Same removal, but AddAutomaticDiscounts is not set, so nothing asks for the
			// discounts to come back.
			if (GuestCheck.RemoveCurrentRoundAutomaticDiscounts() == true)
			{
				SetFlagsToSortDetailAndCalcTotals();
			}
		}

		// A convenience function used to hide flags.
		internal void SetFlagsToSortDetailAndCalcTotals()
		{
			// Sorting and totals are requested together, because removing or adding lines changes
			// both.
			DoSortCheckDetail = true;
			DoCalculateTotals = true;
		}

		// Drops the pending sort and calculation flags when the processor clears the session.
		internal void ClearCheckCalc(OpsProcessor op)
		{
			// All six deferred-work flags are cleared together, so none of the pending work runs
			// afterwards.
			DoSortCheckDetail = false;
			DoCalculateTotals = false;
			DoBakeryTax = false;
			DoAutoComboOnFly = false;
			AddAutomaticDiscounts = false;
			PriceLevelChangeActive = false;
		}

		internal bool RemoveCurrentRoundAutomaticDiscounts()
		{
			return GuestCheck.RemoveCurrentRoundAutomaticDiscounts();
		}

		internal void CalculateTotals()
		{
            // The void flag is copied into the check before totalling so the calculation sees
            // whether the transaction is a void.
            GuestCheck.TF_TRANSACTION_VOID = TF_TRANS_VOID;
            GuestCheck.CalculateTotals(CurrencyParm, TaxParm); 
			TotalsWereCalculated(GuestCheck);
        }

        // A post-pickup function: turns the automatic service charge on or off
        // according to the cover count.
        internal void ApplyAutoServiceChargeByCoverCount()
		{
			// Runs only when the auto service charge defaults to off; otherwise the constructor
			// already set autogratuity from the transaction state.
			if (this.RvcParm.General.AutoSvcDefltToOff)
			{
				if (!GuestCheck.TF_SKIP_COVER_AUTOSVC_CALC &&
					(this.RvcParm.Posting.AutoSvcChgGuests > 0))
				{
					// Example: with a threshold of 6 guests, 4 covers and no proration the charge
					// turns off; 6 covers, or 4 covers with proration allowed, turn it on. A
					// threshold of 0 changes nothing.
					if (((this.GuestCheck.Covers < this.RvcParm.Posting.AutoSvcChgGuests) &&
						  (!this.GuestCheck.AutoServiceCharge.AllowProrate)))
					{
						this.GuestCheck.AutoServiceChargeActive = false;
					}
					else
					{
						this.GuestCheck.AutoServiceChargeActive = true;
					}
				}
			}
		}

		internal void UpdateCurrentItemAfterPickup()
		{
			// After pickup nothing is selected, so the next command starts from the check as a
			// whole.
			this.ClearDetailSelections();
		}

		internal void OptionallyHideSummaryTotalsWhenCheckChanged()
		{
			// When the order-type subtotal option is on and an order type is active, the order
			// type is cleared by passing null.
			if (RvcParm.Confirm.OrderTypeSubttl == true && this.GuestCheck.OrderType.IsActive)
			{
				// Ensure that at the point of a check change, there is never a completed redundant order type total.
				this.GuestCheck.ChangeOrderType(null);
			}
		}

		internal CommandResult OptionallyGetPreviousRoundVoidPermissionWhenExistingItemChanging(CheckDetailItem item)
		{
			// Always use top-level parent to determine whether the VoidRequiresPreviousRoundPrivilege
			// system role can apply in the case that the item is a condiment/modifier or combo meal
			// component.
			if (RvcParm.Confirm.OrderTypeSubttl == true && GuestCheck.OrderType.IsActive
				&& item.GetTopLevelParent().VoidRequiresPreviousRoundVoidPrivilege)
			{
				// Returns Success when the rule does not apply or the privilege is granted, and
				// Cancelled when authorization is refused.
				if (!OpsProc.CheckEmployeeTransAuth(TransactionPrivileges.VoidPrevRoundItm, EAuthorizationIds.VOID_PREVIOUS_ROUND_ITEM))
				{
					return CommandResult.Cancelled;
				}
			}

			return CommandResult.Success;
		}

		#region "Consumable State"

		public void UpdatePCD(bool clear)
		{
			// The customer display is updated only when one is connected and a check exists.
			if (!OpsProc.DeviceManager.IsPCDConnected())
			{
				return;
			}
			if (GuestCheck == null)
			{
				return;
			}
			// Clearing needs no signed-in employee; updating the amount does.
			if (clear)
			{
				OpsProc.ClearPCD();
				return;
			}
			if (EmplSession == null)
			{
				return;
			}
			if (EmplSession.Employee == null)
			{
				return;
			}
			// The total due is formatted to the current currency's decimal places and parsed back,
			// so the display gets the amount at that precision.
			decimal totalDue = Convert.ToDecimal(MathUtils.CurrencyToString(GuestCheck.TotalDue, OpsProc.OpsContext.CurrentCurrencyDp, OpsProc.OpsNumberFormatInfo));

			OpsProc.UpdatePCDWithAmount(totalDue);
		}

		public void UpdateOCB(bool isCancel)
		{
			//Added the 'is Waste Account' check to avoid the OCB display update for Waste Account
			//since the PLU 'require pin to open/close' feature is not supported/intended for Waste account.
			if (GuestCheck.IsWasteActive)
			{
				// Waste accounts never send OCB messages, so the cleared flag does not change for
				// them.
				return;
			}

			// No OCB device connected means no message and no change to the cleared flag.
			if (!OpsProc.DeviceManager.IsOCBConnected())
			{
				return;
			}
			if (GuestCheck == null)
			{
				return;
			}

			// Three cases: inactive and not yet cleared sends one clear message with the cancel
			// flag; inactive and already cleared does nothing; an active check sends an update
			// once an employee is signed in.
			if (!GuestCheck.CheckTransactionIsActive && !(this.m_IsOCBCleared))
			{
				OpsProc.SendOCBMessage(true, isCancel);
				m_IsOCBCleared = true;
			}
			else if (!GuestCheck.CheckTransactionIsActive && (this.m_IsOCBCleared))
			{
				return;
			}
			else
			{
				if (EmplSession == null)
				{
					return;
				}

				if (EmplSession.Employee == null)
				{
					return;
				}

				// After an update the display counts as not cleared, so the next idle call sends
				// the clear message.
				OpsProc.SendOCBMessage(false, false);

				m_IsOCBCleared = false;
			}
		}

		public void UpdateKdsAfterSuspend(bool onTender)
		{
			// Suspending forces an on-tender order to be needed before the shared KDS update runs.
			KdsState.SetDomOnTenderNeeded();
			UpdateKDSCommon(onTender);
		}

		public void UpdateKds(bool onTender)
		{

			UpdateKDSCommon(onTender);
		}

		private void UpdateKDSCommon(bool onTender)
		{
			// KDS output is sent only for an active check transaction with a signed-in employee.
			if (GuestCheck == null)
			{
				return;
			}
			if (!GuestCheck.CheckTransactionIsActive)
			{
				return;
			}
			// wait until combo meal is complete
			if (this.ComboMeal.IsActive && !onTender)
			{
				return;
			}
			if (EmplSession == null)
			{
				return;
			}
			if (EmplSession.Employee == null)
			{
				return;
			}

			// On-the-fly orders are printed and their state reset at once, so they are not sent
			// twice.
			if (KdsState.DomOnFlyNeeded())
			{
				OrderDevicePrinting.Print(this, null, DbOrderDevice.DomType.PrintAndCreateOnTheFlyPrinterOrder, KdsState.DomOnFlyMask(), m_OpsProcessor.DataStore);
				KdsState.ResetDomOnTheFly();
			}

			// On-tender orders are sent only when the caller is tendering.
			if (onTender && KdsState.DomOnTenderNeeded())
			{
				OrderDevicePrinting.Print(this, null, DbOrderDevice.DomType.PrintAndCreateOnTenderPrinterOrder, KdsState.DomOnTenderMask(), m_OpsProcessor.DataStore);
			}

			// On-next orders are skipped when no mask is set, unless tendering. Otherwise
			// pre-print preparation, the print and post-print bookkeeping run in that order.
			if (KdsState.DomOnNextNeeded(onTender))
			{
				// With no on-next mask outside tendering the method returns here, after any
				// on-the-fly or on-tender output above.
				if ((KdsState.DomOnNextMask() == null) && !onTender)
				{
					return;
				}

				// The order of PreDomOnNextPrint, the print, then PostDomOnNextPrint must be kept
				// so that the KDS state matches what was sent.
				KdsState.PreDomOnNextPrint(onTender);
				OrderDevicePrinting.Print(this, null, DbOrderDevice.DomType.PrintAndCreateOnNextPrinterOrder, KdsState.DomOnNextMask(), m_OpsProcessor.DataStore);
				KdsState.PostDomOnNextPrint();
			}
		}

		// If the item is on a previous round, move it to a current round
		// and select the moved item.
		public DbMenuItemDetail MoveToCurrentRoundIfNecessary(DbMenuItemDetail miDtl, OpsProcessor OP)
		{
			return MoveToCurrentRoundIfNecessary(miDtl, OP, false, false);
		}
		public DbMenuItemDetail MoveToCurrentRoundIfNecessary(DbMenuItemDetail miDtl, OpsProcessor OP, bool setSystemVoidFlag, bool treatAsPreviousRound, bool keepHoldAndFireState = false)
		{
			// Normal case. Item is not on a previous round so no action to take.
			if (!miDtl.PrevRnd)
			{
				// Items already in the current round are returned as they are, with no change to
				// the selection or the flags.
				return miDtl;
			}

			// Condiments take another path.
			if (miDtl.Cndmnt)
			{
				return MoveCondimentToCurrentRound(miDtl, OP);
			}

			// The copy parameters are set for a void; hold-and-fire state is kept only when the
			// caller asks for it.
			CopyItemParameters parms = new CopyItemParameters();
			parms.SetForVoid();
			if (keepHoldAndFireState)
			{
				parms.KeepHoldAndFireState = true;
			}
			DbMenuItemDetail returnValue;
			// Combo meal members are moved as a whole through the combo helper; other items are
			// moved alone by the check detail.
			if (miDtl.IsPartOfComboMeal)
			{
				returnValue = ComboMealsHelper.MoveComboMealToCurrentRound(OP.CheckSession, miDtl, setSystemVoidFlag, treatAsPreviousRound);
			}
			else
			{
				returnValue = (DbMenuItemDetail)GuestCheck.Detail.MoveToCurrentRound(miDtl, GuestCheck, parms, setSystemVoidFlag, treatAsPreviousRound);
			}
			// The moved copy becomes the selection: child is the copy and parent is its top-level
			// parent.
			CurrentChildItem = returnValue.DetailLink;
			CurrentParentItem = returnValue.GetTopLevelParent().DetailLink;

			// The screen is told to refresh the selection, and a detail sort is requested.
			OP.OpsContext.UpdateCurrentSelectedItem = true;
			DoSortCheckDetail = true;

			return returnValue;
		}

		// If the item is on a previous round, move it to a current round
		// and select the moved item.
		internal CheckDetailItem MoveNonMenuItemToCurrentRoundIfNecessary(CheckDetailItem item, OpsProcessor OP)
		{
			// if item is a menu item, normalize upward
			if (item is DbMenuItemDetail)
			{
				// Menu items are passed to the menu item version, so condiments and combos follow
				// their own rules.
				return this.MoveToCurrentRoundIfNecessary(item as DbMenuItemDetail, OP);
			}
			// Normal case. Item is not on a previous round so no action to take.
			if (!item.PrevRnd)
			{
				return item;
			}
			// Other lines are moved with default parameters. The selection is updated, but no sort
			// is requested here, unlike the menu item path.
			CheckDetailItem returnValue = GuestCheck.Detail.MoveToCurrentRound(item, GuestCheck);
			CurrentChildItem = returnValue.DetailLink;
			CurrentParentItem = returnValue.GetTopLevelParent().DetailLink;

			OP.OpsContext.UpdateCurrentSelectedItem = true;
			return returnValue;
		}

		// See notes on MoveToCurrentRoundIfNecessary. Moves the whole parent item and locates the moved condiment.
		private DbMenuItemDetail MoveCondimentToCurrentRound(DbMenuItemDetail miDtl, OpsProcessor OP)
		{
			// Track item
			int oldParent = CurrentParentItem;
			// The old selection is kept so it can be decided which copy to select after the move.
			int oldChild = CurrentChildItem;

			// The whole top-level parent is moved, because a condiment cannot move into the
			// current round on its own.
			DbMenuItemDetail menuparent = miDtl.GetTopLevelParent() as DbMenuItemDetail;
			DbMenuItemDetail oldParentDtl = miDtl.GetCondimentOwner();

			// Perform the copy.
			menuparent = (DbMenuItemDetail)GuestCheck.Detail.MoveToCurrentRound(menuparent, GuestCheck);

			//Fix up 
			foreach (DbMenuItemDetail list in menuparent.GetFlattenedListOfComboSidesAndCondiments())
			{
				// Copies are matched by their CopiedFromLink equal to the original's CopiedToLink.
				// The loop stops at the condiment's copy, so an owner listed after it is not
				// matched here.
				if (list.CopiedFromLink == oldParentDtl.CopiedToLink)
				{
					oldParentDtl = list;
				}
				if (list.CopiedFromLink == miDtl.CopiedToLink)
				{
					miDtl = list;
					break;
				}
			}
			// When the condiment's owner is the top-level parent itself, its copy is the moved
			// parent rather than a list entry.
			if (menuparent.CopiedFromLink == oldParentDtl.CopiedToLink)
			{
				oldParentDtl = menuparent;
			}

			//Update the turned item in the caller's state
			{
				// The selected parent becomes the copied condiment's owner, and that owner is
				// marked to be treated as previous round.
				CurrentParentItem = miDtl.GetCondimentOwner().DetailLink;
				miDtl.GetCondimentOwner().TreatAsPreviousRound = true;

				// If the parent line itself was selected before, the owner's copy is selected;
				// otherwise the condiment's copy is.
				if (oldChild == oldParent)
					CurrentChildItem = oldParentDtl.DetailLink;
				else
					CurrentChildItem = miDtl.DetailLink;

				OP.OpsContext.UpdateCurrentSelectedItem = true;
			}

			return miDtl;
		}

		internal CommandResult StillOwnCheck()
		{
			// Performance testing skips the posting lookup entirely.
			if (PerformanceSettings.IsPerformanceTesting())
			{
				return CommandResult.Success;
			}
			// If this is a new check, we're at the beginning of a transaction, 
			// and we would be overwriting a record that didn't exist anyway, so skip
			// this logic and just write over the (non-existent) record.
			if (GuestCheck.NeedsRecordInDatabase)
			{
				return CommandResult.Success;
			}

			// The closed-check edit flag is passed so the lookup can treat a closed check being
			// edited correctly.
			bool tf_clsd_chk_edit = GuestCheck.TF_CLSD_CHK_EDIT;

			// The posting prompt is shown only during the lookup, and the ready prompt is restored
			// whatever the result.
			OpsProc.SetPromptArea(EPromptsIds.POSTING_CHECK);

			DbKey.WorkstationID ownerWsId;
			DbKey.WorkstationID ownerRemoteId;
			PosCoreResult ownedResult = PostTotals.GetCheckOpenOnSystemWorkstation(TransState.PostingInterface, OpsProc.CurrentWsRvcId, GuestCheck.Guid.ToString(), tf_clsd_chk_edit, false, UwsDef.WorkstationID, out ownerWsId, out ownerRemoteId);
			OpsProc.SetReadyPrompt();

			if (ownedResult.IsFailed)
			{
				// A check that posting cannot find, or a posting table update error, is reported
				// to the operator as not found or suspended; other failures pass through
				// unchanged.
				if (ownedResult.Id == EPosCoreResultIds.CHECK_GUID_NOT_FOUND_IN_POSTING_INTERFACE
					|| ownedResult.Id == EPosCoreResultIds.POSTING_TABLE_UPDATE_ERROR)
				{
					return new CommandResult(EErrorIds.CHK_NOT_FOUND_SUSPENDED);
				}
				return new CommandResult(ownedResult);
			}

			// Owner workstation 0 counts as unowned; any other workstation that is not this one
			// fails with CHK_STORED_DIFF_WS.
			if (!(UwsDef.WorkstationID == ownerWsId) && ((int)ownerWsId != 0))
			{
				return new CommandResult(EErrorIds.CHK_STORED_DIFF_WS);
			}

			return CommandResult.Success;
		}


		// Create an extensibility data detail object from the extensibility data info object.
		public DbExtensibilityDataDetail CreateExtensibilityDataDetail(object o, OpsProcessor OP)
		{
			// Returns null for null input and for any object that is not an ExtensibilityDataInfo.
			if (o == null)
			{
				return (null);
			}

			ExtensibilityDataInfo info = null;
			info = o as ExtensibilityDataInfo;

			if (info == null)
			{
				return null;
			}

			return GetExtensibilityDataDetail(OP, info);
		}

		internal static DbExtensibilityDataDetail GetExtensibilityDataDetail(OpsProcessor OP, ExtensibilityDataInfo info)
		{
			// Builds the detail with the processor's workstation authentication key id, its
			// session key and its encrypt-with-session-key routine.
			return new DbExtensibilityDataDetail(info, OP.OpsAuthenticationState.WorkstationAuthKeyID, OP.OpsAuthenticationState.EncryptedSessionKey, OP.EncryptWithSessionKey);
		}

		// Create and add extensibility/reference data (object o) to a check detail item (detail)
		public bool AddExtensibilityOrReferenceDetail(object o, OpsProcessor OP, CheckDetailItem detail, bool updateCheckDetailArea)
		{
			bool retValue = false;

			// Returns true when at least one item was added; null input returns false silently,
			// and an unsupported type is logged and returns false.
			if (o is ExtensibilityDataInfo)
			{
				retValue = true;
				GuestCheck.AddNewExtensibilityData(detail, GetExtensibilityDataDetail(OP, o as ExtensibilityDataInfo));
			}
			else if (o is DbReferenceDetail)
			{
				retValue = true;
				GuestCheck.AddNewReference(detail, o as DbReferenceDetail);
			}
			else if (o is ArrayList)
			{
				// List members recurse with the display update turned off, so the sorted detail is
				// refreshed once at the top call; nested lists recurse the same way.
				foreach (object oi in (ArrayList)o)
				{
					retValue |= AddExtensibilityOrReferenceDetail(oi, OP, detail, false);
				}
			}
			else if (o != null)
			{
				Elmetor.EGatewayHandlerCommon.LogUtils.Log("Warning unable to process the object " + o.GetType().Name + " passed. It was not an ExtensibilityDataInfo, DbReferenceDetail or ArrayList object.", EGateway.EGatewayAppParams.LOG_ZONE_INDEX.Ops);
			}

			// The refresh covers the whole top-level parent, because an added line may sit under
			// any child.
			if (retValue && updateCheckDetailArea)
			{
				this.SortedDetail.ParentChanged(detail.GetTopLevelParent());
			}

			return retValue;
		}
		#endregion

		#region "Transient State"

		/// <summary>
		/// Transient flags default to false. TF_CHK_CSHR_ACTIVE is set by SetCheckCashier when a
		/// cashier is taken from the operator record.
		/// </summary>
		public bool TF_CHK_CSHR_ACTIVE { get; set; } // Cashier ID has been actively entered.
		public bool TF_CHK_ADD_XFER { get; set; }

		public bool TF_TENDER_REQD { get; set; }
		public bool TF_CC_REQUIRED { get; set; }
		public bool TF_SEATS_PRINTED { get; set; }
		/// <summary>
		/// Copied into the check before totals are calculated, and into every automatic discount
		/// added here.
		/// </summary>
		public bool TF_TRANS_VOID { get; set; }
		public bool TF_PARENT_MI_VOID { get; set; }
		public bool TF_PARENT_MI_RETURN { get; set; }
		public bool TF_SEATS_TENDERED { get; set; }
		public bool TF_CLOSED_PRINTED_SEAT { get; set; }
		public bool TF_ALLOW_CLSD_SEATS { get; set; }
		public bool TF_PRINT_TIME_AT_SERVICE { get; set; }
		public bool TF_KEEP_CNDMNT_PROMPT { get; set; }
		public bool TF_LDS_XFER_ACTIVE { get; set; }
		public bool TF_CHECK_LDS { get; set; }
		public bool TF_DISPLAY_SEAT_LINE { get; set; }
		public bool TF_SPRD_CHECKED { get; set; }
		public bool TF_SUSPEND_TRANS { get; set; }
		/// <summary>
		/// When set, SelectAutoMenuLevel returns without changing any menu level.
		/// </summary>
		public bool TF_OVERRIDE_MENU_LVL { get; set; }
		public bool TF_STAYDOWN_NLU_ACTIVE { get; set; }
		public bool TF_MEMO_TENDER_REQD { get; set; }
		public bool TF_NO_CNCL_STTL { get; set; }
        
		public bool TF_RETURN { get; set; }
		public bool TF_TRANS_RETURN { get; set; }
		public bool TF_NEW_TMS_CHK { get; set; }

		public bool TF_COURSE_DETAIL { get; set; }
		public bool TF_STAYDOWN_SLU_ACTIVE { get; set; }
		public bool TF_POPUP_STAYDOWN_ACTIVE { get; set; }
		public bool TF_GIFT_CARD_TRANSACTION { get; set; }
		public bool TF_GIFT_CERT_TRANSACTION { get; set; }

		public bool TF_SPLIT_CHECK_THIS_ROUND { get; set; }

		public bool TF_SIGNCAP_OVERRIDE { get; set; }

		public bool TF_AUTO_DSC_MANUALLY_APPLIED { get; set; }

		public bool TF_COMBO_SLU_REQD { get; set; }
		public bool TF_HOLD_ACTIVE { get; set; }

		public bool NoCancelAfterTenderChange { get; set; }

		#endregion


		#region menu level selection and consolidation


		public bool ReapplyAutomaticDiscounts(OpsProcessor OP)
		{
			// Nothing is removed or added while automatic discounts are disabled on the check.
			if (!this.GuestCheck.AutomaticDiscountsDisabled)
			{
				// The non-short-circuit | runs both steps always; the result is true when either
				// removed or added anything.
				return this.GuestCheck.RemoveCurrentRoundAutomaticDiscounts() | this.FindAndAddAutomaticDiscounts(DiscountEngineShortRunTime, OP);
			}

			return false;
		}

		public void ExecuteBakeryRule(List<DbMenuItemGroup> migroupDetailList, List<DbTaxClass> overrideTaxclassList)
		{
			// Flattened list of every line, including condiments and voided lines, which are
			// filtered below.
			var menuItemThresholdInfoDetailList = new List<MenuItemThresholdInfo>();
			List<CheckDetailItem> orderDetailList = GuestCheck.Detail.GetFlattenedList().ToList();
			try
			{
				//Executing the bakery logic
				if (orderDetailList != null && migroupDetailList != null && migroupDetailList.Count > 0)
				{
					//Update menu item threshold info for Bakery Items.
					foreach (CheckDetailItem item in orderDetailList.FindAll(x => x.Total != 0))
					{
						// Only non-void menu items with a non-zero total count toward thresholds.
						var itemAsMenuItemDetail = item as DbMenuItemDetail;
						if (itemAsMenuItemDetail != null && item.VoidLink == 0)
						{
							foreach (DbMenuItemGroup itemGroup in migroupDetailList)
							{
								if (itemGroup.Contains(itemAsMenuItemDetail))
								{
									// An item joins only the first group in the list that contains
									// it.
									var mit = new MenuItemThresholdInfo(item.ItemObjectNumber,
																		itemGroup.Threshold,
																		itemGroup.ObjectNumber,
																		itemGroup.TaxClassObjNum,
																		item.DecimalSalesCount);
									menuItemThresholdInfoDetailList.Add(mit);
									break;
								}
							}
						}
					}

					//Update tax based on the threshold logic
					if (menuItemThresholdInfoDetailList.Count > 0)
					{
						// The second pass covers every non-void menu item, including zero-total
						// lines.
						foreach (var item in orderDetailList)
						{
							var menuItemDetail = item as DbMenuItemDetail;
							if (menuItemDetail != null && item.VoidLink == 0)
							{
								// Lookup by object number takes the first threshold entry with
								// that number.
								MenuItemThresholdInfo mit = menuItemThresholdInfoDetailList.Find(x => x.MIObjectNumber == item.ItemObjectNumber);
								// Example: a group with threshold 6 whose items have counts 4 and
								// 3 sums to 7, so both get the override tax class; with only the 4
								// they keep their original rates.
								if (mit != null && menuItemThresholdInfoDetailList.FindAll(x => x.MIGroupObjectNumber == mit.MIGroupObjectNumber).Sum(y => y.DecimalSalesCount) >= mit.Threshold)
								{
									var taxClass = overrideTaxclassList.Find(x => x.ObjectNumber == mit.OverrideTaxClass);
									if (taxClass != null)
									{
										menuItemDetail.TaxEnabled = taxClass.Taxes;
									}
								}
								else
								{
									// Items below threshold, and items in no group, have their
									// original tax rates restored, which undoes any earlier
									// override.
									menuItemDetail.TaxEnabled = new TaxRates(menuItemDetail.OriginalTaxRates.ToString());
								}
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				// A failure is only logged; tax changes made before the exception stay in place.
				LogHelper.LogDebug("Exception while executing bakery tax : " + exception.Message);
			}
		}

		public bool FindAndAddAutomaticDiscounts(int runTimeMsecs, OpsProcessor OP)
		{
			if (this.GuestCheck is null)
			{
				return false;
			}

			if (this.GuestCheck.Detail is null)
			{
				return false;
			}
			// A check that already has automatic discounts is not re-run; callers remove them
			// first, as ReapplyAutomaticDiscounts does.
			if (this.GuestCheck.HaveAutomaticDiscounts())
			{
				return false;
			}
			// The same event arguments are raised before and after the engine runs;
			// SetDiscountEngineEvent marks the second raise.
			var extArgs = new OpsDiscountEngineEventArgs(true);
			DiscountEngineEvent(extArgs, OP);
			var discountRuleRunTimer = new CLogger("Discount Engine");
			//Saving the global state of the Automatic discounts defined at the TTL Key only once by caching
			if (this.AutoDiscounts == null)
			{
				// Discount definitions are read once and reused by later runs.
				this.AutoDiscounts = m_OpsProcessor.DataStore.ReadDiscountsByTypeManual(DiscountAutoActivitation.Automatic);
			}
			var inputProcessor = new DEProcessorInput()
			{
				ActiveMainLevel = this.ActiveMainLevel,
				ActiveSubLevel = this.ActiveSubLevel,
				CheckDetail = this.GuestCheck.Detail,
				DecimalPlaces = this.BaseCurrencyDp,
				DS = m_OpsProcessor.DataStore,
				LangId = m_OpsProcessor.CurrentLangId,
				RvcConfig = this.RvcConfig,
				RvcParm = this.RvcParm,
				AutoDiscounts = this.AutoDiscounts,
				DEProcCultureInfo = m_OpsProcessor.CurrentCultureInfo,
				MaxTimeToRun = runTimeMsecs,
				Check = this.GuestCheck
			};
			var pCalc = new DEProcessor(inputProcessor);
			// The first engine gets the time budget and the check's open time in local time.
			pCalc.Run(runTimeMsecs, this.GuestCheck.CheckOpenTime.ToLocalTime());
			discountRuleRunTimer.End(CommandResult.Success);

			if (DELogger.LogAny())
			{
				m_OpsProcessor.OpsContext.DiscountEngineLog = pCalc.Log;
			}

			// The second engine reuses the same input object with voids-and-returns-only set,
			// after the first engine has already run.
			inputProcessor.ReturnedOrDirectVoidedItemsOnly = true;
			var vCalc = new DEProcessor(inputProcessor);

			if (DELogger.LogAny())
			{
				CLogger disvalog = new CLogger("Discount Engine: voids and returns");
				// When logging is on, both engines write to the same log that was stored in the
				// processor context.
				vCalc.SetLog(pCalc.Log);
				vCalc.Run();
				disvalog.End(CommandResult.Success);
			}
			else
			{
				vCalc.Run();
			}
			// The count includes discounts with no menu items, which AddAutomaticDiscountsToCheck
			// skips, so the result can be true while no line was added.
			int totalDiscounts = pCalc.Results.Discount.Count + vCalc.Results.Discount.Count;
			CLogger AddAutomaticDiscountsLog = null;
			if (DELogger.LogAny())
			{
				AddAutomaticDiscountsLog = new CLogger(string.Format("Adding {0} Automatic Discounts to check", totalDiscounts));
			}
			// Regular discounts are added before the void and return discounts.
			if (pCalc.Results.Discount.Count > 0)
				AddAutomaticDiscountsToCheck(pCalc, OP);

			// After the twin engines have had their log spliced together, it is safe to add the void
			// discounts somewhat later.
			if (vCalc.Results.Discount.Count > 0)
				AddAutomaticDiscountsToCheck(vCalc, OP);
			AddAutomaticDiscountsLog?.End(CommandResult.Success);
			extArgs.SetDiscountEngineEvent();
			DiscountEngineEvent(extArgs, OP);
			// True when either engine produced any discount.
			return totalDiscounts != 0;
		}

		protected void AddAutomaticDiscountsToCheck(DEProcessor engine, OpsProcessor OP)
		{
			foreach (var discount in engine.Results.Discount)
			{
				// A discount with no menu items adds nothing to the check.
				if (discount.MenuItems.Count == 0)
				{
					continue;
				}

				DiscountInfo discountInfo = new DiscountInfo();

				discountInfo.Initialize(discount.DiscountDef, m_OpsProcessor.DataStore);
				discountInfo.Count = GetDiscountCount(discount);
				discountInfo.Percent = discount.DiscountDef.Percentage;
				discountInfo.Total = -discount.DiscountTotal;
				discountInfo.EmplMealId = discount.RunTimeData.MealEmplId;
				discountInfo.EmployeeMealObjectNumber = discount.RunTimeData.MealEmplObjNum;
				discountInfo.Reference = discount.RunTimeData.RefNum;
				discountInfo.Void = TF_TRANS_VOID;
				discountInfo.Return = this.TF_TRANS_RETURN;

				// Seat defaults to 0, or to the first filtered seat while seat filtering is
				// active.
				discountInfo.Seat = 0;
				discountInfo.OwnerDetailLink = discount.RunTimeData.DetailLink;

				if (this.GuestCheck.FilteringActive)
				{
					// Only the first seat in the filter is used.
					discountInfo.Seat = this.GuestCheck.Detail.SeatFilter[0];
				}

				// The total was negated above; FixupDiscountSigns then adjusts the signs using the
				// engine's original total.
				discountInfo.FixupDiscountSigns(discount.DiscountTotal);

				// draw number
				int drawerNumber;
				// If no cash drawer can be selected, the discount records drawer 0 instead of
				// failing.
				if (Elmetor.Ops.Hardware.CashDrawers.SelectAndValidateCashDrawer(OP, out drawerNumber).IsFailed)
				{
					discountInfo.DrawerNumber = 0;
				}
				else
				{
					discountInfo.DrawerNumber = drawerNumber;
				}

				DbDiscountDetail discountDetail = new DbDiscountDetail(discountInfo);

				discountDetail.AutoDiscount = true;

				DbTaxClass taxClass = this.OpsProc.DataStore.ReadTaxClassByNum(discount.DiscountDef.TaxClassObjNum);

				// A tax class that cannot be found uses ZERO_TAXES.
				TaxRates taxRates = (taxClass is null) ? ZERO_TAXES : taxClass.Taxes;

				foreach (var item in discount.MenuItems)
				{
					// new up a single item
					DiscountAllocation alloc = new DiscountAllocation();
					alloc.MenuItemDetail = item.MenuItemDetail;
					alloc.Total = item.DiscountTotal;

					// Do we need to drive any inclusive taxes?
					DbMenuItemDetail realItem = this.GuestCheck.Detail.GetItemFromDetailLink(item.MenuItemDetail.DetailLink) as DbMenuItemDetail;
					// Inclusive tax is computed only for items still on the check that have a
					// remaining discountable amount above zero.
					if (realItem != null)
					{
						// Only if there's a discount amount remaining.
						DiscountMenuItem discountable = DiscountBase.GetRemainingDiscountable(this, discount.DiscountDef, taxRates, realItem);
						// Items with nothing left to discount keep an allocation with no inclusive
						// tax.
						if (discountable.AmountGreaterThanZero)
						{
							alloc.IncludesMenuItemTax = discountable.DiscountForgivesInclusiveTax;
							alloc.InclusiveTax = DiscountBase.CalculateInclusiveTax(discountable, alloc, this.BaseCurrencyDp);
						}
					}

					// Add 
					discountDetail.DiscAllocations.Add(alloc);
				}

				// The line's seat becomes that of the first discounted item, which replaces the
				// seat chosen in the discount info.
				if (discount.MenuItems.Count > 0 && discount.MenuItems[0].MenuItemDetail != null)
				{
					discountDetail.Seat = discount.MenuItems[0].MenuItemDetail.Seat;
				}

				// The discount becomes a new parent line, with its reference number attached
				// beneath it.
				this.GuestCheck.AddNewParentItem(discountDetail);
				this.GuestCheck.CreateAndAddNewReference(discountDetail, discountInfo.Reference);
			}
		}

		internal void SetRvcServingPeriodAndMenuLevels()
		{
			// The serving period must be set first because SelectAutoMenuLevel reads it.
			SetServingPeriod();

			SelectAutoMenuLevel();
		}

		internal void SetDefaultOrderType()
		{
			// An order type already active on the check is kept.
			if (!GuestCheck.TF_ORDR_TYPE_ACTIVE)
			{
				// The workstation's default order type wins, and the RVC's default is used when
				// the workstation's index does not resolve; if neither resolves, nothing changes.
				RvcOrderType defaultOType = RvcParm.OrderTypes.GetByIndex(m_OpsProcessor.UwsDef.OrdTypeIndex);
				if (defaultOType == null)
				{
					defaultOType = RvcParm.OrderTypes.GetByIndex(RvcParm.General.OrdTypeIndex);
				}

				if (defaultOType != null)
				{
					GuestCheck.ChangeOrderType(defaultOType);
				}
			}
		}

		internal void SetServingPeriod()
		{
			// AutoServingPeriod 0 means the fixed period configured for the RVC; any other value
			// selects the period automatically.
			if (RvcParm.General.AutoServingPeriod == 0)
			{
				// Read the serving period configured in the RVC parameters.
				CurrentServPeriod.Set(OpsProc.DataStore.ReadServingPeriodByID((int)OpsProc.CurrentWsRvcId, RvcParm.General.ServingPeriodID));
			}
			else
			{
				// AutoServingPeriod
				CurrentServPeriod.SetAutomatic(OpsProc.DataStore, (int)OpsProc.CurrentWsRvcId);
			}
		}

		internal static int GetDiscountCount(DEDiscountSpecification discount)
		{
			// Only per-item rules that are not item discounts derive a count from the engine's
			// items; all others count 1.
			int discountCount = 1;

			if (discount.DiscountDef.RuleType == DiscountAutoRule.Per_Item
				&& !discount.DiscountDef.ItmDsc)
			{
				// Normally this all happens in one step:     discountCount = discount.MenuItems.Count;
				// But we need to check for adjacency trigger groups that modify the discount count.
				int adjacencyTriggerGroups = 1;
				// Groups are counted in order, 2 then 3 then 4, and the extra TriggerGroups count
				// only when group 4 is set.
				discountCount = discount.MenuItems.Count;
				if (discount.DiscountDef.TriggerMenuItemGroupObjNum2 != 0)
				{
					++adjacencyTriggerGroups;
					if (discount.DiscountDef.TriggerMenuItemGroupObjNum3 != 0)
					{
						++adjacencyTriggerGroups;
						if (discount.DiscountDef.TriggerMenuItemGroupObjNum4 != 0)
						{
							++adjacencyTriggerGroups;
							if (discount.DiscountDef.TriggerGroups != null)
								adjacencyTriggerGroups += discount.DiscountDef.TriggerGroups.Count;
						}
					}
				}
				// Example: 6 matched items with trigger groups 2 and 3 set and 4 unset gives 3
				// groups, so the count is 6 / 3 = 2.
				discountCount /= adjacencyTriggerGroups;
				// Integer division can give 0, for example 1 item over 3 groups; the count never
				// drops below 1.
				if (discountCount < 1)
				{
					discountCount = 1;
				}
			}
			return discountCount;
		}



		private void ConsolidateSubtotalDiscounts(DEProcessor engine1, DEProcessor engine2)
		{
		}

		private void DiscountEngineEvent(EventMonitorArgs args, OpsProcessor OP)
		{
			OP.RaiseEvents(args);
		}

		#endregion

		#region numeric conversion preliminaries

		// Currency rounding functions

		internal decimal RoundCurrency(decimal amount, DbCurrencyParameters param, DbCurrency currency)
		{
			// Amounts pass through unchanged when rounding is off; otherwise they round to five or
			// ten by the currency's scale factor, midpoint away from zero.
			if (param.Round)
			{
				amount = CurrencyUtil.RoundCurrencyFiveOrTen(amount, (int)currency.ScaleFactor,
											param.RoundToSecondLeastSignificant, param.RoundToNearest0, MathUtils.RoundingType.MidpointAwayFromZero);
			}
			return amount;
		}

		internal decimal RoundCurrency(decimal amount, DbCurrencyInstance param, DbCurrency currency)
		{
			if (param.Round)
			{
				amount = CurrencyUtil.RoundCurrencyFiveOrTen(amount, (int)currency.ScaleFactor,
											param.RoundToSecondLeastSignificant, param.RoundToNearest0, MathUtils.RoundingType.MidpointAwayFromZero);
			}
			return amount;
		}

		#endregion

		#region IPrintInfo implementation

		internal void InitSortedDetail()
		{

			// The old sorted lines are cleared before re-initialising from the current check.
			SortedDetail.ClearDetail();
			this.SortedDetail.Init(GuestCheck, this.RvcParm, m_OpsProcessor.DataStore);
			// Seat view is on when the context requests it, or when the view is not by item entry
			// and the detail view is by seat; course view follows the same rule.
			this.SortedDetail.ViewBySeat = m_OpsProcessor.OpsContext.ViewBySeat || ((!m_OpsProcessor.OpsContext.ViewByItemEntry && m_OpsProcessor.OpsContext.DetailViewBySeat));
			this.SortedDetail.ViewByCourse = m_OpsProcessor.OpsContext.ViewByCourse || ((!m_OpsProcessor.OpsContext.ViewByItemEntry && m_OpsProcessor.OpsContext.DetailViewByCourse));

			this.SortedDetail.DisplayFees = true;
			m_OpsProcessor.OpsContext.DetailDragMode = DetailDragMode.Default;
		}

		internal void SortCheckDetail()
		{
			// Split-check sort mode ignores consolidation and the view settings.
			if (m_IsSplitCheckSortMode)
			{
				SortCheckDetailForSplitCheck();
			}
			else
			{
				this.SortCheckDetail(mConsolidation);
			}
		}

		internal void SortCheckDetailForSplitCheck()
		{
			// Split check sorting uses no consolidation and no seat, course or fire-time view, but
			// sorts the configurable detail.
			InternalSortCheckDetail(false, false, false, false, true);
		}

		internal void SortCheckDetail(bool consolidate)
		{
			// The three views exclude each other, and the order of these tests gives precedence
			// seat, then course, then fire times; for example, all three set leaves only seat
			// view.
			if (OpsProc.OpsContext.ViewBySeat)
			{
				OpsProc.OpsContext.ViewByCourse = false;
				OpsProc.OpsContext.ViewFireTimes = false;
			}

			if (OpsProc.OpsContext.ViewByCourse)
			{
				OpsProc.OpsContext.ViewBySeat = false;
				OpsProc.OpsContext.ViewFireTimes = false;
			}

			if (OpsProc.OpsContext.ViewFireTimes)
			{
				OpsProc.OpsContext.ViewBySeat = false;
				OpsProc.OpsContext.ViewByCourse = false;
			}

			// The context flags are passed after the exclusions above have been applied.
			InternalSortCheckDetail(consolidate,
				OpsProc.OpsContext.ViewBySeat,
				OpsProc.OpsContext.ViewByCourse,
				OpsProc.OpsContext.ViewFireTimes,
				false);
		}

		private void InternalSortCheckDetail(bool consolidate, bool viewbyseat, bool viewbycourse, bool viewFireTimes, bool sortConfigurableDetail)
		{
			try
			{
				// The display settings are applied to SortedDetail before every sort, so they
				// always match this call.
				this.SortedDetail.ViewBySeat = viewbyseat;
				this.SortedDetail.ViewByCourse = viewbycourse;
				SortedDetail.ViewFireTimes = viewFireTimes;
				this.SortedDetail.CurrentCultureInfo = m_OpsProcessor.CurrentGuestCheckAndCustomerDisplayCultureInfo;
				this.SortedDetail.SortConfigurableDetail = sortConfigurableDetail;
				this.SortedDetail.CurrentLangId = this.CurrentLangId;
				this.SortedDetail.Sort(GuestCheck, this.RvcParm, m_OpsProcessor.DataStore, this.BaseCurrencyDp, consolidate, OpsProc.OpsNumberFormatInfo);
			}
			catch (Exception exception)
			{
				LogUtils.Log(EGateway.ELogLevel.EGatewayErr, "Elmetor.Ops.State.CheckSession.SortCheckDetail exception: " + exception.ToString(), EGateway.ErrorCode.None);
				LogUtils.Log(EGateway.ELogLevel.EGatewayErr, exception.StackTrace, EGateway.ErrorCode.None);
				// A failed sort is logged with the null state of RvcParm, its Format and
				// GuestCheck, then swallowed, and the sorted detail is left as it stands.
				var isRvcParamNull = this.RvcParm == null;
				var isRvcParmFormatNull = true;
				if (!isRvcParamNull)
					isRvcParmFormatNull = this.RvcParm.Format == null;
				var isGuestCheckNull = this.GuestCheck == null;
				LogUtils.Log(EGateway.ELogLevel.EGatewayErr, $"RvcParm is null {isRvcParamNull}, RvcParmFormat Null {isRvcParmFormatNull}, guestCheck null {isGuestCheckNull}", EGateway.ErrorCode.None);
			}
		}

		internal void SortSingleMenuItemAndUpdateCheckDetailArea(DbMenuItemDetail miDtl)
		{
			// Totals are flagged for recalculation even when miDtl is null or the sort fails.
			this.DoCalculateTotals = true;

			try
			{
				if (miDtl != null)
				{
					this.SortedDetail.SortSingleMenuItem(this.GuestCheck, miDtl, this.RvcParm, m_OpsProcessor.DataStore, BaseCurrencyDp, OpsProc.OpsNumberFormatInfo);
				}
			}
			catch (Exception exception)
			{
				LogUtils.Log(EGateway.ELogLevel.EGatewayErr, "Elmetor.Ops.State.CheckSession.SortSingleMenuItem exception: " + exception.ToString(), EGateway.ErrorCode.None);
				LogUtils.Log(EGateway.ELogLevel.EGatewayErr, exception.StackTrace, EGateway.ErrorCode.None);
				var isRvcParamNull = this.RvcParm == null;
				var isRvcParmFormatNull = true;
				if (!isRvcParamNull)
					isRvcParmFormatNull = this.RvcParm.Format == null;
				var isGuestCheckNull = this.GuestCheck == null;
				LogUtils.Log(EGateway.ELogLevel.EGatewayErr, $"RvcParm is null {isRvcParamNull}, RvcParmFormat Null {isRvcParmFormatNull}, guestCheck null {isGuestCheckNull}", EGateway.ErrorCode.None);
			}
		}


        internal CommandResult CheckCurrentSeat(bool newItemIncrementsGuestCount)
       {
         
            // An operator who must enter a seat cannot add items on seat 0.
            if (EmplSession.Operator.SeatReqd && GuestCheck.Seat == 0)
            {
                return new CommandResult(EErrorIds.SEAT_REQD);
            }
            int currentSeat = GuestCheck.Seat;
            if (GuestCheck.SeatClosed(currentSeat))
            {
                return new CommandResult(EErrorIds.SEAT_CLOSED);
            }
            // Count the total number of seats (including this potentially-new seat)
            int totalSeats = GuestCheck.GetSeatsInDetail().Count;
            // The current seat counts as one more seat if it is not yet on the check.
            if (!GuestCheck.SeatActive(currentSeat))
            {
                ++totalSeats;
            }


            // The seat and cover check applies only when the new item does not add a guest, seats
            // are checked against covers, seats are not used as covers, and the check is not a
            // fast pay-in-full transaction.
            if (!newItemIncrementsGuestCount && RvcParm.General.ChkSeatWCovCnt && !RvcParm.General.UseSeatsForCov && !GuestCheck.FastTransactionIfPayInFull)
            {
                // Example: with 4 covers, adding an item on seat 5 to a check that uses seats 1 to
                // 4 gives 5 seats, which is more than 4 covers, so it fails.
                if (totalSeats > GuestCheck.Covers || currentSeat > GuestCheck.Covers)
                {
                    return new CommandResult(EErrorIds.COVER_COUNT_CONFLICT);
                }
            }
            return CommandResult.Success;


        }

        internal void ToggleConsolidation()
        {
            mConsolidation = !mConsolidation;
        }

        internal void ToggleDisplayFees()
        {
            // Does nothing before SortedDetail exists.
            if (SortedDetail == null)
            {
                return;
            }
            SortedDetail.DisplayFees = !SortedDetail.DisplayFees;
        }

        // Only possibly a non-zero number for Condiment Edit,
        // and only a meaningful return value if force is true.
        internal int GetCurrentParentPopupPageObjNum(bool force, out DbMenuItemClass dbMic)
        {
            // dbMic is always assigned, so callers can read it after any return.
            dbMic = null;

			// No check, no detail, or no selected parent returns 0.
			if(((null == GuestCheck) || (null == GuestCheck.Detail) || (CurrentParentItem <= 0)))
			{
				return 0;
			}

			int retval = 0;
			DbMenuItemDetail mid = GuestCheck.Detail.GetItemFromDetailLink(CurrentParentItem) as DbMenuItemDetail;

			if ((mid != null) && (m_OpsProcessor != null) && (m_OpsProcessor.OpsContext != null))
			{
				dbMic = mid.GetDbMenuItemClass(m_OpsProcessor.DataStore, m_OpsProcessor.OpsContext.RvcID);

				// Only a menu item class with required condiments yields a page.
				if ((dbMic != null) && (dbMic.AnyRequiredCondiments()))
				{
					retval = dbMic.PopupCondEditPageObjNum;

					// Fallback order: class edit page, RVC edit page, class order page, RVC order
					// page. Each step applies when the value is 0, or when force is set and the
					// value is negative.
					if ((retval == 0) || (force && (retval < 0)))
					{
						retval = RvcParm.General.PopupCondEditPageObjNum;
					}
					if ((retval == 0) || (force && (retval < 0)))
					{
						retval = dbMic.PopupCondOrderPageObjNum;
					}
					if ((retval == 0) || (force && (retval < 0)))
					{
						retval = RvcParm.General.PopupCondOrderPageObjNum;
					}
				}
			}

			return retval;
		}

		#endregion

		#region Check print/CWP info


		/// <summary>
		/// Print2Vouchers mechanism implementation
		/// Asks the operator if he wants to print 2 vouchers
		/// </summary>
		public bool Print2Vouchers()
		{
			// ask if the operator wants 2 copies
			return m_OpsProcessor.AskQuestion(EPromptsIds.HOW_MANY_VOUCHERS);
		}

		#endregion


		#region "Implementation of IPrintInfo wrapper functions"

		/// <summary>
		/// These wrappers read the processor's TransactionState on each call and hold no copy.
		/// </summary>
		public EmployeeSession EmplSession { get { return TransState.EmployeeSession; } }
		public DbTaxParameters TaxParm { get { return TransState.TaxParm; } }
		public DbWorkstation UwsDef { get { return TransState.UwsDef; } }
		public DbPropertyParameter PropertyParm { get { return TransState.PropertyParm; } }
		public DbPropertyDescriptor PropertyDesc { get { return TransState.PropertyDesc; } }
		public DbLanguages Languages { get { return TransState.Languages; } }
		public DbCurrencyParameters CurrencyParm { get { return TransState.CurrencyParm; } }
		public DbRevenueCenterParameter RvcParm { get { return TransState.RvcParm; } }
		public DbRvcConfiguration RvcConfig { get { return TransState.RvcConfig; } }
		public DbRevenueCenterDescriptor RvcDesc { get { return TransState.RvcDesc; } }
		public int BaseCurrencyDp { get { return TransState.BaseCurrencyDP; } }

		public Elmetor.PosCore.Common.Classes.TranslatedText Text
		{
			get { return m_OpsProcessor.Text; }
		}

		public int CurrentLangId
		{
			get { return m_OpsProcessor.CurrentLangId; }
		}

		public int GuestCheckAndCustomerDisplayLangId
		{
			get { return m_OpsProcessor.GuestCheckAndCustomerDisplayLangId; }
		}

		public int PopupGuestCheckAndCustomerDisplayLangId
		{
			get { return m_OpsProcessor.PopupGuestCheckAndCustomerDisplayLangId; }
		}

		public CurrentServingPeriod CurrentServingPeriod
		{
			get { return CurrentServPeriod; }
		}

		public GuestCheck GuestChk
		{
			get { return GuestCheck; }
		}

		public KdsDomState KdsDomState
		{
			get { return KdsState; }
		}

		public long ActiveKitchenThemeID
		{
			// 0 when no kitchen theme is active.
			get { return m_OpsProcessor.ActiveKitchenTheme == null ? 0 : m_OpsProcessor.ActiveKitchenTheme.KdsThemeID.Value; }
		}

		internal bool OperatorNeedsToEnterCovers
		{
			get
			{
				// GMS cover counts always overrides manual entry
				if (RvcParm.GMS.IsEnabled && !RvcParm.GMS.IgnoreCoverCount)
				{
					// Cover counts from GMS take precedence over manual entry unless GMS is set to
					// ignore them.
					return false;
				}

				// Covers are needed only when the operator must enter them, the cover key was not
				// used, seats do not stand for covers, and the check is not a waste account.
				return EmplSession.Operator.CoversEntryReqd && !GuestCheck.TF_COVER_KEY_USED && !RvcParm.General.UseSeatsForCov
					&& !GuestCheck.IsWasteActive;
			}
		}


		public void InitPrinterDefinitions(PrintDefinitions defs, int langid)
		{
			// Fills every print field from the current session, so the definitions reflect the
			// check and configuration as they are at this moment.
			defs.BaseCurrencyDp = BaseCurrencyDp;
			defs.Check = GuestCheck;
			defs.CurrencyParameters = CurrencyParm;
			defs.DS = m_OpsProcessor.DataStore;
			defs.Employee = EmplSession.Employee;
			defs.PropertyParameter = PropertyParm;
			defs.RvcConfig = RvcConfig;
			defs.RvcDesc = RvcDesc;
			defs.RvcParm = RvcParm;
			defs.TaxParameters = TaxParm;
			// The print time is taken in UTC when the definitions are built.
			defs.TimeUtc = DateTime.UtcNow;
			defs.Workstation = UwsDef;
			defs.AltCheckNumber = GuestCheck.CheckNumber;
			defs.DebugQuebecSrm = m_OpsProcessor.DebugQuebecSrm;
			defs.QuebecSrmCertification = m_OpsProcessor.QuebecSrmCertification;
			defs.QuebecSrmTestName = CmdDevBririnia.SRM_TEST_NAME;
			defs.LangId = langid;
			// The locale comes from the processor's own lookup for the chosen language.
			defs.LocaleId = m_OpsProcessor.GetLanguagesLocaleID(defs.LangId);
			defs.NumberFormatting = m_OpsProcessor.OpsNumberFormatInfo;
			if (CurrConv != null)
			{
				defs.ForeignCurrency = CurrConv.Currency;
			}
		}

		public int GetLanguagesLocaleId(int langid)
		{
			// Stops at the first language matching langid; a missing match, locale 0, or a locale
			// id that CultureInfo rejects all fall back to EN_US_LOCALEID.
			foreach (var i in m_OpsProcessor.DataStore.ReadLanguages().Values)
			{
				if (i.LangID.Value == langid)
				{
					if (i.LocaleID == 0)
					{
						// this rvc language has no locale specified; 
						break;
					}
					else
					{
						// attempt to use this locale; if it is not valid, fall back to the default.
						try
						{
							// check for valid locale setting; exception may be thrown
							CultureInfo cult = new CultureInfo(i.LocaleID);
							// Reached only when the CultureInfo constructor accepted the locale id
							// without throwing.
							return i.LocaleID;
						}
						catch
						{
							break;
						}
					}
				}
			}
			// Fallback for an unknown language, an unset locale, or an invalid locale.
			return EN_US_LOCALEID;
		}

		public object CustomFormatting(System.Collections.Generic.List<SortedDetailBase> sortedDetail, DeviceType deviceType, string name)
		{
			// Only menu item lines are passed on; other sorted lines are left out of the event
			// data.
			System.Collections.Generic.List<ExtensibilityOpsDisplayDetail> subitems = new System.Collections.Generic.List<ExtensibilityOpsDisplayDetail>();
			foreach (SortedDetailBase sitem in sortedDetail)
			{
				MiSortedDetail item = sitem as MiSortedDetail;
				if (item != null)
				{
					ExtensibilityOpsDisplayDetail elem = new ExtensibilityOpsDisplayDetail(item.NumFmtinfo);
					elem.MiName = item.Name.ToString();
					elem.MiCnt = item.Count;
					foreach (SortedDetailBase condiment in item.Condiments)
					{
						// A condiment with a count is shown as its count, a space and its name;
						// one with a blank count is shown by name alone.
						if (StringUtils.IsBlank(condiment.FormattedCount))
						{
							elem.MiCondiments.Add(condiment.Name.ToString());
						}
						else
						{
							elem.MiCondiments.Add(condiment.FormattedCount + " " + condiment.Name.ToString());
						}
					}
					subitems.Add(elem);
				}
			}
			var eventArgs = new OpsCustomOrderDeviceEventArgs(deviceType, subitems, name);
			// If no handler handles the event, an empty string is returned.
			if (RaiseEvent(eventArgs))
			{
				return eventArgs.ReturnData;
			}

			return string.Empty;
		}

		public void ShowException(string s, Exception ex)
		{
			m_OpsProcessor.ShowException(s, ex);
		}

		public void ShowError(ITranslatableString message)
		{
			m_OpsProcessor.ShowError(message);
		}

		public void ShowError(System.Enum e)
		{
			m_OpsProcessor.ShowError(e);
		}

		public void DisplayFeedbackDialog(ITranslatableString message, bool cancelAllowed, bool backupAllowed, bool continuePrompt, out EPrintUserFeedback feedback)
		{
			// Starts as Cancel so that every path leaves a value.
			feedback = EPrintUserFeedback.Cancel;

			// With cancel and backup allowed, YES means Retry, NO means Cancel and any other
			// answer means Backup.
			if (cancelAllowed && backupAllowed)
			{
				var response = m_OpsProcessor.AskRetryCancelBackupQuestion(message, continuePrompt);
				if (response == OpsAskYesNoCancelRequest.Result.YES)
				{
					feedback = EPrintUserFeedback.Retry;
				}
				else if (response == OpsAskYesNoCancelRequest.Result.NO)
				{
					feedback = EPrintUserFeedback.Cancel;
				}
				else
				{
					feedback = EPrintUserFeedback.Backup;
				}
			}
			else if (cancelAllowed && !backupAllowed)
			{
				// With cancel allowed and backup not allowed, the answer is either Retry or
				// Cancel.
				if (m_OpsProcessor.AskRetryCancelQuestion(message, continuePrompt))
				{
					feedback = EPrintUserFeedback.Retry;
				}
				else
				{
					feedback = EPrintUserFeedback.Cancel;
				}
			}
			else
			{
				// Every other case, including when neither option is allowed, asks retry or
				// backup.
				if (m_OpsProcessor.AskRetryBackupQuestion(message))
				{
					feedback = EPrintUserFeedback.Retry;
				}
				else
				{
					feedback = EPrintUserFeedback.Backup;
				}
			}
		}

		public string CurrencyToString(decimal data)
		{
			return m_OpsProcessor.CurrencyToString(data);
		}

		public string CurrencyToString(decimal data, NumberFormatInfo numberFormatInfo)
		{
			return m_OpsProcessor.CurrencyToString(data);
		}

		public void AddPrinterExtensibilityData(List<SortedDetailBase> list, DeviceType deviceType, int langId)
		{
			// Each top-level line is formatted first, then the condiments of menu items,
			// recursively.
			foreach (SortedDetailBase item in list)
			{
				// Loop through the sorted detail to filter the update based on the device type.
				CheckDetailFormatOverride(item.DetailItem, item, deviceType, langId);

				MiSortedDetail menuItem = item as MiSortedDetail;
				if (menuItem != null)
				{
					AddCondimentExtensibilityData(menuItem.Condiments, deviceType, langId);
				}
			}
		}

		public decimal ConvertCurrency(decimal amount, bool baseToForeign)
		{
			// Converts between the base currency and the active conversion's currency using that
			// conversion's rate.
			decimal currencyAmount = CurrencyUtil.Convert(amount,
								(int)CurrencyParm.CurrencyID, (int)BaseCurrencyDp,
								(int)CurrConv.Currency.CurrencyID, (int)CurrConv.Currency.ScaleFactor,
								(int)CurrConv.Conversion.CurrencyID, (int)CurrConv.Conversion.DestCurrencyID,
								CurrConv.Conversion.Rate, baseToForeign);

			// Results are rounded by the foreign currency instance rules when converting to
			// foreign, and by the base currency rules when converting back.
			if (baseToForeign)
			{
				return RoundCurrency(currencyAmount, CurrConv.CurrencyInstance, CurrConv.Currency);
			}
			else
			{
				return RoundCurrency(currencyAmount, CurrencyParm, CurrencyParm.BaseCurrency);
			}
		}

		public bool RaiseEvent(EventMonitorArgs args)
		{
			return m_OpsProcessor.RaiseEvent(args);
		}

		public bool RaiseSimEvent(EventMonitorArgs args)
		{
			return m_OpsProcessor.RaiseSimEvent(args);
		}

		public int CashDrawerNumber()
		{
			// Uses the processor's cash drawer selection.
			return Elmetor.Ops.Hardware.CashDrawers.SelectCashDrawer(m_OpsProcessor);
		}

		public VoucherOutput VoucherOutputData { get; set; }

		public void ShowMessageWithTimer(string message, string printJobGuid)
		{
			// The decimal constructor with scale 1 gives 30.0, which is passed as the timer value.
			m_OpsProcessor.ShowMessageWithTimer(message, new decimal(300, 0, 0, false, 1), printJobGuid);
		}

		/// <summary>
		/// This function is used to load data associated with the event defined in
		/// the check detail that has been created.
		/// It reads the menu level details associated with the event
		/// in order to configure the view of the State to be used with a major event.
		/// </summary>
		public void LoadEventsData()
		{
			// Loads only once for a check that has an event detail id; every lookup failure or
			// exception leaves the check's event fields as they were.
			if ((!this.GuestCheck.EventDataLoaded) && (this.GuestCheck.EventDefDtlID > 0))
			{
				DataStoreClient dataStore = this.OpsProc.DataStore;
				try
				{
					DbGroupEventDefDtl eventDefDtl = dataStore.ReadGroupEventDefDtlByID(new DbKey.GroupEventDefDtlID(this.GuestCheck.EventDefDtlID));
					if (eventDefDtl != null)
					{
						DbGroupEventDef eventDef = dataStore.ReadGroupEventDefByID(new DbKey.GroupEventDefID(eventDefDtl.GroupEventDefID));
						if (eventDef != null)
						{
							DbGroupEventType eventType = dataStore.ReadGroupEventTypeByID(new DbKey.GroupEventTypeID(eventDef.GroupEventTypeID));
							if (eventType != null)
							{
								// The loaded flag is set only once the event type is found, so an
								// earlier miss or exception lets a later call try again.
								GuestCheck.EventDataLoaded = true;
								GuestCheck.EventMainMenuLevel = eventType.MenuLvlIndex;
								GuestCheck.EventSubMenuLevel = eventType.SubMenuLvlIndex;
								// An event with either level above 0 lets SelectAutoMenuLevel
								// apply the event levels even during an active transaction.
								GuestCheck.UseEventMenuLevel = 
									GuestCheck.EventMainMenuLevel > 0 ||
									GuestCheck.EventSubMenuLevel > 0;
								GuestCheck.EventDefObjNum = eventDef.ObjectNumber;
								GuestCheck.EventTypeId = (long)eventType.GroupEventTypeID;								
								// Subtype and area are optional: missing records leave those
								// fields unset without stopping the load.
								DbGroupEventSubType subType = dataStore.ReadGroupEventSubTypeByID(new DbKey.GroupEventSubTypeID(eventDef.GroupEventSubTypeID));
								if (subType != null)
								{
									GuestCheck.EventSubTypeId = (long)subType.GroupEventSubTypeID;
								}
								DbGroupEventArea eventArea = dataStore.ReadGroupEventAreaByID(new DbKey.GroupEventAreaID(eventDefDtl.GroupEventAreaID));
								if (eventArea != null)
								{
									GuestCheck.EventAreaObjNum = eventArea.ObjectNumber;
								}
							}
						}
					}
				}
				catch
				{
				}
			}
		}
		#endregion
	}
}
