/*
 * Lets the operator choose which other employee's checks a block transfer takes from. EmployeeFrom
 * overrides the base hook and delegates to PromptForEmployee, which lists candidates from the open
 * check summaries and returns Cancelled, Failure or Success with the chosen ID.
 */
using System.Collections.Generic;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
	internal class AutoBlockCheckTransfer : BlockCheckTransfer
	{
		protected ETitlesIds mTitleId = ETitlesIds.AUTO_BLOCK_CHECK_TRANSFER;
		protected CommandResult PromptForEmployee(out long employeeid)
		{
			employeeid = 0;

			SelectionRequest selectionRequest = new SelectionRequest();
			selectionRequest.Init(OP.Text, mTitleId, EPromptsIds.SELECT_EMPLOYEE_FOR_BLOCK_CHECK);

			List<long> employeesFound = new List<long>();
			var list = OP.OpsContext.FullCheckSummaryDataList;
			DbEmployee employee = new DbEmployee();
			foreach (var csd in list)
			{
				// A check qualifies only if it is in the current workstation's revenue center,
				// belongs to someone other than the signed-in employee and is not open on another
				// system. Each employee is listed once, however many checks they hold.
				if (csd.RevCtrId == OP.CurrentWsRvcId.Value && csd.EmployeeId != OP.EmplSession.Employee.EmployeeID && !csd.IsOpenOnOtherSystem && !employeesFound.Exists((long item) => { return item == csd.EmployeeId; }))
				{
					employee = OP.DataStore.ReadEmployeeByID(DbKey.EmployeeID.FromValue(csd.EmployeeId));
					employeesFound.Add(employee.EmployeeID);
					selectionRequest.Add(employee.ObjectNumber, new Elmetor.PosCore.Text.FixedString(employee.FullName), employee.EmployeeID);
				}
			}

			OP.RunRequest(selectionRequest);
			if (selectionRequest.SelectedEntry == null)
				return CommandResult.Cancelled;

			employeeid = selectionRequest.SelectedEntry.ID;
			// An entry whose ID is 0 is treated as Failure.
			if (employeeid == 0)
				return CommandResult.Failure;

			return CommandResult.Success;
		}

		protected override CommandResult EmployeeFrom(out long employeeFrom)
		{
			return PromptForEmployee(out employeeFrom);
		}
	}
}
