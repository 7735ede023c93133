/*
 * Builds the guest check image as one string for scripts. When a check session exists, the string
 * starts with a carriage return and line feed. The check image follows, printed from a temporary
 * tender media record whose option bits shape the print parameters. With no check session the
 * result is an empty string.
 */
using System;
using System.Text;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Printing;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class CheckData : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				StringBuilder strBuilder = new StringBuilder();
				if (OP.CheckSession != null)
				{
					strBuilder.Append(Convert.ToChar(13));
					strBuilder.Append(Convert.ToChar(10));
					var dbTenderMedia = new DbTenderMedia();
					// Bit 21 is set on every call that reaches this point; bit 24 is added only
					// when the tender event's definition has PrintVatSttl.
					dbTenderMedia.OptionBits.SetBit(21);
					var tmedMonitorArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
					if (tmedMonitorArgs != null &&
						tmedMonitorArgs.TmedDef != null)
					{
						if (tmedMonitorArgs.TmedDef.PrintVatSttl)
						{
							dbTenderMedia.OptionBits.SetBit(24);
						}
					}
					GuestCheckPrintParameters parameters = OP.GetGuestCheckPrintParameters(dbTenderMedia);
					// FormatForJournal is cleared after GetGuestCheckPrintParameters builds the
					// parameters, so any journal setting it made is overridden.
					parameters.FormatForJournal = false;
					strBuilder.Append(GuestCheckPrinting.GetCheckImage(parameters, 0, OP.CheckTransactionIsActive));
				}
				return new value_type(strBuilder.ToString());
			}
		}
	}
}
