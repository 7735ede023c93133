
namespace Elmetor.Ops
{
    /// <summary>
    /// An enumeration (int) of all operational commands available in OPS
    /// </summary>
    public enum OpsCommandType
	{
		#region Page Control Commands
		/// <summary>
		/// Perform no command
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		None = 2000,

		/// <summary>
		/// No command assigned (a command whose number is 0)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		Unknown = 0,

		#endregion
		#region Sales Commands
		/// <summary>
		/// Activate the specified menu item or if the argument is "0", then prompt for the menu item
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Sales, RequiredField.Number, AllowedField.Text, "MenuItemMaster")]
		[OpsCommandUsesNumberField("The menu item object number")]
		[OpsCommandUsesIndexField("Condiment Group Or Combo Side (optional)")]
		[OpsCommandUsesDataField("Can be MenuItemCommandData or ScannerReaderData")]
		MenuItem = 2001,

		/// <summary>
		/// Adds the menu item in the command data.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Sales, RequiredField.Number, AllowedField.Text, "MenuItemMaster")]
		[OpsCommandUsesNumberField("Object number of the menu item to be added")]
		AddMenuItem = 2002,

		/// <summary>
		/// Sale of the specified discount or if the argument is "0", then prompt for the discount
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Sales, RequiredField.Number, AllowedField.Text, "Discount")]
		[OpsCommandUsesNumberField("The discount object number")]
		Discount = 2003,

		/// <summary>
		/// Add the specified service charge or if the argument is "0", then prompt for the service charge
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Sales, RequiredField.Number, AllowedField.Text, "ServiceCharge")]
		[OpsCommandUsesNumberField("The service charge object number")]
		ServiceCharge = 2005,

		/// <summary>
		/// Sale of the specified tender media or if the argument is "0", then prompt for the tender media
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Sales, RequiredField.Number | RequiredField.Arguments, AllowedField.Text, "TenderMedia")]
		[OpsCommandUsesNumberField("The tender media object number")]
		[OpsCommandUsesArgumentsField("Arguments passed to payment")]
		TenderMedia = 2007,

		/// <summary>
		/// Tender of the specified payment method or if the argument is "0", then prompt for the method
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Sales, RequiredField.Number | RequiredField.Arguments, AllowedField.Text, "Payment")]
		[OpsCommandUsesNumberField("The tender media object number")]
		[OpsCommandUsesArgumentsField("Arguments particular to the payment configuration")]
		[OpsCommandUsesDataField("")]
		Payment = 2008,

		/// <summary>
		/// Executes command that cause Consumer Pay to be presented to the guest.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Sales, RequiredField.Number, AllowedField.Text | AllowedField.Arguments, "Consumer Pay")]
        [OpsCommandUsesArgumentsField("Arguments particular to the Consumer Pay Payment Categories separated by a comma")]
        [OpsCommandUsesDataField("")]
		ConsumerPay = 2009,
		#endregion

		/// <summary>
		/// This command is Deprecated and as of 6.3 should not be used
		/// Originally executes local page 0 function key 'index' or leaves page
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Deprecated)]
		FunctionKey = 2011,
		#region Page Control Commands

		/// <summary>
		/// Passes argument data as an ASCII text field
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl, RequiredField.Text, AllowedField.None)]
		AsciiData = 2017,

		/// <summary>
		/// Passes argument data as an ASCII text field (for jumping conditions)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl, RequiredField.Text, AllowedField.None)]
		AsciiDataSet = 2018,

		/// <summary>
		/// Tagged Future and declares no required or allowed fields, so it carries no number,
		/// index, text or arguments. The value 2020 sits between AsciiDataSet (2018) and
		/// CustomMenuLevel (2032). A new command placed in that gap must not reuse it.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Future)]
		GuestProfileSearch = 2020,

		/// <summary>
		/// Selects the specified custom menu level or if the argument is "-1", then prompt for the custom menu level
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction, RequiredField.Number | RequiredField.Index, AllowedField.None, "CustomMenuLevel")]
		[OpsCommandUsesNumberField("The custom menu level object number")]
		[OpsCommandUsesIndexField("The index of the custom level within the custom level group")]
		CustomMenuLevel = 2032,

		/// <summary>
		/// This command is used to select a whole category of menu items rather than individual items.
		/// For example, when ordering a combo meal with a drink from the list of menu items that have a
		/// custom attribute value of Drink, use this command with the matching PluRange class object.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Sales, RequiredField.Number, AllowedField.Text, "MenuItemMasterGroup")]
		[OpsCommandUsesNumberField("The menu item master group object number (or 0 to prompt)")]
		MenuItemMasterGroup = 2033,

		/// <summary>
		/// Display the specified custom report or if the argument is "0", then prompt for the report
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Reports, RequiredField.Number, AllowedField.Text, "CustomReports")]
		[NotSupportedForSmallScreens]
		[OpsCommandUsesNumberFieldAttribute("The object number of the custom report")]
		CustomReport = 2034,
		/// <summary>
		/// Takes a required number and an optional text, and reads its options from the
		/// "AdHocReport" source. Its number field is described as the index of the ad hoc report,
		/// while CustomReport just above uses an object number. Like CustomReport, it is marked as
		/// not supported on small screens.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Reports, RequiredField.Number, AllowedField.Text, "AdHocReport")]
		[NotSupportedForSmallScreens]
		[OpsCommandUsesNumberField("The index of the ad hoc report")]
		AdHocReport = 2035,
		#endregion
		#region Deprecated Opera keycode support
		/// <summary>
		/// Same command as 'Enter' key
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		[OpsCommandLegacyKeyCode(0x0C, 9)]
		EnterKey = 0x0C,

		/// <summary>
		/// Same command as 'Clear' key
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		[OpsCommandLegacyKeyCode(0x0D, 9)]
		ClearKey = 0x0D,

		/// <summary>
		/// Same command as 'Backspace' key
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		[OpsCommandLegacyKeyCode(0x0F, 9)]
		Backspace = 0x0F,
		#endregion
		#region NLU Commands
		/// <summary>
		/// Activate the specified nlu menu item or if the argument is "0", then prompt for the nlu number
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Future)]
		[NotSupportedForSmallScreens]
		[OpsCommandUsesNumberField("The nlu number")]
		MenuItemNlu = 0x0065,

		/// <summary>
		/// Add an nlu discount
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NLU, RequiredField.Number, AllowedField.None, "DiscountNlu")]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		DiscountNlu = 200,

		/// <summary>
		/// Add an nlu service charge or if the argument is "0", then prompt for the nlu number
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NLU, RequiredField.Number, AllowedField.None, "ServiceChargeNlu")]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		[OpsCommandUsesNumberField("The nlu number")]
		ServiceChargeNlu = 0xC9,

		/// <summary>
		/// Add an nlu tender media or if the argument is "0", then prompt for the nlu number
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NLU, RequiredField.Number, AllowedField.None, "TenderMediaNlu")]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		[OpsCommandUsesNumberField("The nlu number")]
		TenderMediaNlu = 0xCA,
		#endregion
		#region Non-Check Operations Commands
		/// <summary>
		/// Performs the auto programmable function (not implemented)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		PMC = 300,

		/// <summary>
		/// Sign in the employee (SIM will perform default sign-in)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		SignIn = 0x012E,

		/// <summary>
		/// Sign in the employee and the specified revenue center index
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations, RequiredField.Index, AllowedField.None, "RevenueCenters")]
		[OpsCommandUsesIndexField("Revenue center index")]
		[NotSupportedForSmallScreens]
		SignInRvcIndex = 0x0131,

		/// <summary>
		/// Deprecated - minimize application
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandLegacyKeyCode]
		MinimizeApplication = 0x0139,

		/// <summary>
		/// Deprecated - close application
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		CloseApplication = 314,

		/// <summary>
		/// Deprecated - take online system in sign in mode
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		Offline = 0x013B,

		/// <summary>
		/// Deprecated - return system from offline to online
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		Online = 0x013C,

		/// <summary>
		/// Activate the window swap command
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		WindowSwap = 0x013D,

		/// <summary>
		/// Reload the system database (prompt for confirmation)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		ReloadDatabase = 0x0140,

		/// <summary>
		/// Refresh the system database (prompt for confirmation)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		RefreshDatabase = 0x0141,

		/// <summary>
		/// Directly emulate the user pressing the F3 key to invoke 'Refresh Options'
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		RefreshDatabaseLive = 0x0142,

		/// <summary>
		/// Perform a sign out (SIM will immediately perform a logout with no prompt unless error condition is detected)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		SignOut = 325,

		/// <summary>
		/// Reload CAPS attributes
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[NotSupportedForSmallScreens]
		ReloadCAPS = 326,

		/// <summary>
		/// Refresh (asynchronous) CAPS attributes (no prompt)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[NotSupportedForSmallScreens]
		RefreshCAPS = 327,

		/// <summary>
		/// Show the information about the database provider used
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		ShowDatabaseProvider = 328,

		#endregion
		#region Internal OPS commands
		/// <summary>
		/// Internal command to cause SIM to perform a Goto First Page operation
		/// The argument can be a non-zero object number or 0 to just switch pages
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		FirstPage = 0x0166,
		/// <summary>
		/// Internal command to cause SIM to perform a Goto Last Page operation
		/// The argument can be a non-zero object number or 0 to just switch pages
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		LastPage = 0x0167,
		/// <summary>
		/// Internal command to cause SIM to perform a Goto Next Page operation
		/// The argument can be a non-zero object number or 0 to just switch pages
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl), OpsLegacyFunctionKeyCode]
		[OpsCommandUsesNumberField("The object number of the page")]
		NextPage = 0x0168,
		/// <summary>
		/// Internal command to cause SIM to perform a Goto Previous Page operation
		/// The argument can be a non-zero object number or 0 to just switch pages
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		[OpsLegacyFunctionKeyCode]
		PreviousPage = 0x0169,
		#endregion
		#region Deprecated Opera Internal Commands
		/// <summary>
		/// Do nothing - used for LocalPages and LocalMenus and small screen pages
		/// </summary>
		[OpsCommandNotUserConfigurable]
		[OpsCommandAttribute(CommandCategory.PageControl)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		Ignore = 0x016B,

		/// <summary>
		/// Activates the previous tabbing object
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		TabUp = 0x016C,

		/// <summary>
		/// Activates the next tabbing object
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		TabDown = 0x016D,

		/// <summary>
		/// For dialog support
		/// Activates the next screen in a paged dialog
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogNextPage = 0x016E,

		/// <summary>
		/// For dialog support
		/// Activates the previous screen in a paged dialog
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogPreviousPage = 0x016F,
		#endregion
		#region Non-Check Operations
		/// <summary>
		/// Declare waste
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		DeclareWaste = 0x018D,
		#endregion
		#region Check Begin/Pickup Commands
		/// <summary>
		/// Start a new party check (used for banquet and catering)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Future)]
		[OpsLegacyFunctionKeyCode]
		BeginPartyCheck = 0x018F,

		/// <summary>
		/// Activate the specified argument or function key argument to begin a guest check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesDataField("")]
		BeginCheck = 400,

		/// <summary>
		/// Prompt for the table number and begin a new guest check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[OpsLegacyFunctionKeyCode]
		BeginCheckByTable = 0x0191,

		/// <summary>
		/// Prompt for the check number and if not found, prompt for the entry method
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[OpsLegacyFunctionKeyCode]
		PickUpCheckByNumber = 402,

		/// <summary>
		/// Prompt for the check number and entry method in the specified revenue center
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		PickUpCheckByNumberRvc = 403,

		/// <summary>
		/// Prompts for the check number and entry method in the revenue center specified by RVC 'index'
		/// The revenue center index is the revenue center record order within the revenue center table
		/// Note that index 0 works just like RVC #403.
		/// Revenue Center index 1 works just like RVC #1, etc.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup, RequiredField.Index, AllowedField.None, "RevenueCenters")]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesIndexField("Revenue center index")]
		[NotSupportedForSmallScreens]
		PickUpCheckByNumberRvcIndex = 404,

		/// <summary>
		/// Prompt for the table number and entry in the activated revenue center
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[OpsLegacyFunctionKeyCode]
		PickUpCheckByTable = 412,

		/// <summary>
		/// Prompt for the table number and entry in the specified revenue center
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		PickUpCheckByTableRvc = 413,

		/// <summary>
		/// Like #404 above, but with a check-by-table lookup
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup, RequiredField.Index, AllowedField.None, "RevenueCenters")]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesIndexField("Revenue center index")]
		[NotSupportedForSmallScreens]
		PickUpCheckByTableRvcIndex = 414,

		/// <summary>
		/// Like #413 above, but without the prompt and using the activated revenue center
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[OpsLegacyFunctionKeyCode]
		TransactionRvc = 424,

		/// <summary>
		/// Like #414 above, but without the prompt
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup, RequiredField.Index, AllowedField.None, "RevenueCenters")]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesIndexField("Revenue center index")]
		TransactionRvcIndex = 425,

		/// <summary>
		/// Deprecated as of PIM
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		BeginFastTransaction = 454,

		/// <summary>
		/// Prompt for a check number and beginning a new check if it was previously closed
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup, RequiredField.None, AllowedField.Arguments)]
		[OpsLegacyFunctionKeyCode]
		AdjustClosedCheck = 422,

		/// <summary>
		/// Same as via #422 above except that the closed check list is not displayed
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup, RequiredField.None, AllowedField.Arguments)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		[OpsCommandUsesDataField("")]
		ReopenClosedCheck = 423,

		/// <summary>
		/// Prompts for a check based on service total criteria
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup, RequiredField.Arguments, AllowedField.None)]
		BeginCheckByPrompt = 426,

		/// <summary>
		/// Prompts for item lookup criteria and supply the item
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		EditPromptDetails = 427,

		/// <summary>
		/// Toggles the alternate (on)/original (off) workstation lock state based on current setting (On|Off)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations, RequiredField.Arguments, AllowedField.None)]
		WsLockUnlock = 0x01AC,
		#endregion
		#region Deprecated Opera Internal Commands
		/// <summary>
		/// Internal use only
		/// Intended for future use only
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		SetTimedFireTime = 429,

		/// <summary>
		/// Fire the whole order and then prompt for a course to send
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		FireByCourse = 431,

		/// <summary>
		/// Fire the whole order and then prompt for a seat to send
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		FireBySeat = 432,

		/// <summary>
		/// Sorts order entries by seat - used as a command on a local page
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		SortBySeat = 433,

		/// <summary>
		/// Sort order entries by course - used as a command on a local page
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		SortByCourse = 434,

		/// <summary>
		/// Prompt for the full name for the current check and begin a check based on that text
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[OpsLegacyFunctionKeyCode]
		BeginCheckByName = 435,

		/// <summary>
		/// Sorts order entries by item entry - used as a command on a local page 
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		SortByItemEntry = 436,

		/// <summary>
		/// Display dialog asking for check id
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[OpsLegacyFunctionKeyCode]
		GuestCheckID = 438,

		/// <summary>
		/// Picks up a check from a (see beginCheckByPrompt) list of checks.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[OpsLegacyFunctionKeyCode]
		PickUpCheckFromList = 439,

		/// <summary>
		/// Picks up the check via unique id (only used internally)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesDataField("Guid text")]
		PickUpCheckByGuid = 440,

		/// <summary>
		/// Fire the whole order and then prompt for a major group subset to send
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		FireByMajorGroup = 441,

		/// <summary>
		/// Fire the whole order and then prompt for a family group subset to send
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		FireByFamilyGroup = 442,

		/// <summary>
		/// Immediately begins a timed fire operation for the current guest check
		/// and automatically resets the menu button
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction, RequiredField.Arguments, AllowedField.Arguments)]
		FireNow = 443,

		/// <summary>
		/// ReFire an order based on the time in the operation argument
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction, RequiredField.Arguments, AllowedField.Arguments)]
		ReFire = 444,
		#endregion
		#region 4.2 Check Begin/Pickup Commands
		/// <summary>
		/// Perform a check search
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[NotSupportedForSmallScreens]
		FindCheck = 461,

		/// <summary>
		/// Prompt for text to be used for searching for an order in suspense mode
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		FindSuspendedCheck = 463,

		/// <summary>
		/// Display or hide optional recording of fee in the selected check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		DisplayHideFees = 464,


		/// <summary>
		/// Pickup a specific closed check from previously displayed list in reopen positon
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup, RequiredField.None, AllowedField.Arguments)]
		[NotSupportedForSmallScreens]
		ReopenClosedCheckFromList = 455,

		/// <summary>
		/// Pickup a specific closed check from previously displayed list in adjust position
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup, RequiredField.None, AllowedField.Arguments)]
		AdjustClosedCheckFromList = 456,

		/// <summary>
		/// Pickup a specific closed check from previously displayed list in reopen positon via Guid
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal, RequiredField.None, AllowedField.Arguments)]
		ReopenClosedCheckByGuid = 458,
		#endregion
		#region 4.3 Check Begin/Pickup Commands
		/// <summary>
		/// Pickup the 'next' check 
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup, RequiredField.Arguments, AllowedField.None)]
		[OpsCommandUsesArgumentsField("Can be 'ordertype:#;#;#' or 'Automatic'")]
		PickUpNextCheck = 459,

		/// <summary>
		/// Save an order (until tendered or overridden by user input)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		SaveOrder = 460,

		/// <summary>
		/// Selects the menu item, and while the ItemHold button is active, puts the item on HOLD (checked from pop-up order dialog).
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		HoldMenuItem = 462,

		/// <summary>
		/// Perform timed fire using argument
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction, RequiredField.Arguments, AllowedField.Arguments)]
		[OpsLegacyFunctionKeyCode]
		TimedFire = 465,

		/// <summary>
		/// Selects the menu item, and while the ItemHold button is active, puts the item on HOLD; otherwise, holds the selected menu item if active.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		HoldMenuItemSelected = 466,
		#endregion
		#region Deprecated Opera Internal Commands
		/// <summary>
		/// This command was created for an old XML hand held device
		/// But it was never put to use.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Condiments)]
		RecallPopupCondimentOrderer = 467,
		#endregion
		#region 4.3 Check Begin/Pickup Commands
		/// <summary>
		/// View the fire times for the order
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction, RequiredField.Arguments, AllowedField.Arguments)]
		[OpsLegacyFunctionKeyCode]
		ViewFireTimes = 469,
		#endregion
		#region Check Add/Transfer Commands
		/// <summary>
		/// Prompt for check tracker and then prompt for SLU and add or transfer it to the active check. Number range argument must be SLU#:SLU#
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckAddTransfer)]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesIndexField("Revenue center index")]
		AddTransferCheckSlu = 499,

		/// <summary>
		/// Prompt for check number and then ask how you want to add or transfer it to the active check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckAddTransfer)]
		[OpsLegacyFunctionKeyCode]
		AddTransferCheckByNumber = 500,

		/// <summary>
		/// Prompt for check number in other revenue center and then ask how you want to add or transfer it to the active check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckAddTransfer)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		AddTransferCheckByNumberRvcPrompt = 501,

		/// <summary>
		/// Prompts for check number in the specified revenue center and then ask how to add or transfer it to the active check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckAddTransfer, RequiredField.Index, AllowedField.None, "RevenueCenters")]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesIndexField("Revenue center index")]
		[NotSupportedForSmallScreens]
		AddTransferCheckByNumberRvcIndex = 502,

		/// <summary>
		/// Prompt for the table number and then ask how you want to add or transfer it to the active check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckAddTransfer)]
		[OpsLegacyFunctionKeyCode]
		AddTransferCheckByTable = 510,

		/// <summary>
		/// Prompt for the table number and revenue center and then ask how to add or transfer it to the active check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckAddTransfer)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		AddTransferCheckByTableRvcPrompt = 511,

		/// <summary>
		/// Prompts for table number in the specified revenue center and then ask how to add or transfer it to the active check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckAddTransfer, RequiredField.Index, AllowedField.None, "RevenueCenters")]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesIndexField("Revenue center index")]
		[NotSupportedForSmallScreens]
		AddTransferCheckByTableRvcIndex = 512,
		#endregion
		#region 4.2 Check Begin/Pickup Commands
		/// <summary>
		/// Prompt for table number (or entry of 0)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckOperations)]
		[OpsLegacyFunctionKeyCode]
		TableNumber = 0x020A,
		#endregion
		#region Print Commands (Deprecated by Opera PIM)
		/// <summary>
		/// Deprecated by Opera PIM
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Print)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		[OpsCommandUsesDataField("")]
		ReprintClosedCheck = 572,

		/// <summary>
		/// Deprecated by Opera PIM
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Print)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		ReprintPreviousClosedCheck = 573,

		/// <summary>
		/// Internal use only by PIM
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsLegacyFunctionKeyCode]
		ReprintClosedCheckByGuid = 574,
		#endregion
		#region Transaction Commands
		/// <summary>
		/// Void a closed check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction, RequiredField.None, AllowedField.Arguments)]
		[NotSupportedForSmallScreens]
		VoidClosedCheck = 575,

		/// <summary>
		/// Cancel the current order
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		CancelOrder = 576,

		/// <summary>
		/// Void a pickup of checks via closed file</br>
		/// Note that argument line parameters are allowed, these include -item and -slu.</br>
		/// These parameters are used to control the displayed UI elements.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction, RequiredField.None, AllowedField.Arguments)]
		[NotSupportedForSmallScreens]
		VoidClosedCheckFromList = 577,

		/// <summary>
		/// Void a pickup of checks via closed file via Guid
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal, RequiredField.None, AllowedField.Arguments)]
		VoidClosedCheckByGuid = 578,
		#endregion
		#region 4.2 Check Begin/Pickup Commands
		/// <summary>
		/// Prompt for guest count (or entry of 0)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.GuestsSeats)]
		[OpsLegacyFunctionKeyCode]
		GuestCount = 0x020B,
		#endregion
		#region PIM Print Commands
		/// <summary>
		/// Prints a customer receipt
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Print)]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesDataField("")]
		PrintReceipt = 524,
		#endregion
		#region Check Operations Commands
		/// <summary>
		/// Toggle Auto service charge exempt for the current check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckOperations)]
		[OpsLegacyFunctionKeyCode]
		AutoServiceChargeExempt = 534,

		/// <summary>
		/// Specify the active order type or if the argument is "0", then prompt for the order type
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckOperations, RequiredField.Number, AllowedField.None, "OrderType")]
		[OpsCommandUsesNumberField("The order type number")]
		OrderType = 536,
		#endregion
		#region Table Management Commands
		/// <summary>
		/// Clear selected table info
		/// </summary>
		[OpsCommandAttribute(CommandCategory.TMS)]
		[NotSupportedForSmallScreens]
		TMSClear = 551,

		/// <summary>
		/// Set table status to cleaned
		/// </summary>
		[OpsCommandAttribute(CommandCategory.TMS)]
		[NotSupportedForSmallScreens]
		TMSClean = 552,

		/// <summary>
		/// Set table status to closed
		/// </summary>
		[OpsCommandAttribute(CommandCategory.TMS)]
		[NotSupportedForSmallScreens]
		TMSClose = 553,

		/// <summary>
		/// Set table status to transferred
		/// </summary>
		[OpsCommandAttribute(CommandCategory.TMS)]
		[NotSupportedForSmallScreens]
		TMSTransfer = 554,
		#endregion
		#region 4.2 Check Begin/Pickup Commands
		/// <summary>
		/// Prompt for the seat filter or change the selected seats
		/// </summary>
		[OpsCommandAttribute(CommandCategory.GuestsSeats)]
		[OpsLegacyFunctionKeyCode]
		TouchEditSeats = 556,

		/// <summary>
		/// Prompt for the seats or present the wizard used to split a check by seat
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckOperations)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		SplitCheck = 557,

		/// <summary>
		/// Prompt for item entries to be shifted and move them
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckOperations)]
		TouchReorder = 558,
		#endregion



		#region Internal OPS commands
		/// <summary>
		/// Internal command indicating that a check that was automatically moved
		/// because it was not taken offline properly, should be reopened.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckOperations)]
		[NotSupportedForSmallScreens]
		AutoBlockCheckTransfer = 559,
		#endregion
        #region Transaction Commands
        /// <summary>
        /// Enable [at]/[for] data entry (or if on, use the value as the portion)
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		AtFor = 600,
		#endregion
		#region Deprecated Opera Internal Commands
		/// <summary>
		/// This command is the 'void' transaction for old Opera interactive devices.
		/// The actual TransactionXover node that played this item was never implemented.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		[AllowOnPopupCondimentOrderer]
		Void = 601,
		#endregion
		#region Transaction Commands
		/// <summary>
		/// Void a check file guest check, argument = print option (same as displayed: yes or no)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		VoidCheck = 602,

		/// <summary>
		/// Void the previous menu item entry (also unsaves the current guest check)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		TransactionVoid = 603,

		/// <summary>
		/// Return the previous menu item entry as a gift return (argument = "A" for as is option or if argument not passed prompt 'as is')
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		Return = 604,

		/// <summary>
		/// Cancel an in-preparation item entry block
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		[AllowOnPopupCondimentOrderer]
		TransactionCancel = 605,

		/// <summary>
		/// Repeat the last round of entries
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		RepeatRound = 606,

		/// <summary>
		/// Activate the custom main menu page
		/// The custom menu level index is the ordinal offset of the custom menu level record order in the CustomMenuLevel
		/// level table
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode(8)]
		[OpsCommandUsesNumberField("The main menu level index")]
		MainMenuLevel = 607,

		/// <summary>
		/// Activate the custom sub menu page
		/// The custom menu level index is the ordinal offset of the custom menu level record order in the CustomMenuLevel
		/// level table
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode(8)]
		[OpsCommandUsesNumberField("The sub menu level index")]
		SubMenuLevel = 615,
		#endregion
		#region NLU Commands
		/// <summary>
		/// Activate the custom main menu page (via nlu lookup)
		/// The custom menu level index is the ordinal offset of the nlu lookup table
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NLU)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		MainMenuLevelNlu = 623,

		/// <summary>
		/// Activate the custom sub menu page (via nlu lookup)
		/// The custom menu level index is the ordinal offset of the nlu lookup table
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NLU)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		SubMenuLevelNlu = 624,
		#endregion
		#region Transaction Commands
		/// <summary>
		/// Runs the scanner batch file specified by the 'argument'
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesDataField("String entry of the barcode input")]
		BarcodeEntry = 625,

		/// <summary>
		/// Begin a credit transaction
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		CreditFinal = 630,

		/// <summary>
		/// Override the price of the items on the selected lines
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		PriceOverride = 641,

		/// <summary>
		/// This command is the 'Void' transaction for old Opera interactive devices.
		/// The actual TransactionXover node that played this item was never implemented
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		TransactionReturn = 642,
		#endregion
		#region Menu Item Commands
		/// <summary>
		/// Prompt for menu item sku lookup
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[OpsLegacyFunctionKeyCode]
		MenuItemSku = 643,

		/// <summary>
		/// Perform price inquiry
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[OpsLegacyFunctionKeyCode]
		PriceInquire = 644,

		/// <summary>
		/// Prompt for menu item major group lookup
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		MenuItemMajorGroup = 645,

		/// <summary>
		/// Prompt for menu item family group lookup
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		MenuItemFamilyGroup = 646,
		#endregion
		#region OrderDevice Commands
		/// <summary>
		/// Toggle Rush Order status on current check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.OrderDevice)]
		[OpsLegacyFunctionKeyCode]
		RushOrder = 650,

		/// <summary>
		/// Toggle VIP Status on current check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.OrderDevice)]
		[OpsLegacyFunctionKeyCode]
		VipCheck = 651,
		#endregion
		#region Print Commands
		/// <summary>
		/// Print a gift receipt
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Print)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		PrintGiftReceipt = 653,
		#endregion
		#region Inquiry Commands
		/// <summary>
		/// Display stock status of the selected menu item
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Future)]
		[OpsLegacyFunctionKeyCode]
		InventoryInquire = 654,
		#endregion
		#region Discount Commands
		/// <summary>
		/// Toggle automatic discount on the next selected menu item
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Discount)]
		[OpsLegacyFunctionKeyCode]
		AutomaticDiscountToggle = 655,

		/// <summary>
		/// Arm automatic discount on the next selected menu item
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Discount)]
		[OpsLegacyFunctionKeyCode]
		AutomaticDiscountApply = 656,

		/// <summary>
		/// Disarm automatic discount and remove any discount on the next selected menu item
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Discount)]
		[OpsLegacyFunctionKeyCode]
		AutomaticDiscountRemove = 657,
		#endregion
		#region Transaction Commands
		/// <summary>
		/// This command will be marked as deprecated in PIM 4.1
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		FlushOrder = 659,
		#endregion
		#region Combo Meal Commands
		/// <summary>
		/// Toggle auto combo engine on/off subsequent to this command
		/// </summary>
		[OpsCommandAttribute(CommandCategory.ComboMeals)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		AutoCombo = 660,

		/// <summary>
		/// Assigns the selected item to belonging to a combo meal using 'automatic' detection for the combo meal object number
		/// </summary>
		[OpsCommandAttribute(CommandCategory.ComboMeals)]
		[OpsLegacyFunctionKeyCode]
		Combo = 661,

		/// <summary>
		/// This command is deprecated as of Release 4.0 PIM 4.2 R3 and the behavior is the same as item #661 (Combo)
		/// The replacement command is #672 (Combo To Range)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.ComboMeals)]
		[OpsLegacyFunctionKeyCode]
		Substitute = 662,

		/// <summary>
		/// Assigns the selected item to belonging to the specified size of the group item (object number argument) 
		///	Note that if the size being set is less than the current combo meal size, the system may ask 
		///	for the user to select the items in the combo meal to "unassign" ("uncombo") from the combo meal.
		///	This would be due to needing to truncate the combo meal to the size being asked for.
		///	Note that it is possible that the items truncated may not be associated in the combo meal as originally ordered.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.ComboMeals)]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesNumberField("The size of the combo meal")]
		ComboSize = 663,

		/// <summary>
		/// Toggles the unassignment ("uncomboing") of the current or selected items in a combo meal
		/// </summary>
		[OpsCommandAttribute(CommandCategory.ComboMeals)]
		[OpsLegacyFunctionKeyCode]
		UnCombo = 667,

		/// <summary>
		/// Removes the selected menu item from a combo meal
		/// Sets the order size (quantity) to the specified value (object number argument) within the combo meal from the combo-meal-order-defined size of the combo meal
		/// </summary>
		[OpsCommandAttribute(CommandCategory.ComboMeals)]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesNumberField("The size of the combo meal")]
		ComboOrderSize = 668,

		/// <summary>
		/// RResponsible for keeping the menu show in the MenuContainer when manually assigning menu items to a combo meal.
		/// Sort by seat - used as a command on a local page - optionally requires that menu item selection is made prior.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.ComboMeals)]
		[OpsLegacyFunctionKeyCode]
		ComboBulkOrder = 672,

		/// <summary>
		/// Selects an alternate side for a combo meal
		/// </summary>
		[OpsCommandAttribute(CommandCategory.ComboMeals)]
		ComboAlternateSide = 673,
		#endregion

		#region 4.4 Menu Item Commands
		/// <summary>
		/// Perform an exact match menu item order by menu item name (-NAME1)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[OpsLegacyFunctionKeyCode]
		OrderMenuItemByName1 = 676,

		/// <summary>
		/// Perform an exact match menu item order by menu item name (-NAME2)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[OpsLegacyFunctionKeyCode]
		OrderMenuItemByName2 = 677,

		/// <summary>
		/// Perform an exact match menu item order by menu item name (-NAME3)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[OpsLegacyFunctionKeyCode]
		OrderMenuItemByName3 = 678,

		/// <summary>
		/// Filter the current menu items by major group
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		FilterMenuItemByMajorGroup = 679,

		/// <summary>
		/// Filter the current menu items by family group
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		FilterMenuItemByFamilyGroup = 680,

		/// <summary>
		/// Filter the current menu items by OPS class
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		FilterMenuItemByMenuItemClass = 681,

		/// <summary>
		/// Copy the item (MiCopy)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[NotSupportedForSmallScreens]
		CopyItem = 683,

		/// <summary>
		/// An OPS command used to indicate that UI/KERNEL/Device/OPS/Etc interactions are completed.
		/// Available to DEV only.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		ItemDone = 684,

		/// <summary>
		/// Split the item (MiSplit)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		SplitOffItem = 685,

		/// <summary>
		/// Asks the user for a new count to enter the currently selected item
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[NotSupportedForSmallScreens]
		UpdateSelectedItemCount = 686,

		/// <summary>
		/// Specify the active item order type or if the argument is "0", then prompt for the order type
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction, RequiredField.Number, AllowedField.None, "OrderType")]
		[OpsCommandUsesNumberField("The order type number")]
		MenuItemOrderType = 687,

		/// <summary>
		/// Specify the item order type or if the argument is "0", then prompt for the order type (like MenuItemOrderType but does not affect sales selected items )
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction, RequiredField.Number, AllowedField.None, "OrderType")]
		[OpsCommandUsesNumberField("The order type number")]
		TransactionOrderType = 688,
		#endregion
		#region Transaction Commands
		/// <summary>
		/// Apply a prompted deposit to the guest check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		ApplyDeposit = 689,

		/// <summary>
		/// Show the past activity for prompted deposit created through print receipt
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		ShowDeposit = 690,

		/// <summary>
		/// Edit the prompted deposit applied to the guest check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		EditDeposit = 691,
		#endregion
		#region Seat Command
		/// <summary>
		/// Specify the seat entry or if the argument is "0", then prompt for the seat entry
		/// </summary>
		[OpsCommandAttribute(CommandCategory.GuestsSeats)]
		[OpsLegacyFunctionKeyCode]
		SeatNumber = 700,

		/// <summary>
		/// Launches the SeatEditDialog
		/// </summary>
		[OpsCommandAttribute(CommandCategory.GuestsSeats)]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesDataField("")]
		SeatEdit = 701,

		/// <summary>
		/// Manage the seat data filter (-CLEAR or -ADD# or prompted data)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.GuestsSeats)]
		[OpsLegacyFunctionKeyCode]
		SeatFilter = 702,
		#endregion
		#region SIM Commands
		/// <summary>
		/// Show the advertisement specified
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Extensibility, RequiredField.Arguments, AllowedField.None)]
		[OpsCommandUsesArgumentsField("Sim inquire arguments: [application name]:[inquire number]. For example 'MyApp:20'")]
		SimInquire = 703,

		/// <summary>
		/// Initiate a PMS INQUIRE transaction via the PMS index
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PMS)]
		[OpsCommandUsesNumberField("The index of the PMS")]
		PmsInquire = 704,
		#endregion
		#region Currency Commands
		/// <summary>
		/// Pay the guest check in a foreign currency with no prompt for the  foreign currency
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Currency, RequiredField.Number, AllowedField.None, "CurrencyInstance")]
		[OpsLegacyFunctionKeyCode(32)]
		[OpsCommandUsesNumberField("The currency number")]
		Currency = 720,

		/// <summary>
		/// Pay the guest check in a foreign currency
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Currency, RequiredField.Number, AllowedField.None, "CurrencyInstance")]
		[OpsLegacyFunctionKeyCode(32)]
		[OpsCommandUsesNumberField("The currency number")]
		CurrencyPrompt = 752,
		#endregion
		#region Non-Check Operation Commands
		/// <summary>
		/// Perform a no sale operation
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		NoSale = 830,

		/// <summary>
		/// Change revenue center serving period
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		ChangeRvcServingPeriod = 831,

		/// <summary>
		/// Prompt for the revenue center (or entry of 0) and change UWS for that RVC
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckOperations)]
		[OpsLegacyFunctionKeyCode]
		ChangeUwsServingPeriod = 832,
		#endregion
		#region myLabor Commands
		/// <summary>
		/// Clocks a person in or out based on their Emp numbers or tracker number
		/// </summary>
		[OpsCommandAttribute(CommandCategory.mylabor)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		ClockInOut = 833,

		/// <summary>
		/// Prints the current time card for the latest labor period
		/// </summary>
		[OpsCommandAttribute(CommandCategory.mylabor)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		PrintTimecard = 834,
		#endregion
		#region Tip Commands
		/// <summary>
		/// Pay direct tips to the current employee engaged for specified tender
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Tips)]
		[OpsLegacyFunctionKeyCode]
		DirectTips = 835,

		/// <summary>
		/// Prompt for employee and pay direct tips to the selected employee engaged for specified tender
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Tips)]
		[OpsLegacyFunctionKeyCode]
		DirectTipsOther = 836,

		/// <summary>
		/// Pay indirect tips to the current employee engaged for specified tender
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Tips)]
		[OpsLegacyFunctionKeyCode]
		IndirectTips = 837,

		/// <summary>
		/// Prompt for employee and pay indirect tips to the selected employee engaged for specified tender
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Tips)]
		[OpsLegacyFunctionKeyCode]
		IndirectTipsOther = 838,

		/// <summary>
		/// Activate the 'tip-out' screen for the current employee
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Tips)]
		TipTrackTipOut = 839,

		/// <summary>
		/// Activate the tip tracker edit page
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Tips)]
		TipTrackEdit = 840,

		/// <summary>
		/// Activate the tip claim page
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Tips)]
		TipTrackClaim = 841,

		/// <summary>
		/// Activate the tip tracker edit page for tips assigned for current employee only
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Tips)]
		TipTrackEditOnlyMyTips = 842,
		#endregion
		#region myLabor Commands
		/// <summary>
		/// Clocks a specific person in using an Emp Number
		/// </summary>
		[OpsCommandAttribute(CommandCategory.mylabor)]
		[NotSupportedForSmallScreens]
		ClockIn = 580,

		/// <summary>
		/// Clocks a specific person out using an Emp Number
		/// </summary>
		[OpsCommandAttribute(CommandCategory.mylabor)]
		[NotSupportedForSmallScreens]
		ClockOut = 581,
		#endregion
		#region Non-Check Operation Commands
		/// <summary>
		/// Prompts for an Emp number and then assigns us to the currently signed in employee
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[NotSupportedForSmallScreens]
		AssignEmployeeId = 582,

		/// <summary>
		/// Prompt for cashier role
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		Cashier = 845,

		/// <summary>
		/// Assign a cash drawer
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		AssignCashDrawer = 848,

		/// <summary>
		/// Remove a cash drawer
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		UnassignCashDrawer = 849,

		/// <summary>
		/// Prompt for employee id and Enter/Change employee Pin
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations, RequiredField.Index, AllowedField.None)]
		[NotSupportedForSmallScreens]
		[OpsCommandUsesIndexField("Duplicate mode: 0 = Error, 1 = Warn, 2 = don't care")]
		AssignEmployeePIN = 850,

		/// <summary>
		/// Launch the reset / reactiveate wizard for the order device
		/// </summary>
		[OpsCommandAttribute(CommandCategory.OrderDevice)]
		[NotSupportedForSmallScreens]
		RedirectOrderDevice = 851,

		/// <summary>
		/// Adjust the sign-in time starting amount
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[NotSupportedForSmallScreens]
		AdjustTillStartingAmount = 852,

		/// <summary>
		/// Launch the order device route group selection
		/// </summary>
		[OpsCommandAttribute(CommandCategory.OrderDevice)]
		[NotSupportedForSmallScreens]
		EditRoutingGroups = 853,

		/// <summary>
		/// Returns the full table friendly name
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Future)]
		[NotSupportedForSmallScreens]
		TransferTablePush = 0x0356,
		#endregion
		#region Check Operations Commands
		/// <summary>
		/// Transfers an open check to the current revenue center
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckOperations)]
		TransferTablePull = 855,
		#endregion
		#region Non-Check Operations Commands
		/// <summary>
		/// Activates the Opera device diagnostics when opened via KDS or CAS
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[OpsLegacyFunctionKeyCode]
		MobileElmetorDiagnostics = 858,
		#endregion
		#region Training Commands
		/// <summary>
		/// Puts the workstation into training mode
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations, RequiredField.None, AllowedField.None)]
		[NotSupportedForSmallScreens]
		EmployeeTraining = 859,
		#endregion
		#region Order Device Commands
		/// <summary>
		/// Switch order devices which belong to order devices group
		/// </summary>
		[OpsCommandAttribute(CommandCategory.OrderDevice, RequiredField.Number | RequiredField.Arguments, AllowedField.None)]
		[NotSupportedForSmallScreens]
		SwitchOCB = 860,

		/// <summary>
		/// Switch kitchen theme to selected kitchen theme.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.OrderDevice)]
		[NotSupportedForSmallScreens]
		SetActiveKitchenTheme = 1001,

		/// <summary>
		/// Internal use only - Give OPS an advance notice that check will be multi-saved
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		SaveSplitChecks = 0x3EA,
		#endregion
        #region Fiscal Commands
        /// <summary>
        /// Displays the Quebec legal SRM dialog
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Fiscal)]
		[OpsLegacyFunctionKeyCode]
		QuebecSRMControl = 857,
		#endregion
		#region Shift Commands
		/// <summary>
		/// Increments the shift of the current signed-in employee or cashier (operator)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Shift, RequiredField.None, AllowedField.None)]
		[OpsLegacyFunctionKeyCode]
		IncrementCurrentEmployeeShift = 863,

		/// <summary>
		/// Prompts for the signed-in cashier (operator) number, then increments their shift
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Shift, RequiredField.None, AllowedField.None)]
		[NotSupportedForSmallScreens]
		[OpsLegacyFunctionKeyCode]
		IncrementEmployeeShift = 864,

		/// <summary>
		/// Increments the shift of the current signed-in cashier (operator)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Shift, RequiredField.None, AllowedField.None)]
		[OpsLegacyFunctionKeyCode]
		IncrementCurrentCashierShift = 865,

		/// <summary>
		/// Prompts for the signed-in cashier (operator) number, then increments their shift
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Shift, RequiredField.None, AllowedField.None)]
		[NotSupportedForSmallScreens]
		[OpsLegacyFunctionKeyCode]
		IncrementCashierShift = 866,
		#endregion
		#region Fiscal Commands
		/// <summary>
		///Launches First Day of Day Operation Colonia Switching Dialog
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Fiscal)]
		[OpsLegacyFunctionKeyCode]
		StartOfDay = 867,

        #endregion
        #region Loyalty and Stored Value Commands
        /// <summary>
        /// Activate the loyalty button
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Sales, RequiredField.Number | RequiredField.Arguments, AllowedField.Text, "LoyaltyFunctions")]
		[OpsCommandUsesNumberField("The loyalty config object number")]
		[OpsCommandUsesArgumentsField("Arguments particular to the loyalty configuration")]
		[OpsCommandUsesDataField("")]
		LoyaltyFunctions = 10000,

		/// <summary>
		/// Launch the stored value button
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Sales, RequiredField.Number | RequiredField.Arguments, AllowedField.Text, "StoredValueFunctions")]
		[OpsCommandUsesNumberField("The stored value config object number")]
		[OpsCommandUsesArgumentsField("Arguments particular to the stored value configuration")]
		[OpsCommandUsesDataField("")]
		StoredValueFunctions = 10001,
		#endregion
		#region Transaction Commands

		/// <summary>
		/// No-prompt exempt with the all tax exempt flag.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		[OpsLegacyFunctionKeyCode]
		TaxExemptAll = 525,

		/// <summary>
		/// Exempt specified tax or if the argument is "0", then prompt for the tax
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction, RequiredField.Number, AllowedField.None, "TaxDefinitions")]
		[OpsLegacyFunctionKeyCode(8)]
		[OpsCommandUsesNumberField("The tax rate index")]
		TaxExempt = 526,

		/// <summary>
		/// Exempt all item taxes and remove all item tax settings
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		TaxExemptItemAll = 540,

		/// <summary>
		/// Reverse the anti-exempt status of all taxes (including preserving item tax approach per tax rate)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction, RequiredField.Number, AllowedField.None, "TaxDefinitions")]
		[OpsCommandUsesNumberField("The tax rate index")]
		TaxExemptItem = 1010,
		#endregion
		#region Extensibility Commands
		/// <summary>
		/// Launch an instance of an extensibility app. This command accepts arguments except '-foreground' or '-background'</br>
		/// This command will block any process. Developers should use this command when they want to start a new extensibility app. On exit of the executable, normal post processing of OPS will begin.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Extensibility, RequiredField.Arguments, AllowedField.None)]
		[NotSupportedForSmallScreens]
		[OpsCommandUsesArgumentsField("Arguments defining which extensibility app to run")]
		RunExtensibilityApp = 904,
		#endregion
		#region Configuration Commands
		/// <summary>
		///  Launches an extensibility app. The ‘-foreground or ‘-background’ attribute is only valid for this command and is validated on the configuration file.</br>
		/// This command will block any process and wait for completion of execution of the .bat file. Developers should use this command when they want to start a new extensibility app. On exit of the executable, normal post processing of OPS will begin.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Extensibility, RequiredField.Arguments, AllowedField.None)]
		[NotSupportedForSmallScreens]
		[OpsCommandUsesArgumentsField("Arguments defining which extensibility app to run")]
		RunExtensibilityAppFromFile = 905,
		#endregion
		#region Configuration Commands
		/// <summary>
		/// Launches the discussion forum from within POS, uses the default web browser found on the PC
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		LaunchSupportPage = 906,

		/// <summary>
		/// Launches popup menu configured in LocalMenu table
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		[NotSupportedForSmallScreens]
		LocalMenuPopup = 907,
		#endregion
		#region Page Control Commands
		/// <summary>
		/// Internal command that simulates a keystroke in a popup menu
		/// The argument is now deprecated
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		[NotSupportedForSmallScreens]
		SmartKey = 908,

		/// <summary>
		/// Executes a list of chained ops commands.</br>
		/// This command should be called with the chained ops commands encapsulate in an Ilist with the data field as an array. E.g.
	    /// command="Macro">
		///		<data>Object[] { OpsCommandType.Void, OpsCommandType.Refresh, OpsCommandType.DisplayCheckDetail }</data>
		///	</command>
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		[OpsCommandUsesDataField("An IList")]
		Macro = 909,
		#endregion
		#region Internal Page Control Commands
		/// <summary>
		/// Toggles Engage language translation.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		Hidden = 910,
		#endregion
		#region Multi Language Commands

		/// <summary>
		/// shuts off Engage language translation.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[NotSupportedForSmallScreens]
		DisableLanguageTranslation = 911,

		/// <summary>
		/// Starts Engage language translation.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[NotSupportedForSmallScreens]
		EnableLanguageTranslation = 912,

		/// <summary>
		/// Changes Engage to the first Engage language. Language can only be set when this command exists on a language shift keyboard.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[OpsLegacyFunctionKeyCode]
		ChangeToLanguage1 = 0x44C,

		/// <summary>
		/// Changes Engage to the second Engage language. Language can only be set when this command exists on a language shift keyboard.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[OpsLegacyFunctionKeyCode]
		ChangeToLanguage2 = 0x44D,

		/// <summary>
		/// Changes Engage to the third Engage language. Language can only be set when this command exists on a language shift keyboard.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		ChangeToLanguage3 = 0x44E,

		/// <summary>
		/// Changes Engage to the fourth Engage language. Language can only be set when this command exists on a language shift keyboard.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		ChangeToLanguage4 = 0x44F,

		/// <summary>
		/// Allows the guest to select from all available Engage languages. Language can only be set when this command exists on a language shift keyboard.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[OpsLegacyFunctionKeyCode]
		PromptForLanguage = 0x450,

		/// <summary>
		/// Changes Engage to the first Engage language to use for print KPGs. Language can only be set when this command exists on a language shift keyboard.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[OpsLegacyFunctionKeyCode]
		ChangeToPrintLanguage1 = 0x451,

		/// <summary>
		/// Changes Engage to the second Engage language to use for print KPGs. Language can only be set when this command exists on a language shift keyboard.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[OpsLegacyFunctionKeyCode]
		ChangeToPrintLanguage2 = 0x452,

		/// <summary>
		/// Changes Engage to the third Engage language to use for print KPGs. Language can only be set when this command exists on a language shift keyboard.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		ChangeToPrintLanguage3 = 0x453,

		/// <summary>
		/// Changes Engage to the fourth Engage language to use for print KPGs. Language can only be set when this command exists on a language shift keyboard.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		ChangeToPrintLanguage4 = 0x454,

		/// <summary>
		/// Allows the guest to select from all available Engage languages to use for print KPGs. Language can only be set when this command exists on a language shift keyboard.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage)]
		[OpsLegacyFunctionKeyCode]
		PromptForPrintLanguage = 0x455,

		/// <summary>
		/// Shifts to the selected keyboard number
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MultiLanguage, RequiredField.Number, AllowedField.Number, "AlphaNumericKeyboard")]
		[NotSupportedForSmallScreens]
		[OpsCommandUsesNumberField("The keyboard to shift to")]
		ShiftKeyboard = 0x456,
		#endregion
		#region Page Control Commands
		/// <summary>
		/// Activates the selected keyboard as a popup.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		PopupNumericKeyboard = 0x457,

		/// <summary>
		/// Deactivates all popup keyboards.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		PopupAlphaNumericKeyboard = 0x458,
		#endregion
		#region Transaction Commands
		/// <summary>
		/// Launch closed check voucher reprint to reprint credit voucher from closed check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		CreditVoucherReprint = 0x459,

		/// <summary>
		/// Prompts for the check number and searches in the specified revenue center
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		PickUpCheckFromListRvc = 1120,

		/// <summary>
		/// Like #1121 above, except the revenue center search is based on revenue center record index
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckBeginPickup, RequiredField.Index, AllowedField.None, "RevenueCenters")]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesIndexField("Revenue center index")]
		[NotSupportedForSmallScreens]
		PickUpCheckFromListRvcIndex = 1121,

		/// <summary>
		/// Prompt for check number in another revenue center and then add or transfer it to the active check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckAddTransfer)]
		[OpsLegacyFunctionKeyCode]
		[NotSupportedForSmallScreens]
		AddTransferCheckFromListRvc = 1129,

		/// <summary>
		/// Like #1130 above, except the revenue center search is based on revenue center record index
		/// </summary>
		[OpsCommandAttribute(CommandCategory.CheckAddTransfer, RequiredField.Index, AllowedField.None, "RevenueCenters")]
		[OpsLegacyFunctionKeyCode]
		[OpsCommandUsesIndexField("Revenue center index")]
		[NotSupportedForSmallScreens]
		AddTransferCheckFromListRvcIndex = 1130,
		#endregion
		#region Page Control Commands

		/// <summary>
		/// Redraw the current page without reloading the data and neglecting readonly
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		[NotSupportedForSmallScreens]
		RedrawPageContent = 1131,

		/// <summary>
		/// Redraw the current page only
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		RedrawCurrentPage = 1132,
		#endregion
		#region 4.0 PIM Command

		/// <summary>
		/// Change the Workstation/System to selected UWS Consolidation mode.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Transaction)]
		CondsolidationMode = 1133,
		#endregion
		#region Multi Language Commands

		/// <summary>
		/// Allows the guest to select more than one side from a multi-select combo
		/// </summary>
		[OpsCommandAttribute(CommandCategory.ComboMeals)]
		ComboMultiSelect = 1134,
		#endregion
		#region Menu Item Availability commands

		/// <summary>
		/// Sets the selected menu item to unavailable or available if it is a major group
		/// it will set all the major group menu items to unavailable or available.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		MenuItemAvailability = 1135,
		#endregion
		#region 4.4.1 Menu Item Commands
		/// <summary>
		/// Selects the menu item and will unhighlight the current selected items and prompt the user with a menu item detail editing screen
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		[NotSupportedForSmallScreens]
		EditMenuItem = 1136,

		/// <summary>
		/// Prompt for barcode search lookup
		/// </summary>
		[OpsCommandAttribute(CommandCategory.MenuItem)]
		EditBarcode = 1137,
		#endregion
		#region Non-Check Operation Commands
		/// <summary>
		/// Opens the sign-in RVC prompt
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[NotSupportedForSmallScreens]
		SignInRvcPrompt = 1138,

		/// <summary>
		/// Marks the current revenue center as the default revenue center
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		[NotSupportedForSmallScreens]
		ChangeDefaultRevenueCenter = 1139,

		/// <summary>
		/// Changes the client systems printer destination to the backup controller
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		ActivateBackupKdsController = 1140,

		/// <summary>
		/// Restores the clients printer destination back to the primary controller
		/// </summary>
		[OpsCommandAttribute(CommandCategory.NonCheckOperations)]
		RestorePrimaryKdsController = 1141,
		#endregion
		#region Internal Commands
		/// <summary>
		/// Internal use only
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		Invalid = 3000,

		/// <summary>
		/// Development use only - command for local developer use in SIM and PagePanel
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		CmdDevAlisher = 9001,

		/// <summary>
		/// Development use only - command for local developer use in SIM and PagePanel
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		CmdDevAnshul = 9002,

		/// <summary>
		/// Development use only - command for local developer use in SIM and PagePanel
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		CmdDevBill = 9003,

		/// <summary>
		/// Development use only - command for local developer use in SIM and PagePanel
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		CmdDevJalrano = 9004,

		/// <summary>
		/// Development use only - command for local developer use in SIM and PagePanel
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		CmdDevBririnia = 9005,

		/// <summary>
		/// Development use only - command for local developer use in SIM and PagePanel
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		CmdDevGil = 9006,

		/// <summary>
		/// Development use only - command for local developer use in SIM and PagePanel
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal, RequiredField.None, AllowedField.None)]
		[OpsCommandNotUserConfigurable]
		CmdDevGlenn = 9007,

		/// <summary>
		/// Development use only - command for local developer use in SIM and PagePanel
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		CmdDevRimantas = 9008,

		/// <summary>
		/// Development use only - command for local developer use in SIM and PagePanel
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		CmdDevTom = 9009,

		/// <summary>
		/// Development use only - command for local developer use in SIM and PagePanel
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		CmdDevStan = 9010,

		/// <summary>
		/// Development use only - different variable length item entry and margins benchmarks
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		CheckJavascriptMemoryLeaks = 9011,

		/// <summary>
		/// Internal use only - display check detail panel screen (used in touch ops programs)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DetailSelected = 9012,

		/// <summary>
		/// Internal use only - display check list panel screen (used in touch ops programs)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		CheckAreaSelected = 9013,

		/// <summary>
		/// Internal command for when a workstation attempts to perform a function not supported in the operating mode
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		NotImplemented = 9014,

		/// <summary>
		/// Internal command to cause SIM to perform a Goto Local Page operation
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		LocalActivity = 9015,

		/// <summary>
		/// Internal command of the activity log; not profiled
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		ActivityLog = 9185,

		/// <summary>
		/// Internal use only - handles mag strip reader data
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		[OpsCommandUsesDataField("Either a MagStripeReaderError or MagStripeReaderData")]
		MagCard = 9016,

		/// <summary>
		/// Internal use only - handles mag strip reader data for card validation
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		MagCardTest = 9017,

		/// <summary>
		/// Internal scanner handling command
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		[OpsCommandUsesDataField("ScannerReaderData object")]
		Scanner = 9018,

		/// <summary>
		/// Internal command that checks the list of ops timer events
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		Timer = 9019,

		/// <summary>
		/// Internal use only command issued after 'DataLoadComplete' broadcast message is received
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		UIReady = 9020,

		/// <summary>
		/// Internal command to (internally) change to the current local page
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		Local = 9021,

		/// <summary>
		/// Initialize the UI to the first page
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		Initialize = 9022,

		/// <summary>
		/// Screen-lookup table page down button pressed
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		ScreenLookupPageDown = 9023,

		/// <summary>
		/// Screen-lookup table page up button pressed
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		ScreenLookupPageUp = 9024,

		/// <summary>
		/// Screen-lookup table home button pressed
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		ScreenLookupHome = 9025,

		/// <summary>
		/// Screen-lookup table end button pressed
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		ScreenLookupEnd = 9026,

		/// <summary>
		/// Does nothing, but is here for the menu item -MENUSEPARATOR
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		LocalMenuSeparator = 9027,

		/// <summary>
		/// Runs configuration based auto tests.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal, RequiredField.None, AllowedField.Arguments)]
		AutoTestRun = 9028,

		/// <summary>
		/// Starts to record Test Automation trace.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		AutoTestStartRecording = 9029,

		/// <summary>
		/// Stops to record Test Automation trace.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		AutoTestStopRecording = 9030,

		/// <summary>
		/// Used internally to update printer status messages
		/// </summary>
		[InternalOpsCommandType(), OpsCommandAttribute(CommandCategory.Internal)]
		PrintStatus = 9031,

		/// <summary>
		/// Any event class that needs to notify the rest of the application
		/// that something has changed can issue this command
		/// </summary>
		[InternalOpsCommandType(), OpsCommandAttribute(CommandCategory.Internal)]
		EventNotify = 9032,

		/// <summary>
		/// Reload primary DataManager after asynchronous management part updates
		/// </summary>
		[InternalOpsCommandType(), OpsCommandAttribute(CommandCategory.Internal)]
		ReloadInfoFromAsyncUpdate = 9033,

		/// <summary>
		/// Handles Remote System Notifications (CAPS attributes)
		/// </summary>
		[InternalOpsCommandType(), OpsCommandAttribute(CommandCategory.Internal)]
		WorkstationNotification = 9034,

		/// <summary>
		/// Passes the filter parameters to the check pickup function for a closed check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		[OpsCommandUsesDataField("CheckFilterParameters object")]
		GetClosedCheckList = 9035,

		/// <summary>
		/// ListView.SoftKeySortEvent
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		ListSortEvent = 9036,

		/// <summary>
		/// Internal for dialog execution.  Confirms entry in dialog and executes command specified in property OkCommand.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		DialogOk = 9037,

		/// <summary>
		/// Internal for dialog execution.  Waits for the user to enter data.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		DialogWaitForInput = 9038,

		/// <summary>
		/// Internal for dialog execution.  Confirms No entry in dialog and executes command specified in property NoCommand.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		DialogNo = 9039,

		/// <summary>
		/// Internal for dialog execution.  Execute command specified in property CancelCommand.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.PageControl)]
		DialogCancel = 9040,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and move to next item.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogNext = 9041,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and move to previous item.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogPrev = 9042,

		/// <summary>
		/// Internal for data exchange.  Causes delete of current item.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogDelete = 9043,

		/// <summary>
		/// Internal for data exchange.  Signals when the last entry on a screen has been entered.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogLastEntry = 9044,

		/// <summary>
		/// Internal for closed check processing.  Indicates to data manager to get only auto fire checks 
		/// regardless of the default setting for list and check find commands in the configuration file.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		GetAutoFireCheckOnly = 9045,

		/// <summary>
		/// Internal for closed check processing.  Indicates to data manager to get only regular checks 
		/// regardless of the default setting for list and check find commands in the configuration file.
		/// (!Auto Fire Checks)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		GetRegularChecks = 9046,

		/// <summary>
		/// Internal for closed check processing.  Indicates to data manager to get only held checks (!Auto Fire Checks)
		/// regardless of the default setting for list and check find commands in the configuration file.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		GetHeldChecks = 9047,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and move to home item.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogHome = 9048,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and move to end item.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogEnd = 9049,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and move up item.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogUp = 9050,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and move to down item.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogDown = 9051,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and move left item.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogLeft = 9052,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and move to right item.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogRight = 9053,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and move page up item.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogPageUp = 9054,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and move page down item.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogPageDown = 9055,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and exit.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogExit = 9056,

		/// <summary>
		/// Internal for dialog data exchange.  Causes save and refresh all dialog data.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DialogRefresh = 9057,

		/// <summary>
		/// Causes SIM to cycle to the next available Engage language
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		NextLanguage = 9058,

		/// <summary>
		/// Internal command for PMC commands (PIM Strings)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		PMCCommand = 9059,

		/// <summary>
		/// Internal command for Kernel PIM Operation commands
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		OperationCommand = 9060,

		/// <summary>
		/// Internal command for diagnostic usage
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		Diagnostics = 9061,

		/// <summary>
		/// Internal command that allows: GuestCheckId Refresh, posting of a guest check, and update of Materials table
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		Refresh = 9062,

		/// <summary>
		/// Runs another object
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		Run = 9063,

		/// <summary>
		/// Print the current check
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		Print = 9064,

		/// <summary>
		/// Close the current check (param suppressPromptChanges)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		Close = 9065,

		/// <summary>
		/// Save the current check (param suppressPromptChanges)
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		Save = 9066,

		/// <summary>
		/// Cancel an edit
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		Cancel = 9067,

		/// <summary>
		/// Starts the data integration upload process
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		Upload = 9068,

		/// <summary>
		/// Confirm a transfer table request
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		ConfirmTransferTableRequest = 9069,

		/// <summary>
		/// Cancel/Fail a table transfer
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DeleteTransferTableRequest = 9070,

		/// <summary>
		/// Accepts a transfer table request
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		[NotSupportedForSmallScreens]
		AcceptTransferTableRequest = 9071,

		/// <summary>
		/// Rejects a transfer table request
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		RejectTransferTableRequest = 9072,

		/// <summary>
		/// Command to display WebChart printed reports
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal), OpsCommandNotUserConfigurable]
		Preview = 9073,

		/// <summary>
		/// FireStatus
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		DiningTableStatus = 9074,

		/// <summary>
		/// Merge dining table from kitchen theme
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		MergeTable = 9075,

		/// <summary>
		/// Unmerge dining table from kitchen theme
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
		[OpsCommandNotUserConfigurable]
		UnmergeTable = 9076,

        /// <summary>
        /// Internal command: Cancel an unwanted check
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        CancelOldCheck = 9077,

        /// <summary>
        /// Execute a Extensibility App by executable file path taken from Ops Configuration File Data as an argument
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Deprecated)]
        [OpsCommandNotUserConfigurable]
        ExtensibilityCommand = 9078,

        /// <summary>
        /// Internal use only
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        RunBackgroundExtensibilityApp = 9079,

        /// <summary>
        /// Enter a direct ops command via a keyboard
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DirectCommandEntry = 9080,

        /// <summary>
        /// Test dialog Do not use
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [NotSupportedForSmallScreens]
        TestDialogs = 9081,

        /// <summary>
        /// Internal for use in PIM Refund Menu Item processing.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        VoidAllTenders = 9082,

        /// <summary>
        /// Test method calls.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        Method = 9083,

        /// <summary>
        /// Used to keep track of the next page panel click count.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        NextPagePanelEvent = 9084,

        #endregion
        #region Dining Area Management

        /// <summary>
        /// Mark the table as clean.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableClean = 9085,

        /// <summary>
        /// Mark the table as dirty.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableDirty = 9086,

        /// <summary>
        /// Mark the table as user suggested.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableUserSuggested = 9087,

        /// <summary>
        /// Unmark the table as user suggested.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableUserUnsuggested = 9088,

        /// <summary>
        /// Merge the table.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableMerge = 9089,

        /// <summary>
        /// Unmerge the table.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableUnmerge = 9090,

        /// <summary>
        /// Use section and background color based on table status and load check data to the table
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableSection = 9091,

        /// <summary>
        /// Use only background color based on table status and load check data to the table
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableSectionPostOnly = 9092,

        /// <summary>
        /// Use only background color based on table status without loading check data to the table
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableSectionReloadOnly = 9093,

        /// <summary>
        /// Select or unselect table.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableSectionSelection = 9094,

        /// <summary>
        /// Use section and background color based on table status and load employee data to the table
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableEmployee = 9095,

        /// <summary>
        /// Use only background color based on table status and load employee data to the table
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableEmployeePostOnly = 9096,

        /// <summary>
        /// Use only background color based on table status without loading employee data to the table
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableEmployeeReloadOnly = 9097,

        /// <summary>
        /// Select or unselect employee.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableSelectEmployee = 9098,

        /// <summary>
        /// Select employee from quick seat panel
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableSelectEmployeeQuickSeat = 9099,

        /// <summary>
        /// DiningTableOpen
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableOpen = 9100,

        /// <summary>
        /// DiningTableClose
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableClose = 9101,

        /// <summary>
        /// DiningTableReserve
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableReserve = 9102,

        /// <summary>
        /// DiningTableSeated
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableSeated = 9103,

        /// <summary>
        /// DiningTableOccupied
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableOccupied = 9104,

        /// <summary>
        /// DiningTablePrinted
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTablePrinted = 9105,

        /// <summary>
        /// guest check is paid for a table
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTablePaid = 9106,

        /// <summary>
        /// DiningTableAvailable
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableAvailable = 9107,


        /// <summary>
        /// DiningTableCourseNum
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableCourseNum = 9108,

        /// <summary>
        /// DiningTableSetCustomState
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableSetCustomState = 9109,

        /// <summary>
        /// DiningTableClearCustomStates
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DiningTableClearCustomStates = 9110,
        /// <summary>
        /// Unsease check for alternate assign employee to table
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        UnseatCheck = 9111,

        /// <summary>
        /// Cancel the current order silently, without the prompt for declaring waste
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        CancelOrderNoPrompt = 9112,

        #endregion
        #region CRM integration

        /// <summary>
        /// Ops command for CRM Guest Lookup
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        CRMLookUp = 9113,

        /// <summary>
        /// Ops command for CRM Update Link
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        CRMUpdateLink = 9114,

        #endregion
        #region Dining Area Management

        /// <summary>
        /// Ops command for selecting a dining course
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        SelectDiningCourse = 9115,

        #endregion
        #region CRM Integration
        /// <summary>
        /// Ops command for Update the members preference selection UI
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        ChangePlating = 9116,
        #endregion


        #region Dining Area Management
        /// <summary>
        /// Seating layout Ok from webroot.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        SeatingLayoutOk = 9117,
        #endregion

        #region Hospitality
        /// <summary>
        /// Wait List Dialog User Input
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        WaitListDialogInput = 9118,

		/// <summary>
		/// Entry Abandoned in Wait List
		/// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
		WaitListAbandon = 9119,

		/// <summary>
		/// Entry NoShow in Wait List
		/// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        WaitListNoShow = 9120,

		/// <summary>
		/// Entry Greet in Wait List
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
		WaitListGreet = 9121,

		/// <summary>
		/// Entry Cancel in Wait List
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
		WaitListCancel = 9122,

		/// <summary>
		/// Reservation List Dialog User Input
		/// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
		ReservationListDialogInput = 9123,

		/// <summary>
		/// Entry Abandoned in Reservation List
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
		ReservationListAbandon = 9124,

		/// <summary>
		/// Entry Approved in Reservation List
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
		ReservationListApprove = 9125,

		/// <summary>
		/// Entry Greet in Reservation List
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
		ReservationListGreet = 9126,

		/// <summary>
		/// Entry Cancel in Reservation List
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
		ReservationListCancel = 9127,

		/// <summary>
		/// Entry NoShow in Reservation List
		/// </summary>
		[OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
		ReservationListNoShow = 9128,

	    /// <summary>
	    /// updates with suggested table for the party.
	    /// </summary>
	    [OpsCommandAttribute(CommandCategory.Internal)]
	    [OpsCommandNotUserConfigurable]
	    TableSuggest = 9129,

        /// <summary>
        /// created to force a launch of quick seat
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        LaunchQuickSeat = 9130,

        /// <summary>
        /// Shift the keyboard page according selected page's shift key command arguments.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        Shift = 9131,
        #endregion

        /// <summary>
        /// Perform the local biometric device activity and then invoke the scan complete command (DeviceCommand.OpsCycled)
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        [OpsCommandNonReentrant]
        [OpsCommandUsesDataField("")]
        FingerPrintReaderCommand = 9132,

        /// <summary>
        /// Internal for grid change events
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DataGridRowSelected = 9133,

        /// <summary>
        /// Internal for grid change events
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DataGridCellSelected = 9134,

        /// <summary>
        /// Internal for grid change events
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        DataGridChanged = 9135,

        #region Click Counter

        /// <summary>
        /// increment all click counts
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        IncrementClickCount = 9136,

        /// <summary>
        /// reset clicker commands to zero on this count
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        ResetClickCount = 9137,
        #endregion

        
        /// <summary>
        /// Internal used to navigate on home screen
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal, RequiredField.Number | RequiredField.Arguments, AllowedField.None)]
        [OpsCommandNotUserConfigurable]
        NavigationItemSelected = 9138,

        #region cash deposit

        /// <summary>
        /// Refund a prompted deposit on the guest check
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        RefundDeposit = 9139,

        /// <summary>
        /// Print a receipt for a prompted deposit
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        PrintDeposit = 9140,
        #endregion

        /// <summary>
        /// Reloads that database from the server (no prompt).
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        ReloadDatabaseNoPrompt = 9141,

        /// <summary>
        /// Refreshes the database from the server (no prompt).
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        RefreshDatabaseLiveNoPrompt = 9142,

        /// <summary>
        /// Notify Ops that the KDS controller status is auto activated
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        KdsControllerAutoActivated = 9143,

        /// <summary>
        /// Refresh workload and update the Esm.
        /// </summary>
        [InternalOpsCommandType(), OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        UpdateEmployeeWorkload = 9144,

        /// <summary>
        /// Generates an exception for testing.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        GenerateException = 9145,

        /// <summary>
        /// Edit the currently signed in employee.
        /// Uses -value argument which corresponds to the TransGroupId in class EditEmployeeDataCommand.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        EditEmployee = 9146,

        /// <summary>
        /// Edit the tip total.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        EditTipTotal = 9147,

        /// <summary>
        /// Refresh the Mhub token
        /// </summary>
        [OpsCommandAttribute(CommandCategory.NonCheckOperations)]
        Hub = 9148,

        /// <summary>
        /// Suspends Engage Server.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        SuspendEngage = 9149,

        /// <summary>
        /// Add Delivery Employee view.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        AddDeliveryEmployee = 9150,

        /// <summary>
        /// Remove delivery Employee from list.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        RemoveDeliveryEmployee = 9151,

        /// <summary>
        /// launches DTO keyboard command with a given field for text manipulation.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOKeyboard = 9152,

        /// <summary>
        /// Clears guest data
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOClearGuestData = 9153,

        /// <summary>
        /// Check Selection changed for check container
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOCheckSelectionChanged = 9154,

        /// <summary>
        /// Check Selection for delivery screen is changed
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTODeliveryCheckSelected = 9155,

        /// <summary>
        /// Runs configured op command based on ShowEtpn setting
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOPickupPay = 9156,

        /// <summary>
        /// updates the order status manually
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        UpdateOrderStatus = 9157,

        /// <summary>
        /// Clear the order note in tab
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOOrderNotesTabClear = 9158,

        /// <summary>
        /// Cancel the operation and return back to the original state
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOOrderNotesTabCancel = 9159,

        /// <summary>
        /// Saves order note value
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOOrderNotesTabSave = 9160,

        /// <summary>
        /// clears guest info text field value
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOGuestInfoTabClear = 9161,

        /// <summary>
        /// Discard changes to text fields
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOGuestInfoTabCancel = 9162,

        /// <summary>
        /// Save value in text fields
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOGuestInfoTabSave = 9163,

        /// <summary>
        /// Clears delivery info value
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTODeliveryInfoTabClear = 9164,

        /// <summary>
        /// Discards any changes in text field values
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTODeliveryInfoTabCancel = 9165,

        /// <summary>
        /// Saves values in the text fields
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTODeliveryInfoTabSave = 9166,

        /// <summary>
        /// launches locate delivery driver dialog
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOLocateDeliveryDriver = 9167,

        /// <summary>
        /// Sets the intended payment method to selected value e.g Cash, Credit
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        IntendedPaymentMethod = 9168,

        /// <summary>
        /// confirm order dialog
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        ConfirmOrder = 9169,

        /// <summary>
        /// Apply order filter
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandUsesArgumentsField("Alphanumeric search string")]
        DTOApplyCheckFilter = 9170,

        /// <summary>
        /// Remove check filter
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOClearCheckFilter = 9171,

        /// <summary>
        /// Processes the order info changes for dto
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNonReentrant]
        ProcessDTOOrderInfoChange = 9172,
        
        /// <summary>
        /// Decide and Move to the appropriate / next page
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTONextPage = 9173,

        /// <summary>
        /// Quote time
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        RefreshQuote = 9174,

        /// <summary>
        /// Updates guest information to check
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOUpdateCustomerData = 9175,

        /// <summary>
        /// Updates order notes to the check
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOUpdateOrderInfoData = 9176,

        /// <summary>
        /// Checks order notes string length against the configured max length
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOOrderNotesLengthCheck = 9177,

        /// <summary>
        /// Pays the order and moves it to OP_STATUS_AVAILABLE status
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        PayAndPreConfirmOrder = 9178,

        /// <summary>
        /// Apply order filter
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandUsesArgumentsField("Alphanumeric search string")]
        DTOApplyDeliveryCheckFilter = 9179,

        /// <summary>
        /// Remove check filter
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOClearDeliveryCheckFilter = 9180,

        /// <summary>
        /// Apply courier filter
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandUsesArgumentsField("Courier Filter String")]
        DTOApplyCourierFilter = 9181,
        
        /// <summary>
        /// Update the order status on multiple orders manually
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        UpdateMultipleDeliveryOrderStatus = 9182,

        /// <summary>
        /// Assign a delivery employee to multiple orders
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        AssignMultipleDeliveryEmployee = 9183,

        /// <summary>
        /// Handles the quote screen to decide which screen to show based on selected subtotal button.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        DTOOrderQuoteShown = 9184,

        #region 2.5.0 End of range
        /// <summary>
        /// End of range Ops Command
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        Stop = 9999,
        #endregion
        #region Old commands with out enough documentation
        /// <summary>
        /// Select printers for which printer function keys are active
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Print)]
        [OpsLegacyFunctionKeyCode]
        SelectPrinters = 381,

        /// <summary>
        /// Internal command used to call the check details box
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsLegacyFunctionKeyCode]
        DisplayCheckDetail = 380,
        /// <summary>
        /// 0x017E is 382. It sits next to SelectPrinters (381) and DisplayCheckDetail (380) in this
        /// legacy block. Because it is given in hex, any new command near 380 must be checked
        /// against it to avoid a clash.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.NonCheckOperations)]
        UpdateDatabase = 0x017E,
        /// <summary>
        /// 0x017F is 383. Unlike UpdateDatabase beside it, this command requires an arguments value
        /// and allows no other field.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.NonCheckOperations, RequiredField.Arguments, AllowedField.None)]
        VisualState = 0x017F,

        /// <summary>
        /// Internal use only
        /// Prompts for a page number to jump to
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        NextPagePrompt = 0x180,
        /// <summary>
        /// 0x181 is 385, which follows NextPagePrompt (0x180 = 384). It carries
        /// OpsLegacyFunctionKeyCode, so it can be bound as a legacy function key like SplitCheck
        /// (557). Its value must stay distinct from the hex values 0x182 to 0x18E declared after
        /// it.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.CheckOperations)]
        [OpsLegacyFunctionKeyCode]
        SplitCheckBySeat = 0x181,
        /// <summary>
        /// 0x182 is 386. This is the first of four internal, non-configurable commands in the GMS
        /// group, which take the consecutive values 386 to 389.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        GMSAltMaximumCovers = 0x182,
        /// <summary>
        /// 0x183 is 387. It is internal and not user configurable, and it pairs with
        /// GMSAltMaximumCovers (386) just above.
        /// </summary>
        [InternalOpsCommandType(), OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        GMSAltMaximumCoversClear = 0x183,
        /// <summary>
        /// 0x184 is 388. It is internal and not user configurable.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        GMSCurrentCoverCount = 0x184,
        /// <summary>
        /// 0x185 is 389 and the last of the GMS group. The next value, 0x186 (390), belongs to
        /// AutofireCheck.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        GMSSeatedGuestCount = 0x185,

        /// <summary>
        /// Prompts for text to be used for searching for an order in the check list
        /// </summary>
        [OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
        [OpsLegacyFunctionKeyCode]
        [OpsCommandUsesDataField(""), NotSupportedForSmallScreens]
        AutofireCheck = 0x186,
        /// <summary>
        /// 0x272 is 626, one past BarcodeEntry (625). It declares no required or allowed fields.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Transaction)]
        RefillAuto = 0x272,
        /// <summary>
        /// 0x273 is 627, directly after RefillAuto. SetCurrentPagePanelEvent takes the next value,
        /// 0x274 (628).
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Transaction)]
        RefillInteractive = 0x273,

        /// <summary>
        /// Internal command for local pages. 
        /// This command sets an internal value so that the user knows what button will be acted on internally.
        /// Special case buttons 3 and 5.  Events for 3 and 5 are rerouted through ops.  #9028 and #9029.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        SetCurrentPagePanelEvent = 0x274,

        /// <summary>
        /// Uncombos all the selected items in a combo meal.
        /// Requires that the user selects an ordered entry to be applicable.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.ComboMeals)]
        UnComboAll = 0x187,

        /// <summary>
        /// Create new party member 
        /// </summary>
        [OpsCommandAttribute(CommandCategory.CheckBeginPickup), NotSupportedForSmallScreens]
        CreateTeamMember = 0x188,

        /// <summary>
        /// Begin new check with support for team service.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
        [OpsLegacyFunctionKeyCode]
        [OpsCommandUsesDataField("")]
        BeginTeamCheck = 0x189,

        /// <summary>
        /// Leaves the team, and the team goes home.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.CheckBeginPickup), NotSupportedForSmallScreens]
        RemoveTeamFromOpenCheck = 0x18A,

        /// <summary>
        /// Lists the guest names of everyone connected
        /// to the open check
        /// </summary>
        [OpsCommandAttribute(CommandCategory.CheckBeginPickup), NotSupportedForSmallScreens]
        ShowTeamCheckInfo = 0x18B,
        /// <summary>
        /// 0x18E is 398. This fills the slot just below BeginPartyCheck (0x18F = 399), after
        /// ShowTeamCheckInfo (0x18B = 395); 0x18C and 0x18D are unused in this list. It declares no
        /// fields and no legacy key code.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.CheckOperations)]
        UpdateOpenCheckSLU = 0x18E,
        #endregion
        #region Deprecated Commands
        /// <summary>
        /// Launches a dialog to open till.
        /// This command has been depricated, use the new Till Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        CloseTill = 0x03B7,

        /// <summary>
        /// Assigns a till to a cash drawer.
        /// This command has been depricated, use the new Till Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AssignTillToCashDrawer = 0x03B8,

        /// <summary>
        /// Assigns one or more operators to a till.
        /// This command has been depricated, use the new Till Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AssignUserToTill = 0x03BA,

        /// <summary>
        /// Removes a till for a cash drawer.
        /// This command has been depricated, use the new Till Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        RemoveTillFromCashDrawer = 0x03BB,

        /// <summary>
        /// Adjust the selected till counting period starting amount
        /// This command has been depricated, use the new Till Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustTillStartAmount = 0x03BD,

        /// <summary>
        /// Launch the Count Till wizard to count the till's deposit, or declare the till empty.
        /// This command has been depricated, use the new Till Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        CountTill = 0x03BE,

        /// <summary>
        /// Launch the Count Safe wizard to count the safe's deposit.
        /// This command has been depricated, use the new Till Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        CountSafe = 0x03BF,

        /// <summary>
        /// Removes all users from the till session.
        /// This command has been depricated, use the new Till Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        UnassignUsersFromTill = 0x03C0,

        /// <summary>
        /// Transfer from Petty Cash to Safe.
        /// This command has been depricated, use PettyCashTransferFromSource.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromPettyCashToSafe = 0x03C1,

        /// <summary>
        /// Transfer from Safe to Petty Cash.
        /// This command has been depricated, use PettyCashTransferFromSource.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromSafeToPettyCash = 0x03C2,

        /// <summary>
        /// Activates a safe which has been deactivated.
        /// This command has been depricated, use SafeActivate.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        ActivateSafe = 0x03C3,

        /// <summary>
        /// Activates a petty cash which has been deactivated.
        /// This command has been depricated, use PettyCashActivate.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        ActivatePettyCash = 0x03C4,

        /// <summary>
        /// Transfer from Safe to another Safe.
        /// This command has been depricated, use SafeTransferFromSource.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromSafeToSafe = 0x03C5,

        /// <summary>
        /// Deactivates a safe.
        /// This command has been depricated, use SafeDeactivate.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DeactivateSafe = 0x03C6,

        /// <summary>
        /// Deactivates a petty cash.
        /// This command has been depricated, use PettyCashDeactivate.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DeactivatePettyCash = 0x03C7,

        /// <summary>
        /// Launches the PAY IN SAFE dialog box.
        /// This command has been depricated, use SafePayIn.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        PayInSafe = 0x03C8,

        /// <summary>
        /// Launches the PAY OUT SAFE dialog box.
        /// This command has been depricated, use SafePayOut.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        PayOutSafe = 0x03C9,

        /// <summary>
        /// Launches the PAY IN PETTY CASH dialog box.
        /// This command has been depricated, use PettyCashPayIn.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        PayInPettyCash = 0x03CA,

        /// <summary>
        /// Launches the PAY OUT PETTY CASH dialog box.
        /// This command has been depricated, use PettyCashPayOut.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        PayOutPettyCash = 0x03CB,

        /// <summary>
        /// Open the bank deposit for deposit amount adjustment.
        /// This command has been depricated, use the new Bank Deposit Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        OpenBankDeposit = 0x03CC,

        /// <summary>
        /// Accounts for bank deposit discrepancy.
        /// This command has been depricated, use the new Bank Deposit Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        ReconcileBankDeposit = 0x03CD,

        /// <summary>
        /// Internal use only, prompts for the amount of currency in the 'argument' till
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustTillCount = 0x03CE,

        /// <summary>
        /// Internal use only, prompts for the amount of currency in the 'argument' safe
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustSafeCount = 0x03CF,

        /// <summary>
        /// Transfers funds from Safe to Till.
        /// This command has been depricated, use TillTransferFromSource.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future)]
        TransferFromSafe = 0x03D0,

        /// <summary>
        /// Transfers funds from Safe to Till.
        /// This command has been depricated, use TillTransferFromSource.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromSafeToTill = 0x03D1,

        /// <summary>
        /// Transfers funds from Bank Deposit to Safe.
        /// This command has been depricated, use the new Bank Deposit commands and TransferFromBankDepositToSafeCommand instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromBankDepositToSafe = 0x03D2,

		/// <summary>
		/// Launch the quick start wizard for the till.
		/// This command has been depricated, use the new Till Container commands instead.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        QuickStartTill = 0x03D3,

        /// <summary>
        /// Remove surplus till funds.
        /// This command has been depricated, use TillCashPull instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        CashPull = 0x03D4,

		/// <summary>
		/// Launch the Pay In Till wizard for the guest check.
		/// This command has been depricated, use the new Till Container commands instead.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        [OpsCommandNotUserConfigurable]
        PayInTill = 0x03D5,

		/// <summary>
		/// Launch the Pay out Till wizard for the guest check.
		/// This command has been depricated, use the new Till Container commands instead.
		/// </summary>
		[OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        [OpsCommandNotUserConfigurable]
        PayOutTill = 0x03D6,

        /// <summary>
        /// Get change order till.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        ChangeOrderRequest = 0x03D7,

        /// <summary>
        /// Transfers funds from Bank Deposit to Bank Deposit.
        /// This command has been depricated, use the new Bank Deposit commands and TransferFromBankDepositToBankDepositCommand instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferBetweenBankDeposits = 0x03D8,

        /// <summary>
        /// Launches the ConsolidateServerBank dialog box
        /// This command has been depricated, use ConsolidateServerBanksCommand instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        ConsolidateServerBanks = 0x03D9,

        /// <summary>
        /// Transfers funds from Bank Deposit to Till.
        /// This command has been depricated, use the new Bank Deposit commands and TransferFromBankDepositToTillCommand instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromBankDepositToTill = 0x03DA,

        /// <summary>
        /// Pay the selected amount from till to safe.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AddToSafe = 0x03DB,

        /// <summary>
        /// Remove the selected amount from safe to till.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        RemoveFromSafe = 0x03DC,

        /// <summary>
        /// Transfers funds from Till to Safe.
        /// This command has been depricated, use TillTransferFromSource.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future)]
        TransferFromTill = 0x03DD,

        /// <summary>
        /// Adjust Transfer or 'AdjustCashInDeposit' old terminology.
        /// This command has been depricated, use the new Bank Deposit Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustCashDeposit = 0x03DE,

        /// <summary>
        /// Deposit funds into a till.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DepositTillFunds = 0x03DF,

        /// <summary>
        /// Deposit funds into a safe.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DepositSafeFunds = 0x03E0,

        /// <summary>
        /// Dialog to view receptacle status.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        ViewReceptacleStatus = 0x03E1,

        /// <summary>
        /// Launches the till to till transfer. Only enabled in till to till tranfser is configured and enabled.
        /// This command has been depricated, use TillTransferToCommand instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromTillToTill = 0x03E2,

        /// <summary>
        /// Launch the dialog for safe to safe tranfer
        /// This command has been depricated, use SafeTransferToCommand instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromTillToSafe = 0x03E3,

        /// <summary>
        /// Adjust Bank Deposit start
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustBankDepositReference = 0x03E4,

        /// <summary>
        /// Open the ServerBank.
        /// This command has been depricated, use the new Server Bank Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        OpenServerBank = 0x03E5,

        /// <summary>
        /// cose the ServerBank transfer
        /// This command has been depricated, use the new Server Bank Container commands instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        CloseServerBank = 0x03E6,       
        
        /// <summary>
        /// Internal use only, prompts for the amount of currency in the 'argument' ServerBank
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustTillCountSheet = 0x03E7,

        /// <summary>
        /// Internal use only, prompts for the amount of currency in the 'argument' ServerBank
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustSafeCountSheet = 0x03E8,

        /// <summary>
        /// Count ServerBank.
        /// This command has been depricated, use the new Server Bank Container commands instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        CountServerBank = 0x03EB,

        /// <summary>
        /// Remove surplus ServerBank funds
        /// This command has been depricated, use ServerBankCashPull instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        CashPullServerBank = 0x03EC,

        /// <summary>
        /// Internal use only, prompts for the amount of currency in the 'argument' ServerBank
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustServerBankCountSheet = 0x03ED,

        /// <summary>
        /// DepositServerBankFundEx
        /// This command has been depricated, use ServerBankPayIn or ServerBankTransferFromSource instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DepositServerBankFunds = 0x03EE,

        /// <summary>
        /// TransferFromServerBankToSafe
        /// This command has been depricated, use ServerBankTransferTo instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromServerBankToSafe = 0x03EF,

        /// <summary>
        /// TransferFromServerBankToTill
        /// This command has been depricated, use ServerBankTransferTo,  TillTransferFromSource or ChangeOrderRequest instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromServerBankToTill = 0x03F0,

        /// <summary>
        /// TransferFromServerBankToServerBank
        /// This command has been depricated, use the new Server Bank Container commands instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromServerBankToServerBank = 0x03F1,

        /// <summary>
        /// TransferFromSafeToServerBank
        /// This command has been depricated, use the new Server Bank Container commands instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromSafeToServerBank = 0x03F3,

        /// <summary>
        /// TransferFromTillToServerBank
        /// This command has been depricated, use the new Server Bank Container commands instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromTillToServerBank = 0x03F4,

        /// <summary>
        /// TransferFromBankDepositToServerBank
        /// This command has been depricated, use the new Server Bank Container commands instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromBankDepositToServerBank = 0x03F5,

        /// <summary>
        /// AdjustServerBankStartAmount
        /// This command has been depricated, use the new Server Bank Container commands instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustServerBankStartAmount = 0x03F6,

        /// <summary>
        /// Launches the PAY IN ServerBank dialog box
        /// This command has been depricated, use ServerBankPayIn instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        PayInServerBank = 0x03F7,

        /// <summary>
        /// PayOutServerBank
        /// This command has been depricated, use ServerBankPayOut instead.
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        PayOutServerBank = 0x03F8,

        /// <summary>
        /// Internal use only, prompts for the amount of currency in the 'argument' ServerBank
        /// </summary>
         [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustServerBankCount = 0x03F9,

        /// <summary>
        /// Reopen a closed Till Session
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        ReopenTillSession = 0x03FA,

        /// <summary>
        /// Reopen a closed ServerBank Session
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        ReopenServerBankSession = 0x03FB,

        /// <summary>
        /// TillAllowAllUsers.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future)]
        TillAllowAllUsers = 0x03FC,

        /// <summary>
        /// Internal use only, prompts for the amount of currency in the 'argument' PettyCash
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustPettyCashCount = 0x03FD,                          

        /// <summary>
        /// Count PettyCash.
        /// This command has been depricated, use PettyCashCount instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        CountPettyCashSession = 0x03FE,

        /// <summary>
        /// Adjust the amount of currency in the PettyCash
        /// This command has been depricated, use PettyCashAdjustCount instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustPettyCashCountSheet = 0x03FF,

        /// <summary>
        /// Transfers funds from Petty Cash to Petty Cash.
        /// This command has been depricated, use PettyCashTransferFromSource and PettyCashTransferToCommand instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferBetweenPettyCash = 0x0400,

        /// <summary>
        /// Transfers funds from Petty Cash to Till.
        /// This command has been depricated.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromPettyCashToTill = 0x0401,

        /// <summary>
        /// Launch the dialog box for cross transfer from Petty Cash to ServerBank
        /// This command has been depricated, use PettyCashTransferFromSource and ServerBankTransferTo instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromPettyCashToServerBank = 0x0402,

        /// <summary>
        /// Transfers funds from Till to Petty Cash.
        /// This command has been depricated, use TillTransferFromSource and PettyCashTransferTo instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromTillToPettyCash = 0x0403,

        /// <summary>
        /// Transfers funds from Single ServerBank to Petty Cash.
        /// This command has been depricated, use ServerBankTransferFromSource and PettyCashTransferTo instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromServerBankToPettyCash = 0x0404,

        /// <summary>
        /// DepositPettyCashFundEx.
        /// This command has been depricated, use PettyCashPayIn.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DepositPettyCashFunds = 0x0405,

        /// <summary>
        /// Transfers funds from Bank Deposit to PettyCash.
        /// This command has been depricated, use the new Bank Deposit commands and TransferFromBankDepositToPettyCashCommand instead.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        TransferFromBankDepositToPettyCash = 0x0406,

        /// <summary>
        /// Launches the confirm Change Order Reconcile dialog.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        ReconcileChangeOrder = 0x0407,

        /// <summary>
        /// Deposit funds into the tills selected on the cash management dashboard.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DepositMultipleTillFunds = 0x0408,

        /// <summary>
        /// Deposit the funds of the tills selected on the cash management dashboard and close them.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DepositTillFundsAndClose = 0x0409,

        /// <summary>
        /// Show the detail of the tills selected on the cash management dashboard.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DisplayMultipleTillDetail = 0x040A,

        /// <summary>
        /// Deposit funds into the server banks selected on the cash management dashboard.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DepositMultipleServerBankFunds = 0x040B,

        /// <summary>
        /// Show the detail of the server banks selected on the cash management dashboard.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DisplayMultipleServerBankDetail = 0x040C,

        /// <summary>
        /// Adjust the amount of the bank deposit selected on the cash management dashboard.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        AdjustBankDepositAmount = 0x040D,

        /// <summary>
        /// Show the detail of the bank deposits selected on the cash management dashboard.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        DisplayMultipleBankDepositDetail = 0x040E,

        /// <summary>
        /// Shows the cash management dashboard: the receptacles of the revenue center and their balances.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.IntegratedCashManagement)]
        CashManagementDashboard = 0x040F,

        /// <summary>
        /// Notify OPS that an event has been requested to start
        /// </summary>
        [OpsCommandAttribute(CommandCategory.EventManagement, RequiredField.None, AllowedField.Number)]
        [OpsCommandUsesNumberField("The id number of the event to start")]
        EventStartCmd = 1200 + 50,

        /// <summary>
        /// Notify OPS that an event has been requested to end 
        /// </summary>
        [OpsCommandAttribute(CommandCategory.EventManagement, RequiredField.None, AllowedField.Number)]
        [OpsCommandUsesNumberField("The id number of the event to end")]
        EventEndCmd = 1200 + 51,

        /// <summary>
        /// Notify OPS that an event is going to be selected by user
        /// </summary>
        [OpsCommandAttribute(CommandCategory.EventManagement, RequiredField.None, AllowedField.Number)]
        [OpsCommandUsesNumberField("The id number of the event-definition-detail to select; Use -1 to deselect current event")]
        EventSelectCmd = 1200 + 52,

        /// <summary>
        /// Calls on OPS to open a settle order (GC id) check based off of
        /// what was specified in the GC_ID dialog.  Will close all dialogs opened prior to it.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.CheckBeginPickup)]
        [OpsLegacyFunctionKeyCode]
        [OpsCommandUsesDataField("")]
        BeginCheckWithoutEvent = 1253,

        /// <summary>
        /// Change the default printer destination
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Print)]
        ChangeDefaultPrinterDestination = 1254,

        /// <summary>
        /// Perform an nlu item order by number
        /// </summary>
        [OpsCommandAttribute(CommandCategory.NLU, RequiredField.Arguments, AllowedField.Arguments)]
        [OpsLegacyFunctionKeyCode]
        OrderMenuItemByNLU = 1304,

        /// <summary>
        /// Add item to selected seat filter.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.GuestsSeats)]
        [OpsLegacyFunctionKeyCode]
        AddToSeatFilter = 1306,

        /// <summary>
        /// Remove item from selected seat filter.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.GuestsSeats)]
        [OpsLegacyFunctionKeyCode]
        RemoveFromSeatFilter = 1307,

        /// <summary>
        /// Remove all items from filter.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.GuestsSeats)]
        [OpsLegacyFunctionKeyCode]
        ClearSeatFilter = 1308,

        /// <summary>
        /// Assign delivery employee for the delivery
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future)]
        AssignDeliveryEmployee = 1309,

        /// <summary>
        /// Change quote time while order being placed
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future)]
        DeliveryQuoteTimeOverride = 1310,

        /// <summary>
        /// Launch special check begin prompt to check if data exists for the workstation and program it
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future, RequiredField.Number, AllowedField.None, "OrderType")]
        [OpsCommandUsesNumberField("The order type number")]
        [OpsCommandUsesArgumentsField("DTO order type index")]
        BeginCheckByOrderType = 1311,   

        /// <summary>
        /// Override quote time
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future)]
        CheckQuoteTimeOverride = 1313,

        /// <summary>
        /// Check employee availability
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future)]
        DeliveryEmployeeAvailability = 1314,

        /// <summary>
        /// Change time for pickup or delivery
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future)]
        ChangePickupOrDeliveryDateTime = 1315,

        /// <summary>
        /// Dialog to reprint chit based on tracker no
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future)]
        ReprintChit = 1316,

        /// <summary>
        /// Check self availablility for delivery
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future)]
        EmployeeSelfAvailability = 1317,

        /// <summary>
        /// Check if store employee has arrived for Pickup. 
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        PickupPersonArrival = 1318,

        /// <summary>
        /// Override daily quote time
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Future)]
        DailyQuoteTimeOverride = 1319,

        /// <summary>
        /// Removes the courier service.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        RemoveCourier = 1320,

        /// <summary>
        /// Changes order status to FAILED_PRINT if KDS device didnt acknowledge receipt
        /// </summary>
        [OpsCommandAttribute(CommandCategory.OrderDevice)]
        ShowChecksFailedToPrintOnOrderDevice = 1321,

        /// <summary>
        /// Value 1322 pairs with ShowChecksFailedToPrintOnOrderDevice (1321). That command is in
        /// the OrderDevice category and can be configured, whereas this item-level variant is
        /// internal and marked OpsCommandNotUserConfigurable, so it cannot be placed on a user
        /// button.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandNotUserConfigurable]
        ShowCheckItemsFailedToPrintOnOrderDevice = 1322,

        /// <summary>
        /// Internal command indicating that a check that was manually moved
        /// because it was not taken offline properly, should be reopened.
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal, RequiredField.None, AllowedField.Arguments)]
        AdjustClosedCheckByGuid = 1323,

        /// <summary>
        /// Internal command indicating a closed check should be viewed soley 
        /// (no printing no nothing)
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal, RequiredField.None, AllowedField.Arguments)]
        ViewCheckByGuid = 1324,

        /// <summary>
        /// launches view courier dialog
        /// </summary>
        [OpsCommandAttribute(CommandCategory.Internal)]
        [OpsCommandUsesArgumentsField("Courier Name string")]
        DTOViewCourierDialog = 1325,

        /// <summary>
        /// Perform an nlu item orders by number
        /// </summary>
        [OpsCommandAttribute(CommandCategory.NLU, RequiredField.Arguments, AllowedField.Arguments)]
        [OpsLegacyFunctionKeyCode]
        OrderMenuItemsByNLU = 1326,

        /// <summary>
        /// Add item to selected employee selected dialog box
        /// </summary>
        [OpsCommandAttribute(CommandCategory.PageControl)]
        AddItem = 1327,
        #endregion
    }
}
