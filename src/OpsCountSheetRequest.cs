/*
 * Runs a cash count-sheet dialog. The user steps through pages, groups and entries, typing counts,
 * amounts or reference numbers into a keyboard buffer. The last page lists per-class totals, where
 * a reason is picked for each variance. OnProcessCommand dispatches the dialog commands; Next and
 * Previous call UpdateEntry, which checks the buffer, stores it in the selected entry and then
 * moves through the entry, group and page chain. The selection setters cascade into one another,
 * recompute totals, refill the buffer and raise change notifications for the view, while
 * checkNonDenominatedEntry can stop the user leaving a group whose last entry lacks a required
 * reference. On Exit the sheet is checked for reasons and count thresholds, and each failed
 * attempt is counted, journaled and persisted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Elmetor.CashManagement;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.Communications;
using Elmetor.Ops.IntegratedCashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops;

public class OpsCountSheetRequest : OpsEntryRequest
{
	/// <summary>
	/// Reason descriptors exposed through Reasons; nothing else in the class reads or writes this
	/// field.
	/// </summary>
	private Descriptors m_Reasons = new Descriptors();

	private ObservableCollection<string> m_LookupValues = new ObservableCollection<string>();

	private CountSheet m_CountSheet;

	private DenominatedGroup m_DenominatedGroup;

	private TotalsPageGroup m_TotalsPageGroup;

	private NonDenominatedGroup m_NonDenominatedGroup;

	/// <summary>
	/// Entry currently being edited; UpdateEntry, ClearEntryArea and UpdateEntryArea all branch on
	/// its concrete type.
	/// </summary>
	private ICountSheetEntry m_SelectedCountSheetEntry;

	/// <summary>
	/// Entry selected just before the current one; the SelectedCountSheetEntry setter updates it on
	/// every change.
	/// </summary>
	private ICountSheetEntry m_LastCountSheetEntry;

	private TotalsPageEntry m_SelectedCountSheetEntryTotal;

	private Page m_SelectedPage;

	private IGroup m_SelectedGroup;

	private IGroup m_SelectedTotalGroup;

	/// <summary>
	/// For a non-denominated entry, true while the amount field is being edited and false while the
	/// reference field is. Navigation flips it so that each entry is typed as amount first, then
	/// reference.
	/// </summary>
	private bool m_AmountActive = true;

	private decimal m_PageTotal;

	private decimal m_GroupTotal;

	private bool m_ShowBlindTotals;

	private bool m_ShowReasons;

	/// <summary>
	/// Buffer length used for counts and amounts; reference numbers use m_MaxReferenceSize instead.
	/// </summary>
	private int m_MaxEntrySize = 13;

	private int m_MaxReferenceSize = 17;

	private ITranslatableString m_CurrentOperationText;

	/// <summary>
	/// "Red" marks rejected input or a missing reason or reference; most selection changes set it
	/// back to "Black".
	/// </summary>
	private string m_OperationTextColor = "Black";

	/// <summary>
	/// Set once failed counts reach the configured maximum; DialogExit then closes the dialog even
	/// though validation failed.
	/// </summary>
	private bool maxCountAttemptsExceeded;

	/// <summary>
	/// Cleared when the override authorization is refused, so the forced close after too many
	/// failed attempts reports Success as false.
	/// </summary>
	private bool updateBalanceOnCount = true;

	private long m_authorizingEmployeeID;

	/// <summary>
	/// Tracks whether the totals page has already taken its first Next press. The first press only
	/// refreshes NextEnabled and keeps the current total; later presses move to the next total.
	/// </summary>
	private bool UpdateTotalsPage;

	/// <summary>
	/// When true, totals navigation skips classes with zero variance; handheld devices (IsHHT) step
	/// through every class instead.
	/// </summary>
	private bool m_OnlyTotalsWithVariance = true;

	/// <summary>
	/// When false, the SelectedPage and SelectedGroup setters do not auto-select the first group or
	/// entry, so MoveToPreviousPage can land on the last group instead.
	/// </summary>
	private bool setFirst = true;

	public OpsCountSheetRequest(CountSheet countSheet, ITranslatableString title, string reference)
	{
		OpsContext = countSheet.OP.OpsContext;
		TranslatableTitle = title;
		CurrentOperationTextColor = "Black";
		RequestType = OpsRequestType.CountSheetRequest;
		TemplateName = "Request.CountSheet";
		ResourceName = "CountSheetDialog";
		CountSheet = countSheet;
		SetBufferLength(m_MaxEntrySize);
		CountSheet.Title = title;
		CountSheet.Reference = reference;
		// On a handheld device every total is visited; elsewhere only classes with a variance are
		// visited.
		m_OnlyTotalsWithVariance = !OpsContext.IsHHT;
		// Selection is made through the property setters, so each step cascades: selecting the
		// page selects its first group, which selects its first entry. The explicit assignments
		// below then become no-ops when the values already match.
		if (CountSheet.Pages.Count > 0)
		{
			SelectedPage = CountSheet.Pages.First();
			if (SelectedPage.Groups.Count > 0)
			{
				SelectedGroup = SelectedPage.Groups.First();
				if (SelectedGroup.Entries.Count > 0)
				{
					SelectedCountSheetEntry = SelectedGroup.Entries.First();
				}
			}
			if (CountSheet.TotalsPageIndex.Count > 0)
			{
				SelectedTotalGroup = CountSheet.TotalsPageIndex.FirstOrDefault();
				// Each TotalsPageEntry keeps the item's position in this list as LookupItemIndex.
				// Later code reads it back with CountSheet.Items.ElementAt, so it relies on the
				// dictionary enumerating in the same order it does here.
				List<Item> items = CountSheet.Items.Values.ToList();
				List<DbCmItem> classes = null;
				ReceptacleHelper.GetAvailableCmClasses(countSheet.OP, false, false, out classes, null, EErrorIds.FailedGetCmClasses);
				// Only cash-management classes that also appear among the sheet's items get a
				// totals row; classes not found (FindIndex returns -1) are skipped.
				foreach (DbCmItem cmClass in classes)
				{
					int itemIndex = items.FindIndex((Item i) => i.DbItem == cmClass);
					if (itemIndex >= 0)
					{
						SelectedTotalGroup.Entries.Add(new TotalsPageEntry(CountSheet.OP, cmClass.CmItemID, cmClass.Name, itemIndex, ReceptacleHelper.GetClassDecimalPlaces(countSheet.OP, cmClass)));
					}
				}
				if (SelectedTotalGroup.Entries.Count > 0)
				{
					SelectedCountsheetEntryTotal = (TotalsPageEntry)SelectedTotalGroup.Entries.First();
				}
			}
		}
		// A failed lookup is only shown to the user; construction continues, using whatever the
		// out values hold.
		CommandResult commandResult = ReceptacleHelper.GetReceptacleAssignedWorkstationDetails(countSheet.ReceptacleDetail.mGuid, countSheet.OP, out var assignedToWorkstation, out var workstationId);
		if (commandResult.IsFailed)
		{
			countSheet.OP.ShowMessage(commandResult);
		}
		// The receptacle counts as bound to a workstation only when it is assigned and its
		// receptacle type is 2. ValidateSave refuses to save in that case.
		AssignedToWorksation = assignedToWorkstation && countSheet.ReceptacleDetail.mReceptacleType == 2;
		NextEnabled = true;
		OnPropertyChanged("NextEnabled");
	}

	/// <summary>
	/// The dialog is 80% of the window width; for example, a width of 1024 gives (int)819.2, which
	/// is 819.
	/// </summary>
	public int MinWidth => (int)(OpsContext.WindowWidth * 0.8);

	public bool AssignedToWorksation { get; set; }

	public bool RequireReason { get; set; }

	public bool ShowReasons
	{
		get
		{
			return m_ShowReasons;
		}
		set
		{
			m_ShowReasons = value;
			OnPropertyChanged("ShowReasons");
		}
	}

	/// <summary>
	/// Writes through to the count sheet as well, so the sheet and this request always agree.
	/// UpdateItemTotals only turns on ShowReasons when this is true.
	/// </summary>
	public bool ShowBlindTotals
	{
		get
		{
			return m_ShowBlindTotals;
		}
		set
		{
			m_ShowBlindTotals = value;
			m_CountSheet.ShowBlindTotals = value;
			OnPropertyChanged("ShowBlindTotals");
		}
	}

	/// <summary>
	/// The view's page list omits TotalsPage instances; the totals are shown through the totals
	/// group instead.
	/// </summary>
	public IEnumerable Pages => CountSheet.Pages.Where((Page p) => !(p is TotalsPage)).ToList();

	/// <summary>
	/// Changing the size also resizes the keyboard buffer straight away.
	/// </summary>
	public int MaxEntrySize
	{
		get
		{
			return m_MaxEntrySize;
		}
		set
		{
			m_MaxEntrySize = value;
			SetBufferLength(value);
		}
	}

	public string PageTotalText
	{
		get
		{
			string result = string.Empty;
			if (SelectedPage != null)
			{
				result = new TranslatableFormatter(new TransTextString(EICMDialogIds.PageTotalTitle, OpsContext.OpsProcessor.Text), SelectedPage.Name).GetString(LanguageId);
			}
			return result;
		}
	}

	public decimal PageTotal
	{
		get
		{
			return m_PageTotal;
		}
		set
		{
			m_PageTotal = value;
			OnPropertyChanged("Pages");
			OnPropertyChanged("PageTotal");
		}
	}

	public string GroupTotalText
	{
		get
		{
			string result = string.Empty;
			if (SelectedGroup != null)
			{
				result = new TranslatableFormatter(new TransTextString(EICMDialogIds.PageTotalTitle, OpsContext.OpsProcessor.Text), SelectedGroup.Name).GetString(LanguageId);
			}
			return result;
		}
	}

	/// <summary>
	/// Decimal places are taken from the first entry of the selected group.
	/// </summary>
	public int GroupDecimals => m_SelectedGroup.Entries[0].CurrencyDecimalPlaces;

	public decimal GroupTotal
	{
		get
		{
			return m_GroupTotal;
		}
		set
		{
			// GroupDecimals is raised together with the total so that the view reformats the value
			// with the current group's decimal places.
			m_GroupTotal = value;
			OnPropertyChanged("GroupTotal");
			OnPropertyChanged("GroupDecimals");
		}
	}

	/// <summary>
	/// Both are derived from the selected page's position. On the page at index 1 they give 2 and
	/// 0; with no page selected, IndexOf returns -1, giving 0 and -2.
	/// </summary>
	public int NextPageIndex => CountSheet.Pages.IndexOf(SelectedPage) + 1;

	public int PreviousPageIndex => CountSheet.Pages.IndexOf(SelectedPage) - 1;

	/// <summary>
	/// Builds one row per totals entry, reading the counted, expected and variance text and the
	/// reason from the item at the entry's LookupItemIndex. The rows are then projected into
	/// anonymous objects for the grid.
	/// </summary>
	public IEnumerable CountedItems
	{
		get
		{
			List<TotalsGrid> totalsGrids = new List<TotalsGrid>();
			foreach (TotalsPageEntry entry in SelectedTotalGroup.Entries)
			{
				TotalsGrid totalsGrid = new TotalsGrid();
				Item item = CountSheet.Items.ElementAt(entry.LookupItemIndex).Value;
				totalsGrid.Name = item.DbItem.Name.GetText(LanguageId);
				totalsGrid.DisplayCounted = item.DisplayCounted;
				totalsGrid.DisplayExpected = item.DisplayExpected;
				totalsGrid.DisplayVariance = item.DisplayVariance;
				totalsGrid.ReasonName = item.ReasonName;
				totalsGrids.Add(totalsGrid);
			}
			return (from i in totalsGrids
				select new { i.Name, i.DisplayCounted, i.DisplayExpected, i.DisplayVariance, i.ReasonName }).ToList();
		}
	}

	public string AbbreviatedPreviousText => OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.AbbreviatedCancel), LanguageId);

	public string PreviousButtonText => OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.Previous), LanguageId);

	public string NextButtonText => OpsContext.OpsProcessor.Text.GetString(GetDialogButtonId(EDialogIds.Next), LanguageId);

	/// <summary>
	/// Leaving a page is refused when the current non-denominated group still needs a reference.
	/// The setter then returns without changing anything and flags PageSelectionRefreshRequired, so
	/// the next default-handled command re-raises SelectedPage and the view snaps back.
	/// </summary>
	public Page SelectedPage
	{
		get
		{
			return m_SelectedPage;
		}
		set
		{
			if (m_SelectedPage == value)
			{
				return;
			}
			if (value != null && !checkNonDenominatedEntry())
			{
				PageSelectionRefreshRequired = true;
				return;
			}
			m_SelectedPage = value;
			// Skipped when setFirst is false, so that MoveToPreviousPage can choose the last group
			// itself.
			if (m_SelectedPage != null && setFirst)
			{
				SelectedGroup = m_SelectedPage.Groups.FirstOrDefault();
			}
			// Item counts are summed over all pages before the page and group totals are
			// refreshed, so the totals grid reflects every entry made so far.
			UpdateItemTotals();
			UpdatePageTotals();
			// The last page in CountSheet.Pages is treated as the totals page. Arriving there
			// selects the first total that FindNextTotal accepts and fires a Timer command through
			// the processor.
			if (m_SelectedPage == CountSheet.Pages.ElementAt(CountSheet.Pages.Count - 1))
			{
				InitializeTotalsPage();
				SelectedCountSheetEntryTotalIndex = FindNextTotal(-1);
				PreviousEnabled = true;
				OnPropertyChanged("PreviousEnabled");
				OnPropertyChanged("CountSheet");
				OnPropertyChanged("CountedItems");
				OpsContext.OpsProcessor.ProcessCommand(new OpsCommand(OpsCommandType.Timer));
			}
			else
			{
				UpdateTotalsPage = false;
				NextEnabled = true;
				OnPropertyChanged("NextEnabled");
			}
			CurrentOperationTextColor = "Black";
			OnPropertyChanged("NextPageIndex");
			OnPropertyChanged("PreviousPageIndex");
			OnPropertyChanged("SelectedPage");
			OnPropertyChanged("SelectedPageClass");
			OnPropertyChanged("PageTotalText");
		}
	}

	/// <summary>
	/// After the total changes, FindNextTotal is called from its index only to recompute
	/// NextEnabled and clear stale reasons; its return value is discarded.
	/// </summary>
	public TotalsPageEntry SelectedCountsheetEntryTotal
	{
		get
		{
			return m_SelectedCountSheetEntryTotal;
		}
		set
		{
			if (m_SelectedCountSheetEntryTotal != value)
			{
				m_SelectedCountSheetEntryTotal = value;
				CurrentOperationTextColor = "Black";
				FindNextTotal(SelectedTotalGroup.Entries.IndexOf(value));
				OnPropertyChanged("SelectedCountSheetEntryTotal");
			}
		}
	}

	public ICountSheetEntry SelectedCountSheetEntry
	{
		get
		{
			return m_SelectedCountSheetEntry;
		}
		// Each change records the previous entry, refreshes the page and group totals, and refills
		// the keyboard buffer from the new entry.
		set
		{
			if (m_SelectedCountSheetEntry != value)
			{
				m_LastCountSheetEntry = m_SelectedCountSheetEntry;
				m_SelectedCountSheetEntry = value;
				CurrentOperationTextColor = "Black";
				UpdatePageTotals();
				UpdateEntryArea();
				OnPropertyChanged("SelectedCountSheetEntry");
			}
		}
	}

	public ICountSheetEntry LastCountSheetEntry
	{
		get
		{
			return m_LastCountSheetEntry;
		}
		set
		{
			if (m_LastCountSheetEntry != value)
			{
				m_LastCountSheetEntry = value;
			}
		}
	}

	public bool PreviousEnabled { get; set; }

	public bool NextEnabled { get; set; }

	public bool ReasonsEnabled { get; set; }

	public bool PageSelectionRefreshRequired { get; set; }

	/// <summary>
	/// The position is shown 1-based; the third of five totals reads as 3 and 5.
	/// </summary>
	public string CountSheetTotalsClassCountText => new TranslatableFormatter(EICMDialogIds.TotalsClassCount, OpsContext.OpsProcessor.Text, (SelectedCountSheetEntryTotalIndex + 1).ToString(), SelectedTotalGroup.Entries.Count.ToString()).GetString(LanguageId);

	public int SelectedCountSheetEntryTotalIndex
	{
		get
		{
			if (SelectedTotalGroup != null)
			{
				return SelectedTotalGroup.Entries.IndexOf(SelectedCountsheetEntryTotal);
			}
			return -1;
		}
		// Negative values and empty groups are ignored. Otherwise the selected total is changed,
		// and CountSheet.SelectedReason is synced to that class's stored reason. A class with no
		// reason shows the "no reason" prompt text under key 0. Reasons are only enabled when the
		// class has a non-zero variance.
		set
		{
			if (SelectedTotalGroup.Entries.Count <= 0 || value < 0)
			{
				return;
			}
			SelectedCountsheetEntryTotal = (TotalsPageEntry)SelectedTotalGroup.Entries.ElementAt(value);
			foreach (KeyValuePair<CmItemID, Item> item in CountSheet.Items)
			{
				if (item.Value.DbItem.CmItemID != SelectedCountsheetEntryTotal.ItemID)
				{
					continue;
				}
				// The reason already matches the selection, so nothing is reassigned and no change
				// is raised.
				if (item.Value.ReasonID == CountSheet.SelectedReason.Key)
				{
					break;
				}
				if (item.Value.ReasonID == 0)
				{
					CountSheet.SelectedReason = new KeyValuePair<int, string>(0, OpsContext.OpsProcessor.GetOpsText(EPromptsIds.OvershortNoReason));
				}
				else
				{
					CountSheet.SelectedReason = new KeyValuePair<int, string>(item.Value.ReasonID, item.Value.ReasonName);
				}
				OnPropertyChanged("SelectedReason");
				break;
			}
			ReasonsEnabled = CountSheet.Items.ElementAt(SelectedCountsheetEntryTotal.LookupItemIndex).Value.Variance != decimal.Zero;
			OnPropertyChanged("ReasonsEnabledHHT");
			OnPropertyChanged("CountedItemList");
			OnPropertyChanged("SelectedCountSheetEntryTotalIndex");
			OnPropertyChanged("TotalsClassCount");
		}
	}

	public int SelectedCountSheetEntryIndex
	{
		get
		{
			if (SelectedGroup != null)
			{
				return SelectedGroup.Entries.IndexOf(SelectedCountSheetEntry);
			}
			return -1;
		}
		// Out-of-range values are ignored. Moving to any entry other than the group's last runs
		// the reference check only so that its error is shown; its result does not block the move.
		set
		{
			if (SelectedGroup == null || value < 0 || value >= SelectedGroup.Entries.Count)
			{
				return;
			}
			ICountSheetEntry countSheetEntry = SelectedGroup.Entries.LastOrDefault();
			if (countSheetEntry != null && value != SelectedGroup.Entries.IndexOf(countSheetEntry))
			{
				checkNonDenominatedEntry();
			}
			SelectedCountSheetEntry = SelectedGroup.Entries.ElementAt(value);
			// Previous is disabled only at the first entry of the first group on the first page.
			if (SelectedGroup == CountSheet.Pages.ElementAt(0).Groups.ElementAt(0) && SelectedCountSheetEntryIndex == 0)
			{
				PreviousEnabled = false;
			}
			else
			{
				PreviousEnabled = true;
			}
			OnPropertyChanged("SelectedCountSheetEntryIndex");
			OnPropertyChanged("PreviousEnabled");
		}
	}

	public IGroup SelectedTotalGroup
	{
		get
		{
			return m_SelectedTotalGroup;
		}
		set
		{
			if (m_SelectedTotalGroup != value)
			{
				m_SelectedTotalGroup = value;
				TotalsPageGroup = m_SelectedTotalGroup as TotalsPageGroup;
				CurrentOperationTextColor = "Black";
				OnPropertyChanged("SelectedTotalGroup");
			}
		}
	}

	/// <summary>
	/// The change is refused when checkNonDenominatedEntry fails. Assigning null clears both typed
	/// group properties, which is how RemoveNonDenominatedEntry and InsertNonDenominatedEntry force
	/// a full refresh by setting null and then the same group again.
	/// </summary>
	public IGroup SelectedGroup
	{
		get
		{
			return m_SelectedGroup;
		}
		set
		{
			if (m_SelectedGroup != value && checkNonDenominatedEntry())
			{
				m_SelectedGroup = value;
				if (m_SelectedGroup == null || m_SelectedGroup is DenominatedGroup)
				{
					DenominatedGroup = m_SelectedGroup as DenominatedGroup;
				}
				// Entering a non-denominated group always starts on the amount field.
				if (m_SelectedGroup == null || m_SelectedGroup is NonDenominatedGroup)
				{
					NonDenominatedGroup = m_SelectedGroup as NonDenominatedGroup;
					m_AmountActive = true;
				}
				CurrentOperationTextColor = "Black";
				// First() assumes the group has entries. For non-denominated groups, the
				// NonDenominatedGroup setter above has already added a blank entry when the group
				// was empty.
				if (m_SelectedGroup != null && setFirst)
				{
					ICountSheetEntry countSheetEntry = m_SelectedGroup.Entries.First();
					SelectedCountSheetEntryIndex = SelectedGroup.Entries.IndexOf(countSheetEntry);
				}
				UpdateEntryArea();
				UpdateCurrentOperationText();
				OnPropertyChanged("SelectedGroup");
				OnPropertyChanged("GroupTotalText");
			}
		}
	}

	public KeyValuePair<int, string> SelectedReason
	{
		get
		{
			return CountSheet.SelectedReason;
		}
		// Changes are detected by reason name, not key. A new reason is applied to the selected
		// total's item at once through UpdateTotalEntry.
		set
		{
			if (CountSheet.SelectedReason.Value != value.Value)
			{
				CountSheet.SelectedReason = value;
				OnPropertyChanged("SelectedReason");
				UpdateTotalEntry();
			}
		}
	}

	public CountSheet CountSheet
	{
		get
		{
			return m_CountSheet;
		}
		private set
		{
			if (m_CountSheet != value)
			{
				m_CountSheet = value;
				OnPropertyChanged("CountSheet");
			}
		}
	}

	public NonDenominatedGroup NonDenominatedGroup
	{
		get
		{
			return m_NonDenominatedGroup;
		}
		private set
		{
			// Null assignments always pass this check, so clearing the group still raises its
			// change notification.
			if (m_NonDenominatedGroup != value || value == null)
			{
				m_NonDenominatedGroup = value;
				// An empty non-denominated group gets one blank entry in the base currency's
				// decimal places, and that entry is selected.
				if (m_NonDenominatedGroup != null && !m_NonDenominatedGroup.Entries.Any())
				{
					m_NonDenominatedGroup.Entries.Add(new NonDenominatedEntry(OpsContext.OpsProcessor, m_NonDenominatedGroup.ItemID, OpsContext.OpsProcessor.TransactionState.BaseCurrencyDP));
					SelectedCountSheetEntry = m_NonDenominatedGroup.Entries.LastOrDefault();
				}
				OnPropertyChanged("NonDenominatedGroup");
			}
		}
	}

	public DenominatedGroup DenominatedGroup
	{
		get
		{
			return m_DenominatedGroup;
		}
		private set
		{
			if (m_DenominatedGroup != value || value == null)
			{
				m_DenominatedGroup = value;
				OnPropertyChanged("DenominatedGroup");
			}
		}
	}

	public TotalsPageGroup TotalsPageGroup
	{
		get
		{
			return m_TotalsPageGroup;
		}
		private set
		{
			if (m_TotalsPageGroup != value || value == null)
			{
				m_TotalsPageGroup = value;
				OnPropertyChanged("TotalsPageGroup");
			}
		}
	}

	public Descriptors Reasons
	{
		get
		{
			return m_Reasons;
		}
		set
		{
			m_Reasons = value;
		}
	}

	public long AuthorizingEmployeeID => m_authorizingEmployeeID;

	public string CurrentOperationTextColor
	{
		get
		{
			return m_OperationTextColor;
		}
		private set
		{
			m_OperationTextColor = value;
			OnPropertyChanged("CurrentOperationTextColor");
		}
	}

	/// <summary>
	/// m_CurrentOperationText is set by UpdateCurrentOperationText. Reading this before the first
	/// call to that method finds the field unset.
	/// </summary>
	public string CurrentOpertationText => m_CurrentOperationText.GetString(LanguageId);

	public ObservableCollection<string> LookupValues => m_LookupValues;

	public string LookupType => "Custom";

	public string VarianceHeader => new TransTextString(EICMDialogIds.Variance, OpsContext.OpsProcessor.Text).GetString(LanguageId);

	public string ExpectedHeader => new TransTextString(EICMDialogIds.Expected, OpsContext.OpsProcessor.Text).GetString(LanguageId);

	public string ClassHeader => new TransTextString(EICMDialogIds.TotalsClassHeader, OpsContext.OpsProcessor.Text).GetString(LanguageId);

	public string CountHeader => new TransTextString(EICMDialogIds.Count, OpsContext.OpsProcessor.Text).GetString(LanguageId);

	public string KeyboardButtonText => new TransTextString(EDialogIds.KeyboardButton, OpsContext.OpsProcessor.Text).GetString(LanguageId);

	public bool IsSave { get; set; }

	/// <summary>
	/// Converts an entered amount into a whole number of units of the entry's multiplier. A
	/// non-positive multiplier or a negative amount is logged and gives 0.
	/// </summary>
	public long CalculateCount(DenominatedEntry entry, decimal amount)
	{
		long result = 0L;
		if (entry.Multiplier <= 0m)
		{
			CMLogger.LogAlways("CountSheet: Denominated Entry: Invalid multiplier.");
			return result;
		}
		if (amount < 0m)
		{
			CMLogger.LogAlways("CountSheet: Denominated Entry: Amount entered invalid.");
			return result;
		}
		// The cast to int truncates toward zero, so 7.50 with a 0.25 multiplier gives 30, but 7.60
		// also gives 30; UpdateAmount catches that remainder by multiplying back. Amounts whose
		// quotient exceeds int.MaxValue give a count of 0.
		try
		{
			result = (int)(amount / entry.Multiplier);
		}
		catch (OverflowException)
		{
			CMLogger.LogAlways("CountSheet: Denominated Entry: Amount entered invalid.");
		}
		return result;
	}

	/// <summary>
	/// Dispatches dialog commands. Next, Previous and keyboard input store the buffer into the
	/// selected entry and then move the selection; Exit, Save and Cancel decide whether and how the
	/// request closes. Commands not handled here fall through to the base class after the
	/// navigation flags are refreshed.
	/// </summary>
	protected override CommandResult OnProcessCommand(OpsCommand command)
	{
		CommandResult result = CommandResult.Success;
		switch (command.Command)
		{
		case OpsCommandType.ClearKey:
			ClearEntryArea();
			break;
		case OpsCommandType.DialogOk:
		case OpsCommandType.DialogNext:
			// The totals page has no typed entry, so UpdateEntry is skipped there. On any other
			// page, a rejected entry stops the whole Next.
			if (SelectedPage == CountSheet.Pages.ElementAt(CountSheet.Pages.Count - 1) || UpdateEntry(progressForward: true))
			{
				if (SelectedPage == CountSheet.Pages.ElementAt(CountSheet.Pages.Count - 1))
				{
					PreviousEnabled = true;
					OnPropertyChanged("PreviousEnabled");
					if (!UpdateTotalsPage)
					{
						UpdateTotalsPage = true;
						FindNextTotal(SelectedCountSheetEntryTotalIndex);
					}
					else
					{
						SelectedCountSheetEntryTotalIndex = FindNextTotal(SelectedCountSheetEntryTotalIndex);
					}
					UpdateTotalEntry();
				}
				UpdateEntryArea();
				UpdateCurrentOperationText();
				OnPropertyChanged("CountSheet");
			}
			break;
		// Previous also saves the current buffer first. A rejected value keeps the user on the
		// entry.
		case OpsCommandType.DialogPrev:
			if (UpdateEntry(progressForward: false))
			{
				if (SelectedPage == CountSheet.Pages.ElementAt(CountSheet.Pages.Count - 1))
				{
					// On the totals page, this walks backward from the current total to the
					// nearest one that navigation would show. When none is left, the dialog drops
					// back into the last counted group and clears UpdateTotalsPage, so the next
					// arrival starts the totals pass again.
					int previousTotalIndex = -1;
					if (SelectedCountSheetEntryTotalIndex > 0)
					{
						for (int index = SelectedCountSheetEntryTotalIndex - 1; index >= 0; index--)
						{
							TotalsPageEntry totalsPageEntry = (TotalsPageEntry)SelectedTotalGroup.Entries.ElementAt(index);
							if (m_OnlyTotalsWithVariance && CountSheet.Items.ElementAt(totalsPageEntry.LookupItemIndex).Value.Variance == decimal.Zero)
							{
								continue;
							}
							previousTotalIndex = index;
							break;
						}
						if (previousTotalIndex < 0)
						{
							SelectedCountSheetEntryTotalIndex = 0;
							MoveToPreviousGroup();
							UpdateTotalsPage = false;
						}
						else
						{
							SelectedCountSheetEntryTotalIndex = previousTotalIndex;
						}
						UpdateTotalEntry();
					}
					else
					{
						MoveToPreviousGroup();
						UpdateTotalsPage = false;
					}
				}
				UpdateEntryArea();
				UpdateCurrentOperationText();
				OnPropertyChanged("CountSheet");
				NextEnabled = true;
				OnPropertyChanged("NextEnabled");
			}
			break;
		case OpsCommandType.DialogNextPage:
		case OpsCommandType.DialogPreviousPage:
			// Direct page jumps use command.NextPage as a zero-based target; values outside the
			// page list leave the page unchanged.
			if (checkNonDenominatedEntry())
			{
				if (command.NextPage >= 0 && command.NextPage < CountSheet.Pages.Count)
				{
					SelectedPage = CountSheet.Pages.ElementAt(command.NextPage);
					if (SelectedPage == CountSheet.Pages.ElementAt(CountSheet.Pages.Count - 1))
					{
						UpdateTotalsPage = true;
					}
					else
					{
						UpdateTotalsPage = false;
					}
					if (command.NextPage > 0)
					{
						PreviousEnabled = true;
						OnPropertyChanged("PreviousEnabled");
					}
					if (command.NextPage < CountSheet.Pages.Count - 1)
					{
						NextEnabled = true;
						OnPropertyChanged("NextEnabled");
					}
				}
				UpdateEntryArea();
			}
			break;
		case OpsCommandType.PopupAlphaNumericKeyboard:
			ProcessKeyboardPopup();
			break;
		case OpsCommandType.DialogCancel:
			if (OpsContext.OpsProcessor.AskQuestion(EConfirmIds.ConfirmCountSheetCancel))
			{
				Success = false;
				OpsContext.CloseCurrentRequest();
			}
			break;
		case OpsCommandType.DialogDelete:
		{
			// Only non-denominated entries can be deleted; for any other entry the command
			// succeeds without doing anything.
			if (!(SelectedCountSheetEntry is NonDenominatedEntry entry))
			{
				return CommandResult.Success;
			}
			if (OpsContext.OpsProcessor.AskQuestion(EConfirmIds.DeleteInstructionSet))
			{
				RemoveNonDenominatedEntry(entry);
			}
			break;
		}
		// A failed validation normally keeps the dialog open. Once the maximum number of attempts
		// is reached, it closes anyway, with Success reflecting whether a supervisor authorized
		// the override.
		case OpsCommandType.DialogExit:
			if (ValidateCountSheet())
			{
				Result = m_KeyboardBuffer.ResultText;
				Success = true;
				OpsContext.CloseCurrentRequest();
			}
			else if (maxCountAttemptsExceeded)
			{
				Success = updateBalanceOnCount;
				OpsContext.CloseCurrentRequest();
			}
			break;
		case OpsCommandType.Save:
			if (ValidateSave())
			{
				Success = true;
				IsSave = true;
				OpsContext.CloseCurrentRequest();
			}
			break;
		case OpsCommandType.DataGridRowSelected:
			ProcessDataGridRowSelectedCommand(command);
			break;
		case OpsCommandType.DialogLastEntry:
			SetLastGroupEntry();
			break;
		default:
			// Any other command (typically key input for the base class) first resets the Previous
			// and Next flags for the current page. It also re-raises the page selection if an
			// earlier page change was vetoed.
			if (SelectedPage == CountSheet.Pages.ElementAt(CountSheet.Pages.Count - 1))
			{
				PreviousEnabled = true;
				OnPropertyChanged("PreviousEnabled");
				UpdateTotalsPage = true;
			}
			else
			{
				UpdateTotalsPage = false;
				NextEnabled = true;
				OnPropertyChanged("NextEnabled");
			}
			if (PageSelectionRefreshRequired)
			{
				PageSelectionRefreshRequired = false;
				OnPropertyChanged("SelectedPage");
				OnPropertyChanged("SelectedPageClass");
			}
			result = base.OnProcessCommand(command);
			break;
		}
		return result;
	}

	/// <summary>
	/// Scans the totals after currentIndex. The first one with a variance, or any one when
	/// m_OnlyTotalsWithVariance is off, becomes the next index; if none qualifies it falls back to
	/// 0. NextEnabled is true only if such a total exists. For example, with variances [0, 5, 0,
	/// -2] and currentIndex -1 it returns 1 with Next enabled; with currentIndex 3 it returns 0
	/// with Next disabled.
	/// </summary>
	private int FindNextTotal(int currentIndex)
	{
		int nextIndex = -1;
		bool foundStop = false;
		for (int i = currentIndex + 1; i < SelectedTotalGroup.Entries.Count; i++)
		{
			TotalsPageEntry totalsPageEntry = (TotalsPageEntry)SelectedTotalGroup.Entries.ElementAt(i);
			// A class whose variance is now zero loses any reason picked earlier, since a reason
			// applies only to a variance.
			if (CountSheet.Items.ElementAt(totalsPageEntry.LookupItemIndex).Value.Variance == decimal.Zero && CountSheet.Items.ElementAt(totalsPageEntry.LookupItemIndex).Value.ReasonID > 0)
			{
				CountSheet.Items.ElementAt(totalsPageEntry.LookupItemIndex).Value.ReasonID = 0;
				CountSheet.Items.ElementAt(totalsPageEntry.LookupItemIndex).Value.ReasonName = null;
			}
			if (CountSheet.Items.ElementAt(totalsPageEntry.LookupItemIndex).Value.Variance != decimal.Zero || !m_OnlyTotalsWithVariance)
			{
				foundStop = true;
				if (nextIndex == -1)
				{
					nextIndex = i;
				}
			}
		}
		if (nextIndex == -1)
		{
			nextIndex = 0;
		}
		if (foundStop)
		{
			NextEnabled = true;
		}
		else
		{
			NextEnabled = false;
		}
		OnPropertyChanged("NextEnabled");
		return nextIndex;
	}

	private void InitializeTotalsPage()
	{
		SelectedCountSheetEntryTotalIndex = FindNextTotal(-1);
	}

	/// <summary>
	/// The grids send a 1-based row number, so 1 is subtracted to index the entries. The sender
	/// name picks the denominated, non-denominated or totals grid.
	/// </summary>
	public void ProcessDataGridRowSelectedCommand(OpsCommand command)
	{
		if (command.Arguments != null)
		{
			if (command.Sender.ToString() == "datagridcontent")
			{
				SelectedCountSheetEntry = DenominatedGroup.Entries[Convert.ToInt16(command.Arguments) - 1];
				OnPropertyChanged("SelectedCountSheetEntryIndex");
			}
			if (command.Sender.ToString() == "datagridcontent2")
			{
				SelectedCountSheetEntry = NonDenominatedGroup.Entries[Convert.ToInt16(command.Arguments) - 1];
				OnPropertyChanged("SelectedCountSheetEntryIndex");
			}
			if (command.Sender.ToString() == "datagridcontent3")
			{
				SelectedCountsheetEntryTotal = (TotalsPageEntry)TotalsPageGroup.Entries[Convert.ToInt16(command.Arguments) - 1];
				OnPropertyChanged("SelectedCountSheetEntryTotalIndex");
			}
		}
	}

	/// <summary>
	/// Opens a text prompt whose caption matches the field being edited. The answer is stuffed into
	/// a buffer sized for references and then stored as if Next had been pressed.
	/// </summary>
	private void ProcessKeyboardPopup()
	{
		EICMDialogIds currentOperationEnum = GetCurrentOperationEnum();
		if (OpsContext.OpsProcessor.GetStringFromUser(EICMDialogIds.EnterTotal, currentOperationEnum, true, out var response))
		{
			SetBufferLength(m_MaxReferenceSize);
			StuffBuffer(response);
			UpdateEntry(progressForward: true);
			UpdateCurrentOperationText();
		}
	}

	/// <summary>
	/// Removes the entry and then reselects the group to rebuild its state. The same position is
	/// then reselected, or the new last entry when the removed one was at the end; for example,
	/// deleting the last of three entries reselects index 1.
	/// </summary>
	private void RemoveNonDenominatedEntry(NonDenominatedEntry entry)
	{
		if (SelectedGroup != null)
		{
			int entryIndex = SelectedGroup.Entries.IndexOf(SelectedCountSheetEntry);
			SelectedGroup.Entries.Remove(entry);
			IGroup selectedGroup = SelectedGroup;
			SelectedGroup = null;
			SelectedGroup = selectedGroup;
			if (entryIndex > SelectedGroup.Entries.Count - 1)
			{
				SelectedCountSheetEntry = SelectedGroup.Entries.LastOrDefault();
			}
			else
			{
				SelectedCountSheetEntry = SelectedGroup.Entries.ElementAt(entryIndex);
			}
			SelectedCountSheetEntryIndex = SelectedGroup.Entries.IndexOf(SelectedCountSheetEntry);
		}
	}

	/// <summary>
	/// New entries are added only in groups that allow more than one entry. The new entry uses the
	/// class's own decimal places, and the group is reselected so the view picks it up.
	/// </summary>
	private void InsertNonDenominatedEntry()
	{
		if (SelectedGroup is NonDenominatedGroup nonDenominatedGroup && nonDenominatedGroup.AllowMultipleEntries)
		{
			SelectedGroup.Entries.Add(new NonDenominatedEntry(OpsContext.OpsProcessor, SelectedGroup.ItemID, ReceptacleHelper.GetClassDecimalPlaces(OpsContext.OpsProcessor, (long)nonDenominatedGroup.ItemID)));
			SelectedCountSheetEntry = SelectedGroup.Entries.LastOrDefault();
			IGroup selectedGroup = SelectedGroup;
			SelectedGroup = null;
			SelectedGroup = selectedGroup;
		}
	}

	/// <summary>
	/// Returns false, after showing an error, only when the selected group is non-denominated,
	/// requires references, and its last entry has a non-zero amount but no reference. Entries with
	/// amount 0 never need a reference.
	/// </summary>
	private bool checkNonDenominatedEntry()
	{
		if (!(SelectedGroup is NonDenominatedGroup nonDenominatedGroup))
		{
			return true;
		}
		if (!nonDenominatedGroup.ReferenceRequired)
		{
			return true;
		}
		ICountSheetEntry countSheetEntry = SelectedGroup.Entries.LastOrDefault();
		if (countSheetEntry != null)
		{
			NonDenominatedEntry nonDenominatedEntry = countSheetEntry as NonDenominatedEntry;
			if (nonDenominatedEntry != null && nonDenominatedEntry.Amount != decimal.Zero && string.IsNullOrEmpty(nonDenominatedEntry.ReferenceNbr))
			{
				OpsContext.OpsProcessor.ShowError(EErrorIds.DenominatedEntryReferenceRequired);
				return false;
			}
		}
		return true;
	}

	private void MoveToPreviousPage()
	{
		if (!checkNonDenominatedEntry())
		{
			return;
		}
		int pageIndex = CountSheet.Pages.IndexOf(SelectedPage);
		if (pageIndex > 0)
		{
			// setFirst is turned off for the page change so the page setter does not pick its
			// first group; the last group and its last entry are selected instead.
			setFirst = false;
			SelectedPage = CountSheet.Pages.ElementAt(pageIndex - 1);
			setFirst = true;
			SelectedGroup = SelectedPage.Groups.Last();
			SetLastGroupEntry();
		}
	}

	private void SetLastGroupEntry()
	{
		ICountSheetEntry countSheetEntry = SelectedGroup.Entries.LastOrDefault();
		if (countSheetEntry != null)
		{
			SelectedCountSheetEntryIndex = SelectedGroup.Entries.IndexOf(countSheetEntry);
			// A non-denominated entry with an amount is resumed on its reference field; one with
			// amount 0 is resumed on its amount field.
			if (SelectedCountSheetEntry is NonDenominatedEntry { Amount: var amount })
			{
				if (amount == 0m)
				{
					m_AmountActive = true;
				}
				else
				{
					m_AmountActive = false;
				}
			}
		}
	}

	private void MoveToPreviousGroup()
	{
		if (!checkNonDenominatedEntry())
		{
			return;
		}
		int groupIndex = SelectedPage.Groups.IndexOf(SelectedGroup);
		if (groupIndex > 0)
		{
			SelectedGroup = SelectedPage.Groups.ElementAt(groupIndex - 1);
			// A non-denominated group with no selectable entry gets a new blank one, which becomes
			// index 0, before moving to its last entry.
			if (SelectedGroup is NonDenominatedGroup && SelectedCountSheetEntryIndex < 0)
			{
				InsertNonDenominatedEntry();
				SelectedCountSheetEntryIndex = 0;
			}
			ICountSheetEntry countSheetEntry = SelectedGroup.Entries.LastOrDefault();
			if (countSheetEntry != null)
			{
				SelectedCountSheetEntryIndex = SelectedGroup.Entries.IndexOf(countSheetEntry);
				if (SelectedCountSheetEntry is NonDenominatedEntry { Amount: var amount })
				{
					if (amount == 0m)
					{
						m_AmountActive = true;
					}
					else
					{
						m_AmountActive = false;
					}
				}
			}
		}
		else
		{
			MoveToPreviousPage();
		}
	}

	/// <summary>
	/// Steps back one field. From a non-denominated reference field it returns to that entry's
	/// amount. Otherwise it goes to the previous entry, or to the previous group from the first
	/// entry; that is not done on the totals page.
	/// </summary>
	private void MoveToPreviousEntry()
	{
		if (SelectedGroup is NonDenominatedGroup && !m_AmountActive)
		{
			m_AmountActive = true;
			CurrentOperationTextColor = "Black";
			return;
		}
		ICountSheetEntry countSheetEntry = m_SelectedCountSheetEntry;
		int previousEntryIndex = SelectedCountSheetEntryIndex - 1;
		if (SelectedCountSheetEntryIndex > 0)
		{
			SelectedCountSheetEntryIndex = previousEntryIndex;
			if (SelectedCountSheetEntry is NonDenominatedEntry { Amount: var amount })
			{
				if (amount == 0m)
				{
					m_AmountActive = true;
				}
				else
				{
					m_AmountActive = false;
				}
			}
		}
		else if (SelectedPage != CountSheet.Pages.ElementAt(CountSheet.Pages.Count - 1))
		{
			MoveToPreviousGroup();
			// Selecting the previous group overwrote the last-entry record, so it is reset to the
			// entry just left.
			m_LastCountSheetEntry = countSheetEntry;
		}
	}

	private void MoveToNextPage()
	{
		if (!checkNonDenominatedEntry())
		{
			return;
		}
		int pageIndex = CountSheet.Pages.IndexOf(SelectedPage);
		if (pageIndex < CountSheet.Pages.Count - 1)
		{
			SelectedPage = CountSheet.Pages.ElementAt(pageIndex + 1);
			if (SelectedPage.Groups.Any())
			{
				SelectedGroup = SelectedPage.Groups.FirstOrDefault();
				if (SelectedGroup is NonDenominatedGroup && !SelectedGroup.Entries.Any())
				{
					InsertNonDenominatedEntry();
				}
			}
			// Every forward page or group move starts at the first entry's amount field.
			m_AmountActive = true;
			SelectedCountSheetEntryIndex = 0;
		}
	}

	private void MoveToNextGroup()
	{
		if (!checkNonDenominatedEntry())
		{
			return;
		}
		int groupIndex = SelectedPage.Groups.IndexOf(SelectedGroup);
		if (groupIndex < SelectedPage.Groups.Count - 1)
		{
			if (SelectedPage.Groups.Any())
			{
				SelectedGroup = SelectedPage.Groups.ElementAt(groupIndex + 1);
				if (SelectedGroup is NonDenominatedGroup && !SelectedGroup.Entries.Any())
				{
					InsertNonDenominatedEntry();
				}
			}
			else
			{
				SelectedGroup = null;
			}
			m_AmountActive = true;
			SelectedCountSheetEntryIndex = 0;
		}
		else
		{
			MoveToNextPage();
		}
	}

	/// <summary>
	/// Steps forward one field. A non-denominated amount of 0 skips straight to the next group, and
	/// a non-zero amount moves on to that entry's reference. Past the group's last entry, a missing
	/// required reference turns the prompt red and stays put. Otherwise a new entry is added when
	/// multiple entries are allowed, or the next group is selected.
	/// </summary>
	private void MoveToNextEntry()
	{
		CurrentOperationTextColor = "Black";
		if (SelectedGroup is NonDenominatedGroup && m_AmountActive)
		{
			if (!(SelectedCountSheetEntry is NonDenominatedEntry { Amount: var amount }))
			{
				return;
			}
			if (amount == 0m)
			{
				MoveToNextGroup();
			}
			else
			{
				m_AmountActive = false;
			}
			return;
		}
		int nextEntryIndex = SelectedCountSheetEntryIndex + 1;
		if (SelectedGroup != null && SelectedCountSheetEntryIndex < SelectedGroup.Entries.Count - 1)
		{
			SelectedCountSheetEntryIndex = nextEntryIndex;
			m_AmountActive = true;
		}
		else if (SelectedGroup is NonDenominatedGroup nonDenominatedGroup)
		{
			if (!(SelectedCountSheetEntry is NonDenominatedEntry { ReferenceNbr: var referenceNbr }))
			{
				return;
			}
			if (nonDenominatedGroup.ReferenceRequired && string.IsNullOrEmpty(referenceNbr))
			{
				CurrentOperationTextColor = "Red";
			}
			else if (nonDenominatedGroup.AllowMultipleEntries)
			{
				InsertNonDenominatedEntry();
				SelectedCountSheetEntryIndex = nextEntryIndex;
				m_AmountActive = true;
				CurrentOperationTextColor = "Black";
			}
			else
			{
				MoveToNextGroup();
			}
		}
		else
		{
			MoveToNextGroup();
		}
	}

	/// <summary>
	/// Applies the chosen reason to the selected total's item. A reason is stored only when it is
	/// non-zero and the item has a variance; otherwise the item's reason is cleared. A variance
	/// left without a reason turns the prompt red.
	/// </summary>
	private bool UpdateTotalEntry()
	{
		foreach (KeyValuePair<CmItemID, Item> item in CountSheet.Items)
		{
			if (item.Value.DbItem.CmItemID == SelectedCountsheetEntryTotal.ItemID)
			{
				if (item.Value.ReasonID != CountSheet.SelectedReason.Key)
				{
					if (CountSheet.SelectedReason.Key != 0 && item.Value.Variance != decimal.Zero)
					{
						item.Value.ReasonName = CountSheet.SelectedReason.Value;
						item.Value.ReasonID = CountSheet.SelectedReason.Key;
					}
					else
					{
						item.Value.ReasonName = null;
						item.Value.ReasonID = 0;
					}
					if (CountSheet.SelectedReason.Key == 0 && item.Value.Variance != decimal.Zero)
					{
						CurrentOperationTextColor = "Red";
					}
					else
					{
						CurrentOperationTextColor = "Black";
					}
				}
				OnPropertyChanged("CountedItems");
				// The index is set to 0 and back so that the total-selection setters run again and
				// refresh the reason and row state even though the position is unchanged.
				int totalIndex = SelectedCountSheetEntryTotalIndex;
				SelectedCountSheetEntryTotalIndex = 0;
				SelectedCountSheetEntryTotalIndex = totalIndex;
				OnPropertyChanged("SelectedCountSheetEntryTotalIndex");
				break;
			}
		}
		return true;
	}

	/// <summary>
	/// Stores the buffer into the selected entry and then moves forward or back. Denominated
	/// entries are read as a count under counting method 1 and as an amount under method 2. It
	/// returns false only when the input is rejected, so the caller keeps the selection. Reference
	/// input is always accepted.
	/// </summary>
	private bool UpdateEntry(bool progressForward)
	{
		if (SelectedCountSheetEntry is DenominatedEntry)
		{
			if (OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod == 1)
			{
				if (!UpdateCount(SelectedCountSheetEntry as DenominatedEntry))
				{
					return false;
				}
			}
			else if (OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod == 2 && !UpdateAmount(SelectedCountSheetEntry as DenominatedEntry))
			{
				return false;
			}
			if (progressForward)
			{
				MoveToNextEntry();
			}
			else
			{
				MoveToPreviousEntry();
			}
		}
		else if (SelectedCountSheetEntry is NonDenominatedEntry)
		{
			if (m_AmountActive)
			{
				if (!UpdateAmount(SelectedCountSheetEntry as NonDenominatedEntry))
				{
					return false;
				}
				if (progressForward)
				{
					MoveToNextEntry();
				}
				else
				{
					MoveToPreviousEntry();
				}
			}
			else
			{
				UpdateReference(SelectedCountSheetEntry as NonDenominatedEntry);
				if (progressForward)
				{
					MoveToNextEntry();
				}
				else
				{
					MoveToPreviousEntry();
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Resets the buffer to the empty value for the current field: "0" for a denominated count, a
	/// formatted zero for an amount, and blank for a reference.
	/// </summary>
	private void ClearEntryArea()
	{
		StuffBuffer(string.Empty);
		if (SelectedCountSheetEntry is DenominatedEntry)
		{
			SetBufferLength(m_MaxEntrySize);
			StuffBuffer("0");
		}
		else if (SelectedCountSheetEntry is NonDenominatedEntry)
		{
			if (m_AmountActive)
			{
				StuffBufferWithFormatedAmount(0m);
				SetBufferLength(m_MaxEntrySize);
			}
			else
			{
				SetBufferLength(m_MaxReferenceSize);
				StuffBuffer(string.Empty);
			}
		}
	}

	/// <summary>
	/// Refills the buffer from the selected entry, using the count or the total depending on the
	/// counting method. An empty reference leaves the buffer blank.
	/// </summary>
	private void UpdateEntryArea()
	{
		StuffBuffer(string.Empty);
		if (SelectedCountSheetEntry is DenominatedEntry)
		{
			DenominatedEntry denominatedEntry = SelectedCountSheetEntry as DenominatedEntry;
			SetBufferLength(m_MaxEntrySize);
			if (OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod == 1)
			{
				StuffBuffer(denominatedEntry.Count.ToString());
			}
			else if (OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod == 2)
			{
				StuffBufferWithFormatedAmount(denominatedEntry.Total);
			}
		}
		else if (SelectedCountSheetEntry is NonDenominatedEntry)
		{
			NonDenominatedEntry nonDenominatedEntry = SelectedCountSheetEntry as NonDenominatedEntry;
			if (m_AmountActive)
			{
				StuffBufferWithFormatedAmount(nonDenominatedEntry.Amount);
				SetBufferLength(m_MaxEntrySize);
			}
			else if (!string.IsNullOrEmpty(nonDenominatedEntry.ReferenceNbr))
			{
				SetBufferLength(m_MaxReferenceSize);
				StuffBuffer(nonDenominatedEntry.ReferenceNbr);
			}
		}
	}

	private bool UpdateReference(NonDenominatedEntry entry)
	{
		entry.ReferenceNbr = EntryArea;
		StuffBuffer(string.Empty);
		return true;
	}

	/// <summary>
	/// Rejects text that does not parse and amounts above 9999999999.99, restores the entry's
	/// previous amount into the buffer, and turns the prompt red.
	/// </summary>
	private bool UpdateAmount(NonDenominatedEntry entry)
	{
		decimal resultant = default(decimal);
		if (Utility.ReadDecimalValue(EntryArea, ref resultant, OpsContext.OpsProcessor.OpsNumberFormatInfo).IsFailed)
		{
			CurrentOperationTextColor = "Red";
			StuffBufferWithFormatedAmount(entry.Amount);
			SetBufferLength(m_MaxEntrySize);
			return false;
		}
		if (resultant > 9999999999.99m)
		{
			CurrentOperationTextColor = "Red";
			CountSheet.OP.ShowError(new CommandResult(EErrorIds.InvalidRangeValueWithMin, 0, 9999999999.99));
			StuffBufferWithFormatedAmount(entry.Amount);
			SetBufferLength(m_MaxEntrySize);
			return false;
		}
		entry.Amount = resultant;
		StuffBuffer(string.Empty);
		return true;
	}

	/// <summary>
	/// The amount must be a whole number of multiplier units. With a multiplier of 5, 20 is stored
	/// as count 4, but 23 gives count 4, and 4 × 5 = 20 ≠ 23, so it is rejected. If CalculateCount
	/// returns 0 for a bad multiplier, only an amount of 0 passes.
	/// </summary>
	private bool UpdateAmount(DenominatedEntry entry)
	{
		decimal resultant = default(decimal);
		if (Utility.ReadDecimalValue(EntryArea, ref resultant, OpsContext.OpsProcessor.OpsNumberFormatInfo).IsFailed)
		{
			CurrentOperationTextColor = "Red";
			StuffBufferWithFormatedAmount(entry.Total);
			return false;
		}
		long count = CalculateCount(entry, resultant);
		if (resultant != count * entry.Multiplier)
		{
			CurrentOperationTextColor = "Red";
			StuffBufferWithFormatedAmount(entry.Total);
			return false;
		}
		entry.Count = count;
		entry.Total = resultant;
		return true;
	}

	private bool UpdateCount(DenominatedEntry entry)
	{
		long count = 0L;
		// Counts must lie between 0 and int.MaxValue. The range error is shown only for an
		// out-of-range failure; other parse failures just turn the prompt red and restore the
		// previous count.
		CommandResult commandResult = Utility.ReadLongNumericValue(EntryArea, 0L, int.MaxValue, ref count, OpsContext.OpsProcessor.OpsNumberFormatInfo);
		if (commandResult.IsFailed)
		{
			if (commandResult.Id == EErrorIds.InvalidRangeValueWithMin)
			{
				CountSheet.OP.ShowError(new CommandResult(EErrorIds.InvalidRangeValueWithMin, 0, int.MaxValue));
			}
			CurrentOperationTextColor = "Red";
			StuffBuffer(entry.Count.ToString());
			return false;
		}
		decimal total = CalculateTotal(entry, count);
		if (total < 0m)
		{
			CurrentOperationTextColor = "Red";
			StuffBuffer(entry.Count.ToString());
			return false;
		}
		entry.Count = count;
		entry.Total = total;
		return true;
	}

	/// <summary>
	/// Rebuilds each item's counted value by zeroing it and then adding every group's total across
	/// all pages to the item with the group's ItemID. With blind totals shown, ShowReasons turns on
	/// as soon as any item has a variance.
	/// </summary>
	private void UpdateItemTotals()
	{
		foreach (Item item in CountSheet.Items.Values)
		{
			item.Counted = decimal.Zero;
		}
		foreach (Page page in CountSheet.Pages)
		{
			foreach (IGroup group in page.Groups)
			{
				CountSheet.Items[group.ItemID].Counted += group.Total;
			}
		}
		ShowReasons = false;
		foreach (Item item in CountSheet.Items.Values)
		{
			if (!ShowReasons && ShowBlindTotals)
			{
				ShowReasons = item.Variance != decimal.Zero;
			}
		}
		OnPropertyChanged("CountSheet");
		OnPropertyChanged("CountedItems");
	}

	private void UpdatePageTotals()
	{
		if (SelectedPage != null && !(SelectedPage is TotalsPage))
		{
			PageTotal = SelectedPage.Total;
		}
		if (SelectedGroup != null)
		{
			GroupTotal = SelectedGroup.Total;
		}
	}

	/// <summary>
	/// Picks the prompt for the field being edited: amount or reference for non-denominated
	/// entries, amount for denominated entries under counting method 2, and the count prompt
	/// otherwise.
	/// </summary>
	private EICMDialogIds GetCurrentOperationEnum()
	{
		if (SelectedCountSheetEntry is NonDenominatedEntry)
		{
			if (m_AmountActive)
			{
				return EICMDialogIds.EnterAmount;
			}
			return EICMDialogIds.EnterReference;
		}
		if (OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod == 2)
		{
			return EICMDialogIds.EnterAmount;
		}
		return EICMDialogIds.EnterTotal;
	}

	private void UpdateCurrentOperationText()
	{
		m_CurrentOperationText = new TransTextString(GetCurrentOperationEnum(), OpsContext.OpsProcessor.Text);
		OnPropertyChanged("CurrentOpertationText");
	}

	/// <summary>
	/// Checks that every item with a variance has a reason when reasons are shown and required.
	/// Then it applies count thresholds when a threshold with MaxCountAttempts of at least 0
	/// exists. A pass resets the failed count to 0. A failure increments, journals and persists it,
	/// and once it reaches the maximum, asks for override authorization and resets the count.
	/// </summary>
	private bool ValidateCountSheet()
	{
		if (ShowReasons && OpsContext.OpsProcessor.CheckSession.RvcParm.CmParameter.RequireReasonOnOverShort)
		{
			foreach (Item item in CountSheet.Items.Values)
			{
				if (item.ReasonID <= 0 && item.Variance != decimal.Zero)
				{
					OpsContext.OpsProcessor.ShowError(EErrorIds.ReasonRequired);
					return false;
				}
			}
		}
		if (CountSheet.DbCmCountCashThreshold != null && CountSheet.DbCmCountCashThreshold.MaxCountAttempts >= 0)
		{
			if (ValidateCountThresholdLimits())
			{
				CountSheet.FailedCount = 0;
				UpdateFailedAttemptCount(CountSheet.FailedCount);
				return true;
			}
			CountSheet.FailedCount++;
			LogFailedAttempt();
			// With MaxCountAttempts 3, the third failure takes FailedCount to 3 and triggers
			// authorization. With MaxCountAttempts 0, the first failure already does.
			if (CountSheet.FailedCount >= CountSheet.DbCmCountCashThreshold.MaxCountAttempts)
			{
				CountSheet.FailedCount = 0;
				DbKey.EmployeeID employeeId;
				if (OpsContext.OpsProcessor.CheckEmployeeTransAuth(TransactionPrivileges.OverrideCountThresholdLimits, EAuthorizationIds.AuthorizeOverrideCountLimits, out employeeId))
				{
					OpsContext.OpsProcessor.ShowError(EErrorIds.OverrideCountLimits);
					m_authorizingEmployeeID = employeeId.Value;
				}
				else
				{
					OpsContext.OpsProcessor.ShowError(EErrorIds.NotAuthorizedOverrideLimits);
					updateBalanceOnCount = false;
				}
				maxCountAttemptsExceeded = true;
			}
			UpdateFailedAttemptCount(CountSheet.FailedCount);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Persists the sheet's failed-attempt state through ReceptacleHelper for the sheet's
	/// receptacle; a failure is only shown to the user.
	/// </summary>
	private void UpdateFailedAttemptCount(byte count)
	{
		CommandResult commandResult = ReceptacleHelper.UpdateFailedAttemptCount(OpsContext.OpsProcessor, CountSheet, CountSheet.ReceptacleDetail, (CMReceptacleType)CountSheet.ReceptacleDetail.mReceptacleType);
		if (commandResult.IsFailed)
		{
			OpsContext.OpsProcessor.ShowError(commandResult);
		}
	}

	/// <summary>
	/// Finds each counted class's limits: the sheet-level limits for balancing classes, replaced by
	/// a class-specific entry when one matches by object number. Classes with neither are skipped.
	/// Any class outside its limits is marked and its variance recorded, the offending names are
	/// reported, and the method returns false.
	/// </summary>
	private bool ValidateCountThresholdLimits()
	{
		// A MaxCountAttempts of 0 is treated as 1 for the attempts-left message.
		int maxAttempts = ((CountSheet.DbCmCountCashThreshold.MaxCountAttempts > 0) ? CountSheet.DbCmCountCashThreshold.MaxCountAttempts : 1);
		StringBuilder underMinClassNames = new StringBuilder();
		bool varianceOverMax = false;
		bool varianceUnderMin = false;
		StringBuilder overMaxClassNames = new StringBuilder();
		List<DbCmItem> allClasses = new List<DbCmItem>();
		ReceptacleHelper.GetAvailableCmClasses(CountSheet.OP, false, false, out allClasses, null, EErrorIds.FailedReceiveCashMagClasses);
		foreach (DbCmItem item in allClasses)
		{
			foreach (Item countedItem in CountSheet.Items.Values)
			{
				if (countedItem.DbItem.CmItemID != item.CmItemID)
				{
					continue;
				}
				decimal maxThreshold = default(decimal);
				decimal minThreshold = default(decimal);
				bool hasThreshold = countedItem.IsBalancingClass;
				if (hasThreshold)
				{
					maxThreshold = CountSheet.DbCmCountCashThreshold.MaxThreshold;
					minThreshold = CountSheet.DbCmCountCashThreshold.MinThreshold;
				}
				foreach (DbCmCashCountThresholdClass cashCountThresholdClass in CountSheet.DbCmCountCashThreshold.CashCountThresholdClasses)
				{
					if (cashCountThresholdClass.CmItemObjNum != countedItem.DbItem.ObjectNumber)
					{
						continue;
					}
					hasThreshold = true;
					maxThreshold = cashCountThresholdClass.MaxThreshold;
					minThreshold = cashCountThresholdClass.MinThreshold;
					break;
				}
				if (!hasThreshold)
				{
					continue;
				}
				if (countedItem.Variance > maxThreshold)
				{
					varianceOverMax = true;
					overMaxClassNames.Append(countedItem.Name);
					overMaxClassNames.Append(", ");
					countedItem.ThresholdExceeded = true;
					countedItem.ThresholdNameID = CountSheet.DbCmCountCashThreshold.NameID;
					countedItem.ThresholdVariance.Add(countedItem.Variance);
				}
				// minThreshold is a magnitude compared against a negative variance; with a minimum
				// of 5, a variance of -6 fails and -5 passes.
				if (countedItem.Variance < -minThreshold)
				{
					varianceUnderMin = true;
					underMinClassNames.Append(countedItem.Name);
					underMinClassNames.Append(", ");
					countedItem.ThresholdExceeded = true;
					countedItem.ThresholdNameID = CountSheet.DbCmCountCashThreshold.NameID;
					countedItem.ThresholdVariance.Add(countedItem.Variance);
				}
			}
		}
		// A variance above the maximum is shown with the CountLessThanMinThreshold message, and a
		// variance below the minimum with CountAboveMaxThreshold. The flags are named by the
		// variance they test, not by the message ids.
		if (varianceOverMax)
		{
			// Strips the trailing ", " left by the last appended name.
			overMaxClassNames.Remove(overMaxClassNames.Length - 2, 2);
			// The attempts left are shown before FailedCount is incremented by ValidateCountSheet.
			// With 3 allowed attempts, the first failure reports 3 - 0 - 1 = 2.
			object[] overMaxArgs = new object[2] { maxAttempts - CountSheet.FailedCount - 1, overMaxClassNames };
			OpsContext.OpsProcessor.ShowError(EErrorIds.CountLessThanMinThreshold, overMaxArgs);
			OnPropertyChanged("SelectedReason");
		}
		if (varianceUnderMin)
		{
			underMinClassNames.Remove(underMinClassNames.Length - 2, 2);
			object[] underMinArgs = new object[2]
			{
				maxAttempts - CountSheet.FailedCount - 1,
				underMinClassNames
			};
			OnPropertyChanged("SelectedReason");
			OpsContext.OpsProcessor.ShowError(EErrorIds.CountAboveMaxThreshold, underMinArgs);
		}
		if (varianceOverMax || varianceUnderMin)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Journals the failed count as a count request built from the current sheet, carrying the
	/// updated failed count and the receptacle's name.
	/// </summary>
	private void LogFailedAttempt()
	{
		CGwICMCountReq countRequest = ReceptacleHelper.BuildCountRequest(OpsContext.OpsProcessor, CountSheet, CountSheet.ReceptacleDetail, isSave: false);
		countRequest.mFailedCount = CountSheet.FailedCount;
		ITranslatableString receptacleName = ReceptacleHelper.GetReceptacleName(CountSheet.ReceptacleDetail, OpsContext.OpsProcessor, false, false);
		Elmetor.PosCore.Posting.JournalFormatter.ICMTillCountData countJournalData = ReceptacleHelper.BuildCountJournalData(OpsContext.OpsProcessor, CountSheet, countRequest, receptacleName);
		OpsContext.OpsProcessor.Journal.LogICMFailedCountJournal(countJournalData);
	}

	/// <summary>
	/// Saving in progress requires, in this order: the save-progress parameter, an online
	/// application, a receptacle not bound to a workstation, and no missing reference in the
	/// current group. The first check that fails shows its error.
	/// </summary>
	private bool ValidateSave()
	{
		if (!OpsContext.OpsProcessor.CheckSession.RvcParm.CmParameter.SaveCountProgress)
		{
			OpsContext.OpsProcessor.ShowError(EErrorIds.SaveCountProgressDenied);
			return false;
		}
		AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OpsContext.OpsProcessor);
		if (appOfflineInfo.IsOffline)
		{
			OpsContext.OpsProcessor.ShowError(EErrorIds.CommonOffline);
			return false;
		}
		if (AssignedToWorksation)
		{
			ITranslatableString receptacleName = ReceptacleHelper.GetReceptacleName(CountSheet.ReceptacleDetail, OpsContext.OpsProcessor, false, false);
			OpsContext.OpsProcessor.ShowError(EErrorIds.ReceptacleAssignedToDifferentWks, receptacleName);
			return false;
		}
		if (!checkNonDenominatedEntry())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Multiplies the count by the entry's multiplier. A zero denominator, a negative count or an
	/// overflow returns zero with one decimal place, and the last two also show an error.
	/// UpdateCount then accepts that zero, since it only rejects negative totals.
	/// </summary>
	private decimal CalculateTotal(DenominatedEntry entry, long count)
	{
		decimal result = new decimal(0, 0, 0, isNegative: false, 1);
		if (entry.Denominator == 0)
		{
			CMLogger.LogAlways("CountSheet: Denominated Entry: Denominator invalid.");
		}
		else
		{
			if (count < 0)
			{
				OpsContext.OpsProcessor.ShowError(EErrorIds.InvalidValue);
				CMLogger.LogAlways("CountSheet: Denominated Entry: Invalid quantity entered.");
				return result;
			}
			try
			{
				result = entry.Multiplier * new decimal(count);
				return result;
			}
			catch (OverflowException)
			{
				OpsContext.OpsProcessor.ShowError(EErrorIds.InvalidValue);
				CMLogger.LogAlways("CountSheet: DenominatedEntry decimal overflow!");
				return result;
			}
		}
		return result;
	}
}
