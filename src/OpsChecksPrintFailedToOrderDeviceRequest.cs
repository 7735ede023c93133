/*
 * Backs a dialog listing every check with an order-device print failure, held in CheckList as one
 * FailedOrderDevicePrintData per check. The constructor chooses the handheld or standard resource
 * and header texts from OpsProcessor.IsHandheldStatic, and the header properties resolve them in
 * LanguageId on each read. ProcessCommand closes on Cancel, and closes on OK only once a check is
 * selected. On Delete it acknowledges all alerts of the selected check, reloads the list and
 * closes when nothing remains.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Text;


namespace Elmetor.Ops
{
	/// <summary>
	/// Dialog request listing the checks that failed to print on an order device.
	/// Derived from OpsRequest.
	/// </summary>
	public class OpsChecksPrintFailedToOrderDeviceRequest : OpsRequest, ICommandProcessor
	{
		# region data 
		public bool DialogResult;
		public String SortColumn;
		public System.ComponentModel.ListSortDirection SortDirection;

        private OpsSortEventParameters sortInfo;

		private List<FailedOrderDevicePrintData> _CheckList;
		private TranslatedText _TranslatedText;
		private ITranslatableString _DialogTitle;
		private ITranslatableString _CheckNumberHeader;
		private ITranslatableString _CheckNameHeader;
		private ITranslatableString _PrintTimeHeader;
		private ITranslatableString _EmployeeHeader;
		private ITranslatableString _OrderDevicesHeader;
		# endregion

        #region Constructor/Initializer
		public OpsChecksPrintFailedToOrderDeviceRequest(TranslatedText tt)
        {
            RequestType = OpsRequestType.ChecksFailedToPrintOnOrderDeviceDialog;
			ResourceName = "ChecksFailedToPrintOnOrderDeviceDialog";
			// Handhelds get their own dialog resource, and InitTranslatableContent makes the
			// matching switch for the check number header.
			if (OpsProcessor.IsHandheldStatic)
                ResourceName = "HHTDialogs.HHTCheckDialog";
			TemplateName = "Request.ChecksPrintFailedToOrderDevice";
			// CheckList reads as an empty list, not null, until a caller assigns it.
			_CheckList = new List<FailedOrderDevicePrintData>();

			_TranslatedText = tt;
			InitTranslatableContent();
        }
        #endregion

		#region properties
		public string Title
		{
			get
			{
				return (_DialogTitle.GetString(LanguageId));
			}
		}
		public string CheckNumberHeader
		{
			get
			{
				return (_CheckNumberHeader.GetString(LanguageId));
			}
		}
		public string CheckNameHeader
		{
			get
			{
				return (_CheckNameHeader.GetString(LanguageId));
			}
		}
		public string PrintTimeHeader
		{
			get
			{
				return (_PrintTimeHeader.GetString(LanguageId));
			}
		}
		public string EmployeeHeader
		{
			get
			{
				return (_EmployeeHeader.GetString(LanguageId));
			}
		}
		public string OrderDevicesHeader
		{
			get
			{
				return (_OrderDevicesHeader.GetString(LanguageId));
			}
		}
		
		public List<FailedOrderDevicePrintData> CheckList
		{
			get { return _CheckList; }
			set
			{
				if (_CheckList != value)
				{
					_CheckList = value;
				}
				// The notification fires on every assignment, including the same list, so the
				// Delete reload always refreshes the grid.
				OnPropertyChanged("CheckList");
			}
		}

		/// <summary>
		/// Gets or sets the SelectedCheck value
		/// </summary>
		public FailedOrderDevicePrintData SelectedCheck
		{ get; set; }

		/// <summary>
		/// Gets or sets the ReadCheckParams value
		/// </summary>
		public ReadCheckParameters ReadCheckParams
		{ get; set; }
		#endregion

		#region ICommandProcessor Members
		// Our ICommandProcessor member functions
		void ICommandProcessor.Initialize()
		{
		}
		void ICommandProcessor.Shutdown()
		{
		}
		CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
		{
			// DialogResult is reset to true on every command. Cancel is the only branch that makes
			// it false and returns Cancelled.
			DialogResult = true;
			CommandResult retCode = CommandResult.Success;

			if (command.Command == OpsCommandType.DialogCancel)
			{
				DialogResult = false;
				retCode = CommandResult.Cancelled;
				CloseCurrentRequest();
			}
            else if (command.Command == OpsCommandType.DialogOk)
			{
                // With no check selected, OK leaves the dialog open and still returns Success.
                if (SelectedCheck != null)
                {
                    CloseCurrentRequest();
                }
			}
            else if (command.Command == OpsCommandType.DialogDelete)
			{
                if (SelectedCheck != null)
                {
                    // Acknowledges every alert of the selected check at once. It then replaces
                    // CheckList with fresh data from GetData and clears the selection, and a null
                    // or empty result closes the dialog.
                    OpsContext.AlertContext.AcknowledgeAlerts(SelectedCheck.AlertDataList);
	                CheckList = ShowChecksFailedToPrintOnOrderDevice.GetData(OpsContext.OpsProcessor);
	                SelectedCheck = null;

	                if(CheckList == null || CheckList.Count <= 0)
		                CloseCurrentRequest();
                }
			}
			else
			{
				HandleCommonCommands(command);
			}
			return retCode;
		}
		#endregion
		
		#region Helpers
		/// <summary>
		/// Every closing branch goes through this wrapper to OpsContext.CloseCurrentRequest.
		/// </summary>
		private void CloseCurrentRequest()
		{
			OpsContext.CloseCurrentRequest();
		}
		#endregion
		
		#region DataStore
		/// <summary>
		/// Replaces the default failed-on-terminal title with the text for the given id. Nothing
		/// changes when no translated text was supplied.
		/// </summary>
		public void SetTitle(Enum title)
		{
			if (_TranslatedText != null)
				_DialogTitle = new TransTextString(title, _TranslatedText);
		}
		private void InitTranslatableContent()
		{
			_DialogTitle = new TransTextString(OpsText.ETitlesIds.ChecksFailedToPrintOnTerminalTitleId, _TranslatedText);

			// On handhelds the check number column reuses the pickup-check header text, while the
			// other headers are shared by both layouts.
			if (OpsProcessor.IsHandheldStatic)
				_CheckNumberHeader = new TransTextString(OpsText.EPickupCheckAreaHeaderIds.CheckNumberHeader, _TranslatedText);
			else
				_CheckNumberHeader = new TransTextString(OpsText.EChecksFailedToPrintHeaderIds.CheckNumberHeaderId, _TranslatedText);

			_CheckNameHeader = new TransTextString( OpsText.EChecksFailedToPrintHeaderIds.CheckNameHeaderId, _TranslatedText );
			_PrintTimeHeader = new TransTextString( OpsText.EChecksFailedToPrintHeaderIds.PrintTimeHeaderId, _TranslatedText );
			_EmployeeHeader = new TransTextString( OpsText.EChecksFailedToPrintHeaderIds.EmployeeHeaderId, _TranslatedText );
			_OrderDevicesHeader = new TransTextString( OpsText.EChecksFailedToPrintHeaderIds.OrderDevicesHeaderId, _TranslatedText );
		}
		#endregion
    }
}
