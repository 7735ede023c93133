/*
 * Implements two SIM commands with identical logic, ListInput and ListInputEx. Each requires an
 * active SIM window and reads two numbers, an entry count, a list variable and an optional target
 * variable, then the rest of the line as a prompt. It shows a selection dialog with the list's
 * values numbered from 1 and writes the chosen number back as a string. If the request does not
 * complete, it writes 0 and flags the script to exit with an error.
 */
using System;


using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Text;
using Elmetor.Ops.Input;

namespace Elmetor.Ops.SIM.Commands
{
	class ListInput : OpsSimCommand
	{
		public override void Execute()
		{
			variable_instance_type lv, list;
			string value;
			value_type val;
			int x = 0, y = 0, count = 0, selected = 0;
			lv   = new variable_instance_type();
			list = new variable_instance_type();

			if(!OpsSimGlobal.WindowActive)
			{
				throw new SimLineException(SimLineExceptionType.LISTIN_WIN_NOT_ACTIVE, EC);
			}

			EC.get_next_number(ref x, get_value_option_type.GET_VALUE_REQUIRED);
			EC.get_next_number(ref y, get_value_option_type.GET_VALUE_REQUIRED);
			EC.get_next_number(ref count, get_value_option_type.GET_VALUE_REQUIRED);
			EC.get_next_list(ref list, get_value_option_type.GET_VALUE_REQUIRED);
			EC.get_next_lvalue(ref lv, get_value_option_type.GET_VALUE_OPTIONAL);

			// The remaining line text becomes the dialog prompt; it is read only after all the
			// arguments above.
			String prompt = EC.format_line(82, '\0', false, false);
			// Checks the list can supply count elements before the loop walks it.
			EC.verify_list_size(count, list);

			SelectionRequest req = new SelectionRequest();
			req.Init(OpsSimGlobal.WindowTitle, prompt);

			for(int i = 0; i < count; i++)
			{
				// Reads the element the list variable currently points at; the increment of
				// list.element at the end of the loop moves to the next one.
				val = EC.assign_variable_to_value(list);

				// Strings, integers and decimals show as their text; any other value type shows as
				// an empty entry.
				if(val.IsString)
				{
					value = val.Str;
				}
				else if(val.IsInteger)
				{
					value = val.IntAsText;
				}
				else if(val.IsDecimal)
				{
					value = val.DecAsText;
				}
				else
				{
					value = String.Empty;
				}

				// Entries are numbered from 1, so a stored 0 can only mean nothing was chosen.
				req.Add(i + 1, new FixedString(value));
				list.element++;
			}

			if(OP.RunRequest(req))
			{
				selected = (int)req.SelectedEntry.Number;
			}
			else
			{
				// Flags the script to end with an error; selected stays 0 and is still assigned
				// below.
				Global.ExitEvent  = true;
				Global.ReturnCode = IslReturnType.EIR_ERROR;
			}

			// Stored as a string value, so picking the third entry writes "3" to the target
			// variable.
			val = new value_type(selected.ToString());
			EC.assign_value_to_variable(lv, val);
		}
	}//End Class

	class ListInputEx : OpsSimCommand
	{
		/// <summary>
		/// Same steps as ListInput, with winTop, winLeft and dlgBoxCnt read in place of x, y and
		/// count.
		/// </summary>
		public override void Execute()
		{
			variable_instance_type lv, list;
			string value;
			value_type val;
			int winTop = 0, winLeft = 0, dlgBoxCnt = 0, selected = 0;

			lv   = new variable_instance_type();
			list = new variable_instance_type();

			if(!OpsSimGlobal.WindowActive)
			{
				throw new SimLineException(SimLineExceptionType.LISTIN_WIN_NOT_ACTIVE, EC);
			}

			EC.get_next_number(ref winTop,  get_value_option_type.GET_VALUE_REQUIRED);
			EC.get_next_number(ref winLeft, get_value_option_type.GET_VALUE_REQUIRED);
			EC.get_next_number(ref dlgBoxCnt, get_value_option_type.GET_VALUE_REQUIRED);
			EC.get_next_list(ref list, get_value_option_type.GET_VALUE_REQUIRED);
			EC.get_next_lvalue(ref lv, get_value_option_type.GET_VALUE_OPTIONAL);

			String prompt = EC.format_line(82, '\0', false, false);
			EC.verify_list_size(dlgBoxCnt, list);

			SelectionRequest req = new SelectionRequest();
			req.Init(OpsSimGlobal.WindowTitle, prompt);

			for(int i = 0; i < dlgBoxCnt; i++)
			{
				val = EC.assign_variable_to_value(list);

				if(val.IsString)
				{
					value = val.Str;
				}
				else if(val.IsInteger)
				{
					value = val.IntAsText;
				}
				else if(val.IsDecimal)
				{
					value = val.DecAsText;
				}
				else
				{
					value = String.Empty;
				}

				req.Add(i + 1, new FixedString(value));
				list.element++;
			}

			if(OP.RunRequest(req))
			{
				selected = (int) req.SelectedEntry.Number;
			}
			else
			{
				Global.ExitEvent = true;
				Global.ReturnCode = IslReturnType.EIR_ERROR;
			}

			val = new value_type(selected.ToString());
			EC.assign_value_to_variable(lv, val);
		}
	}//End Class
}//End Namepspace
