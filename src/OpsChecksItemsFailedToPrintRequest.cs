/*
 * Backs a dialog that lists the unprinted items of one check, held in ItemsList, and lets the user
 * acknowledge them one at a time. The constructor builds the translatable title and column
 * headers, and the string properties resolve them in LanguageId on each read. SetTitle can later
 * swap in a title that carries the check number. ProcessCommand handles OK, Cancel and Delete. On
 * Delete it re-reads the failed-print data and closes the dialog once the check has no alerts
 * left.
 */
using System;
using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;


namespace Elmetor.Ops
{
	/// <summary>
	/// Dialog request listing the items of a check that failed to print.
	/// Derived from OpsRequest.
	/// </summary>
	public class OpsChecksItemsFailedToPrintRequest : OpsRequest, ICommandProcessor
	{
		# region data 
		public bool DialogResult;
		private FailedOrderDevicePrintData _ItemsList;
		private TranslatedText _TranslatedText;
		private ITranslatableString _DialogTitle;
		private ITranslatableString _QuantityHeader;
		private ITranslatableString _ItemNameHeader;
		private ITranslatableString _OrderDeviceHeader;
		private ITranslatableString _CheckHoldItemHeader;
		
		# endregion

        #region Constructor/Initializer
		public OpsChecksItemsFailedToPrintRequest(TranslatedText tt)
        {
            RequestType = OpsRequestType.CheckConfirmation;
			ResourceName = "CheckItemsFailedToPrintDialog";
			TemplateName = "Request.CheckItemsFailedToPrintDialog";

			_TranslatedText = tt;
			InitTranslatableContent();
        }

		/// <summary>
		/// Acts only when translated text was supplied. The title becomes the resolve-items prefix
		/// formatted with checkNumber, which is wrapped as fixed, untranslated text.
		/// </summary>
		public void SetTitle(Enum title, string checkNumber)
		{
			if (_TranslatedText != null)
			{
				ITranslatableString prefix = new TransTextString(OpsText.ETitlesIds.ResolveItemsForTitleId, _TranslatedText);
				Object[] arguments = { new FixedString(checkNumber) };
				_DialogTitle = new TranslatableFormatter(prefix, arguments);
			}
		}
        #endregion

		#region Properties
		public IAlertItemData SelectedItem { get; set; }
		#endregion

		#region Command Processor
		void ICommandProcessor.Initialize()
		{
			
		}

		void ICommandProcessor.Shutdown()
		{
			
		}

		CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
		{
			// DialogResult starts true, so commands passed on to HandleCommonCommands leave it
			// true. Only Cancel sets it false and returns Cancelled.
			DialogResult = true;
			CommandResult retCode = CommandResult.Success;

		    if (command.Command == OpsCommandType.DialogOk)
		    {
		        DialogResult = true;
		        OpsContext.CloseCurrentRequest();
		    }
		    else if (command.Command == OpsCommandType.DialogCancel)
		    {
		        DialogResult = false;
		        retCode = CommandResult.Cancelled;
		        OpsContext.CloseCurrentRequest();
		    }
		    else if (command.Command == OpsCommandType.DialogDelete)
		    {
		        // Acknowledges just the selected alert and clears the selection, so a second
		        // Delete without a new selection only refreshes the list.
		        if (SelectedItem != null)
		        {
		            OpsContext.AlertContext.AcknowledgeAlert(SelectedItem);
		            SelectedItem = null;
		        }
		        // Re-reads all failed-print checks and replaces ItemsList with the entry whose
		        // CheckNumber matches the current one. If that check is gone, Find yields null and
		        // the next test closes the dialog.
		        var tempList = ShowChecksFailedToPrintOnOrderDevice.GetData(OpsContext.OpsProcessor);
		        if (tempList != null && ItemsList != null)
		            ItemsList = tempList.Find(x => x.CheckNumber == ItemsList.CheckNumber);

		        if (ItemsList == null || ItemsList.AlertDataList == null || ItemsList.AlertDataList.Count <= 0)
		            OpsContext.CloseCurrentRequest();
		    }
		    else
		    {
		        HandleCommonCommands(command);
		    }

		    return retCode;
		}
		#endregion
		
		#region Properties
		public FailedOrderDevicePrintData ItemsList
		{
			get { return _ItemsList; }
			set
			{
				if (_ItemsList != value)
				{
					_ItemsList = value;
				}
				// The change notification is raised even when the same reference is assigned, so
				// the Delete refresh always makes bindings re-read the items.
				OnPropertyChanged("ItemsList");
			}
		}
		#endregion
		
		#region DataStore
		private void InitTranslatableContent()
		{
			_DialogTitle = new TransTextString(OpsText.ETitlesIds.ResolveItemsForTitleId, _TranslatedText);
			_QuantityHeader = new TransTextString( OpsText.ECheckItemsFailedToPrintDialogHeaderIds.QuantityHeader, _TranslatedText );
			_ItemNameHeader = new TransTextString( OpsText.ECheckItemsFailedToPrintDialogHeaderIds.ItemNameHeader, _TranslatedText );
			_OrderDeviceHeader = new TransTextString( OpsText.ECheckItemsFailedToPrintDialogHeaderIds.OrderDeviceHeader, _TranslatedText );
			_CheckHoldItemHeader = new TransTextString(OpsText.ECheckItemsFailedToPrintDialogHeaderIds.CheckHoldItemHeader, _TranslatedText);
		}

		public string Title
		{
			get
			{
				return (_DialogTitle.GetString(LanguageId));
			}
		}
		public string QuantityHeader
		{
			get
			{
				return (_QuantityHeader.GetString(LanguageId));
			}
		}
		public string ItemNameHeader
		{
			get
			{
				return (_ItemNameHeader.GetString(LanguageId));
			}
		}
		public string OrderDeviceHeader
		{
			get
			{
				return (_OrderDeviceHeader.GetString(LanguageId));
			}
		}
		#endregion
    }
}
