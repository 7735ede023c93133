/*
 * Small SIM commands that each do one job. They show or log the rest of the line, beep, drive the
 * customer display's rear area, or exit with an error. Others ask a yes/no question, return the
 * current time, switch detail sorting, record check information lines and tender reference
 * entries, or build keyboard macros. Most read their text with format_line and return values
 * through assign_value_to_variable. Settings they change live in OpsSimGlobal or Global for later
 * code to read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Text;

using EExtensibilityErrorsIds = Elmetor.Ops.PosCoreText.EExtensibilityErrorsIds;

namespace Elmetor.Ops.SIM.Commands
{
	class ErrorMessage : OpsSimCommand
	{
		public override void Execute()
		{
			string msg = EC.format_line(Int32.MaxValue, '\0', false, false);
			OP.ShowErrorNoTranslation(msg);
		}
	}

	class InfoMessage : OpsSimCommand
	{
		public override void Execute()
		{
			string msg = EC.format_line(Int32.MaxValue, '\0', false, false);
			OP.ShowMessage(msg);
		}
	}

	class LogPlainSystemMessage : OpsSimCommand
	{
		public override void Execute()
		{
			string msg = EC.format_line(Int32.MaxValue, '\0', false, false);
			OpsLogger.LogAlways(msg);
		}
	}

	class Beep : OpsSimCommand
	{
		public override void Execute()
		{
			// Without an application context the beep is silently skipped.
			if(OP.ApplicationContext != null)
			{
				OP.ApplicationContext.Beep();
			}
		}
	}

	class ErrorBeep : OpsSimCommand
	{
		public override void Execute()
		{
			if(OP.ApplicationContext != null)
			{
				OP.ApplicationContext.ErrorBeep();
			}
		}
	}

	class ClearRearArea : OpsSimCommand
	{
		public override void Execute()
		{
			Elmetor.Ops.Hardware.CustomerDisplay.ClearRearArea();
		}
	}

	class DisplayRearArea : OpsSimCommand
	{
		public override void Execute()
		{
			string data = EC.format_line(Int32.MaxValue, '\0', false, false);
			Elmetor.Ops.Hardware.CustomerDisplay.DisplayRearArea(data);
		}
	}

	class ExitWithError : OpsSimCommand
	{
		public override void Execute()
		{
			string msg = string.Empty;
			msg = EC.format_line(82, '\0', false, false);
			OP.ShowError(msg);

			// The same exit flags ListInput sets when a selection fails, raised after the message
			// is shown.
			Global.ExitEvent  = true;
			Global.ReturnCode = IslReturnType.EIR_ERROR;
		}
	}

	class GetEnterOrClear : OpsSimCommand
	{
		public override void Execute()
		{
			variable_instance_type lv = new variable_instance_type();

			EC.get_next_lvalue(ref lv, get_value_option_type.GET_VALUE_OPTIONAL);

			string msg = EC.format_line(82, '\0', false, false);
			// A yes answer stores 1, a no stores 0; with no variable given the answer is still
			// asked.
			int resp = OP.AskQuestion(msg) ? 1 : 0;

			EC.assign_value_to_variable(lv, new value_type(resp));
		}
	}

	class GetTime : OpsSimCommand
	{
		public override void Execute()
		{
			// Slots hold year, month, day, hour, minute, second, weekday and day of year, in the
			// order variables are matched.
			int[] getList = new int[8];
			variable_instance_type lv = new variable_instance_type();

			DateTime now = System.DateTime.Now;
			getList[0] = now.Year;
			getList[1] = now.Month;
			getList[2] = now.Day;
			// "%h" is the 12-hour hour, so 15:00 gives 3; the % lets a single-letter custom format
			// be used.
			getList[3] = Int32.Parse(now.ToString("%h"));
			getList[4] = now.Minute;
			getList[5] = now.Second;
			// DayOfWeek counts Sunday as 0, so Sunday becomes 1 and Saturday 7.
			getList[6] = (int) now.DayOfWeek + 1;
			getList[7] = now.DayOfYear;

			for(int i = 0; i < 8; i++)
			{
				// An empty slot skips its value, e.g. "y,,d" assigns the year to y, skips the
				// month and assigns the day to d.
				if(EC.Token.TokenType == SimTokenType.COMMA)
				{
					EC.NextToken();
					continue;
				}

				EC.get_next_lvalue(ref lv, get_value_option_type.GET_VALUE_REQUIRED);
				EC.assign_value_to_variable(lv, new value_type(getList[i]));

				// The line may end early, so fewer than eight variables is accepted.
				if(EC.AtEOL)
				{
					break;
				}

				EC.VerifyCurrentTokenType(SimTokenType.COMMA, PosCoreTransText.Text.GetString(EExtensibilityErrorsIds.MissingComma));
				EC.NextToken();
			}
		}
	}

	class UseSortedDetail : OpsSimCommand
	{
		public override void Execute()
		{
			OpsSimGlobal.UseSortedDetail = true;
		}
	} 

	class UseStdDetail : OpsSimCommand
	{
		public override void Execute()
		{
			OpsSimGlobal.UseSortedDetail = false;
		}
	}

	class SaveChkInfo : OpsSimCommand
	{
		public override void Execute()
		{
			string param = EC.format_line(32, '\0', false, false);

			// Without a transaction or revenue-center parameters the text is read but not stored.
			if(OP.TransactionState != null && OP.TransactionState.RvcParm != null)
			{
				// Rejects a line when the store is full or already holds as many lines as the
				// revenue center's format allows.
				if(OpsSimGlobal.CheckInfo.Full() || OpsSimGlobal.CheckInfo.Count() >= OP.TransactionState.RvcParm.Format.InformationLines)
				{
					throw new SimLineException(SimLineExceptionType.SL_INFORMATION_LINES_CHECK, EC);
				}

				OpsSimGlobal.CheckInfo.Add(param);
				OpsSimGlobal.CheckInfoChanged = true;
			}
		}
	}

	class ClearChkInfo : OpsSimCommand
	{
		public override void Execute()
		{
			OpsSimGlobal.CheckInfo.Clear();
			OpsSimGlobal.CheckInfoChanged = true;
		}
	}

	class SaveRefInfo : OpsSimCommand
	{
		public override void Execute()
		{
			string param = EC.format_line(82, '\0', false, false);
			AddReferenceEntry(param, 0);
		}

		protected void AddReferenceEntry(string dataLine, int subType)
		{
			// Only tender events accept reference entries; elsewhere, or with null text, nothing
			// is added.
			if(dataLine != null && Global.EventMonitorArgs is OpsTmedEventArgs)
			{
				OpsTmedEventArgs tMedEventArgs = (OpsTmedEventArgs)Global.EventMonitorArgs;
				// At most eight reference entries per tender event.
				if(tMedEventArgs.ReferenceEntries.Count >= 8)
				{
					throw new SimLineException(SimLineExceptionType.MAX_REFERENCE_ENTRIES, EC);
				}

				// subType must be a defined RefSubType value; SaveRefInfo always passes 0.
				if(Enum.IsDefined(typeof(DbReferenceDetail.RefSubType), subType))
				{
					DbReferenceDetail.RefSubType dbRefSubType = (DbReferenceDetail.RefSubType) subType;
					tMedEventArgs.AddReferenceEntry(dataLine, dbRefSubType);
				}
				else
				{
					throw new SimLineException(SimLineExceptionType.INVALID_REFERENCE_SUBTYPE, EC);
				}
			}
		}
	}

	class SaveRefInfox : SaveRefInfo
	{
		public override void Execute()
		{
			int cardType = 0;

			EC.get_next_number(ref cardType, get_value_option_type.GET_VALUE_OPTIONAL);

			// Values outside 0 to 255 are rejected before AddReferenceEntry checks them against
			// the enum.
			if(cardType < 0 || cardType > 255)
			{
				throw new SimLineException(SimLineExceptionType.INVALID_REF_SUBTYPE, EC);
			}

			string data = EC.format_line(82, '\0', false, false);
			AddReferenceEntry(data, cardType);
		}
	}

	class ClearKybdMacro : OpsSimCommand
	{
		public override void Execute()
		{
			// Count and list are reset together so the next macro starts from zero keys.
			OpsSimGlobal.MacroNofKeyCodes = 0;
			OpsSimGlobal.MacroKeyCodes = new List<SimKey>();

		}
	}

	class LoadKybdMacro : OpsSimCommand
	{
		public override void Execute()
		{
			if(EC.AtEOL)
			{
				throw new SimTokenException(SimTokenExceptionType.NEED_ONE_PARM, EC);
			}

			// MTYP_NEW marks a macro still being built; it switches to MTYP_OLD once a key has
			// been processed.
			OpsSimGlobal.MacroType = MacroTypeEnum.MTYP_NEW;
			OpsSimGlobal.MacroObjectNumber = 0;

			bool first = true;

			value_type val;
			string txt;
			SimKey key = null;

			while(true)
			{
				// makekeys(expr) turns every character of the expression's text into one key, so
				// makekeys("12") adds two keys.
				if(EC.Token.TokenType == SimTokenType.VARIABLE && EC.StringAndTokenCompare("makekeys", EC.Token))
				{
					EC.NextToken();

					EC.VerifyCurrentTokenType(SimTokenType.LEFT_PAREN, PosCoreTransText.Text.GetString(EExtensibilityErrorsIds.MissingLeftParenthesis));

					val = EC.evaluate_expression();

					if(val.type == value_definition_type.INTEGER)
					{
						txt = val.IntAsText;
					}
					else if(val.type == value_definition_type.DECIMAL)
					{
						txt = val.DecAsText;
					}
					else
					{
						txt = val.Str;
					}

					for(int i = 0; i < txt.Length; i++)
					{
						CheckMacroCount();

						char c = txt[i];
						key = EC.isl_ascii_to_macro(c);

						OpsSimGlobal.AddMacroKeyCode(key);
					}

					EC.VerifyCurrentTokenType(SimTokenType.RIGHT_PAREN, PosCoreTransText.Text.GetString(EExtensibilityErrorsIds.MissingRightParenthesis));
				}
				else
				{
					val = EC.evaluate_expression();

					// A row+column form such as 3+5 names a key by its position instead of by
					// value.
					if(EC.Token.TokenType == SimTokenType.BINARY_PLUS)
					{
						EC.convert_value_to_integer(val);
						int row = val.Int;

						EC.NextToken();

						val = EC.evaluate_expression();
						EC.convert_value_to_integer(val);
						int column = val.Int;

						key = new SimKey(row, column);
					}
					else
					{
						// A lone integer as the whole argument ends loading without adding a key,
						// leaving the type at MTYP_NEW.
						if(first && val.type == value_definition_type.INTEGER && EC.AtEOL)
						{
							break;
						}

						key = EC.assign_value_to_keys(val);
					}

					CheckMacroCount();
					OpsSimGlobal.AddMacroKeyCode(key);
				}

				OpsSimGlobal.MacroType = MacroTypeEnum.MTYP_OLD;

				if(EC.AtEOL)
				{
					break;
				}

				EC.VerifyCurrentTokenType(SimTokenType.COMMA, PosCoreTransText.Text.GetString(EExtensibilityErrorsIds.MissingComma));

				first = false;
			}
		}

		private void CheckMacroCount()
		{
			int maxMacroKeys = EC.Global.MaxKybdMacroKeys;

			// Checked before each key is added, so the count never exceeds MaxKybdMacroKeys.
			if(OpsSimGlobal.MacroNofKeyCodes >= maxMacroKeys)
			{
				throw new SimLineException(SimLineExceptionType.KB_MACRO_NOT_MAKE, EC, String.Format(PosCoreTransText.Text.GetString(EExtensibilityErrorsIds.PassedMaxKeyCodes), maxMacroKeys));
			}
		}
	}

	class LoadDbKybdMacro : OpsSimCommand
	{
		public override void Execute()
		{
			int macroNum = 0;
			if(EC.AtEOL)
			{
				throw new SimTokenException(SimTokenExceptionType.NEED_ONE_PARM, EC);
			}

			EC.get_next_number(ref macroNum, get_value_option_type.GET_VALUE_REQUIRED);

			// Selects a macro stored in the database by number instead of building one from keys.
			OpsSimGlobal.MacroType = MacroTypeEnum.MTYP_DB;
			OpsSimGlobal.MacroObjectNumber = macroNum;
		}
	}
}//End Namespace
