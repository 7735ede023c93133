/*
 * Handles commands that change dining-table state: progress codes, merging and unmerging tables,
 * and the current course number. Each handler does the following in order: reads the table number
 * from the command text; finds the TableSummaryEntry with that number in the ops context; reads
 * the DbDiningTable for the workstation's revenue center; and sends an update request through
 * Update. After a successful request it copies the new values onto the in-memory summary entry
 * and, when one exists, the matching DiningTableStatusList entry. The small subclasses only pick a
 * progress code or a merge direction and delegate to a shared base method. Once a change is made,
 * the handlers flag the table summaries as changed and raise UpdateStatusDataEvent so listeners
 * can refresh.
 */
using Elmetor.Ops.Common;
using Elmetor.Ops.EventNotifications;
using Elmetor.Ops.Posting;
using Elmetor.Ops.TableManagement;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.EventNotifications;
using Elmetor.TableManagement;
using Elmetor.TableManagement.Common;
using Elmetor.TotalsPosting;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Elmetor.Ops.CommandHandlers
{
	/// <summary>
	/// Shared base for the five progress handlers; it runs with or without a signed-in employee and
	/// an open transaction, and AllowCommand never refuses.
	/// </summary>
	internal class DiningTableProgressBase : CommandHandlerBase
	{
		protected override bool AllowedWithNoEmployee()
		{
			// Because it can be requested by WS timer.
			return true;
		}
		protected override bool AllowedWithNoTransaction()
		{
			return true;
		}
		protected override CommandResult AllowCommand()
		{
			return CommandResult.Success;
		}
		/// <summary>
		/// Applies one progress code to the table whose number is in the command text. It returns
		/// BARCODE_FORMAT_ERROR for empty or unparseable text, DINING_TABLE_NOT_FOUND when the
		/// database has no row, or the first failing result of an update. A number with no matching
		/// summary entry returns Success and changes nothing.
		/// </summary>
		protected CommandResult TableProgress(string progress)
		{
			if ((InitiatingCommand.Text == null)
			||  (InitiatingCommand.Text.Length == 0))
			{
				return new CommandResult(OpsText.EErrorIds.BARCODE_FORMAT_ERROR);
			}

			int tableNum;
			
			if (!Elmetor.PosCore.Common.Classes.CF.TryParse(InitiatingCommand.Text, out tableNum))
			{
				return new CommandResult(OpsText.EErrorIds.BARCODE_FORMAT_ERROR);
			}

            // Set only when a matching entry is actually updated; it gates the wait-list refresh
            // and change event at the end, so a request that changes nothing triggers neither.
            bool goodTable = false;
			foreach (TableSummaryEntry t in OP.OpsContext.TableSummaryData.Values)
			{
				if ( t.TableNumber == tableNum )
				{
					// Re-sending the current code is skipped, except O and D, which are applied
					// even when unchanged and so refresh the service time. For example, S sent to
					// a table already at S does nothing, while O sent to a table at O still
					// updates it.
					if ((t.Progress != progress) || (progress == "O") || (progress == "D"))
					{
                        goodTable = true;
						DbDiningTable dt = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, t.TableNumber);
						if (dt == null)
						{
							return new CommandResult(OpsText.EErrorIds.DINING_TABLE_NOT_FOUND);
						}
						
						// MinValue means no open time known yet; an active check on this
						// workstation seeds it with its open time converted to local time.
						DateTime checkOpenTime = DateTime.MinValue;
						if (OP.CheckTransactionIsActive)
						{
							checkOpenTime = OP.CheckSession.GuestCheck.CheckOpenTime.ToLocalTime();
						}
						// Looking for check's progress update for split checks for the selected table
						foreach (CheckSummaryData chkSum in OP.OpsContext.FullCheckSummaryDataList)
						{
							// Among open checks on this table, the earliest open time wins, so
							// split checks opened at 18:05 and 18:20 give the table 18:05. A
							// MinValue seed is replaced by the first open check found.
							if ((t.TableNumber == chkSum.TableNumber) && chkSum.IsOpenCheck)
							{
								if (checkOpenTime == DateTime.MinValue || 
									chkSum.CheckOpenTime.Ticks < checkOpenTime.Ticks)
								{
									checkOpenTime = chkSum.CheckOpenTime;
								}
							}
						}
						// Last update time and last service time share one timestamp; workstation
						// and revenue center identify where the change came from.
						CGwUpdateDiningTableProgressReq req = new CGwUpdateDiningTableProgressReq();
							req.mDiningTableDbId = (int)dt.DiningTableID;
							req.mDontNotify      = false;
							req.mHierStrucID     = (long)dt.HierStrucID;
							req.mLastUpdateTime  = DateTime.Now;
							req.mProgress        = progress;
							req.mLastServiceTime = req.mLastUpdateTime;
							req.mCheckOpenTime   = checkOpenTime;
							req.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
							req.mRevCtrID        = OP.CurrentWsRvcId.Value;

						// The request is sent before any local change, so a failure returns with
						// the summary entry and status list untouched.
						CommandResult opResult = Update.DiningTableProgress(OP, req);
						if (opResult.IsFailed)
						{
							return opResult;
						}
						
						t.LastServiceTime = req.mLastServiceTime;
						t.Progress        = progress;
						t.CheckOpenTime = checkOpenTime;
						//update the db Dining Table Status List
						if (OP.DiningTableStatusList.ContainsKey((int)dt.DiningTableID))
						{
							// Keeps the status list entry in step with the summary entry; the
							// alert color is recomputed against the current time only when such a
							// status entry exists.
							CGwDiningTableStatus dtStatus = this.OpsProcessor.DiningTableStatusList[(int)dt.DiningTableID];
							dtStatus.mProgress = progress;
							dtStatus.mLastServiceTime = req.mLastServiceTime;
							dtStatus.mCheckOpenTime = checkOpenTime;

							OP.OpsContext.DetermineAlertColor(DateTime.Now, t);
						}
						// If table is serviced
						if (t.Progress == "S")
						{
							// For a seated table the target turn time is derived from the revenue
							// center, the table's check open time and the cover count of the
							// active check.
							t.TargetTurnTime = this.OpsProcessor.OpsContext.TableManagement.GetTargetTurnTime(t.RvcID, t.CheckOpenTime, (short)OP.CheckSession.GuestCheck.Covers);
						}

						if (t.Progress == "P")
						{
							// Update WaitList ActualTurnTime
							foreach (CheckSummaryData chkSum in OP.OpsContext.FullCheckSummaryDataList)
							{
								if (t.TableNumber == chkSum.TableNumber)
								{
									TableRequestDO waitlistDO;
									// Only the first check summary on this table is used: the loop
									// breaks after it whether the wait-list lookup succeeded or
									// not, so at most one wait-list entry is updated.
									CommandResult result = Update.GetWaitListEntryByCheckGuid(OP, chkSum.Guid);
									if (result.IsSuccess)
									{
										waitlistDO = (TableRequestDO)result.Data;
									}
									else
									{
										CoreLogging.Log(Elmetor.LES.EGateway.ELogLevel.ERROR, "Method TableProgress failed to retrieve TableRequestDO when TableSummaryEntry Progress was set to P (Paid)");
										break;
									}

									// Update GMS waitlist entry record
									OpsCommand wlInput = new OpsCommand();
									{
										wlInput.Command = OpsCommandType.WaitListDialogInput;

										DateTime actualSeatedTime = DateTime.Now;
										// Minutes from GreetedDate plus SeatedTime minutes up to
										// now; greeted 19:00 with SeatedTime 10 and now 20:15
										// gives 65.
										TimeSpan actualTurnTime = actualSeatedTime - waitlistDO.GreetedDate.AddMinutes(waitlistDO.SeatedTime);
										// Converting rounds to the nearest whole minute. A result
										// of zero or less is stored as 1, so 0.3 minutes or -5
										// minutes both give 1. Spans outside the Int16 range in
										// either direction are stored as Int16.MaxValue.
										if (actualTurnTime.TotalMinutes < Int16.MaxValue && actualTurnTime.TotalMinutes > Int16.MinValue)
										{
											if(Convert.ToInt16(actualTurnTime.TotalMinutes) > 0)
												waitlistDO.ActualTurnTime = Convert.ToInt16(actualTurnTime.TotalMinutes);
											else
												waitlistDO.ActualTurnTime = 1;
										}
										else
										{
											waitlistDO.ActualTurnTime = Int16.MaxValue;
										}

										wlInput.Data	 = waitlistDO;
									}
									// The changed wait-list entry is applied by routing a
									// WaitListDialogInput command through the processor rather
									// than by writing it directly.
									OP.ProcessCommand(wlInput);
									break;
								}
							}
							// We should reset the DiningCourseInfo: course number and all alerts
							t.CourseNum = 0;
							// Pushes the course number reset to 0 to the server; on paid the
							// course alert records are left in place, they are only deleted on
							// available.
							SetDiningCourseNumber(t, dt);
						}

						if (t.Progress == "A")
						{
							// update Gms db to release wait list entry if status is available
							OP.OpsContext.TableManagement.GMSUpdateController.UpdateGMSData(GMSControllerUpdateType.Normal); 
							
							// Reset table cover count to 0, prevents GMS from zeroing the table cover
							// count assigned by the hostess when the hostess assigns the check.
							t.CoverCount = 0;
							// The zero cover count also goes out as a GMSCurrentCoverCount
							// command, with the table number as text and 0 as data.
							OpsCommand command = new OpsCommand(OpsCommandType.GMSCurrentCoverCount);
							command.Text = t.TableNumber.ToString();
							command.Data = 0;
							OP.ProcessCommand(command);

							// Alert records are deleted first, then the course number is reset to
							// 0 locally and remotely.
							CleanUpDiningCourseAlerts(t, dt);
							t.CourseNum = 0;
							SetDiningCourseNumber(t, dt);

							// Remove temporary assigned employee from a table
							if (t.TemporaryEmployee == true)
							{
								OpsCommand employeeOpsCommand = new OpsCommand();
								{
									employeeOpsCommand.Command = OpsCommandType.DiningTableEmployee;

									UpdateTableEmployeeData udata = new UpdateTableEmployeeData();
										udata.EmployeeID  = 0; // onece employee is 0; it indicates to remove temporary employee.
										udata.TableNumber = tableNum;
									employeeOpsCommand.Data = udata;
								}
								// A failure here returns at once, which skips the final wait-list
								// refresh and change event although the progress update has
								// already been applied.
								CommandResult opResultRemoveEmployee = OP.ProcessCommand(employeeOpsCommand);
								if (opResultRemoveEmployee.IsSuccess)
								{
									t.TemporaryEmployee = false;
								}
								else
								{
									return opResultRemoveEmployee;
								}
							}
						}
					}
				}
			}

			// Runs once after the scan, not per table.
			if (goodTable)
			{
				OP.UpdateWaitList();
				OP.OpsContext.SetTablesSummariesChangedSpecific();
				OP.UpdateStatusDataSet.RaiseEvent(
					new Elmetor.PosCore.EventNotifications.UpdateStatusDataEvent(OP.OpsContext.WorkstationID));
			}

            return CommandResult.Success;
		}


		//====================================================================
		// Sets DiningCourseNumber for a table
		//
		private void SetDiningCourseNumber(TableSummaryEntry tableEntry, DbDiningTable table)
		{
			// Sends the entry's current CourseNum for the table; a failure is only logged, so
			// callers carry on as if it succeeded.
			CGwUpdateDiningTableCourseNumReq req = new CGwUpdateDiningTableCourseNumReq();
			req.mDiningTableDbId = (int)table.DiningTableID;
			req.mDontNotify = false;
			req.mHierStrucID = (long)table.HierStrucID;
			req.mLastUpdateTime = DateTime.Now;
			req.mCourseNum = tableEntry.CourseNum;
			req.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
			req.mRevCtrID = OP.CurrentWsRvcId.Value;

			CommandResult opResult = Update.DiningTableCourseNum(OP, req);
			if (opResult.IsFailed)
			{
				CoreLogging.LogAlways(string.Format("Falied updating dining table course number to {0}.", tableEntry.CourseNum));
			}
		}

		/// <summary>
		/// Requests deletion (mDeleteRecords true) of the table's course-number alert records,
		/// taking the table id from the summary entry and the hierarchy id from the database row;
		/// failure is logged and otherwise ignored.
		/// </summary>
		private void CleanUpDiningCourseAlerts(TableSummaryEntry tableEntry, DbDiningTable table)
		{
			CGwUpdateDiningTableCourseNumberAlertReq alertReq = new CGwUpdateDiningTableCourseNumberAlertReq();
			alertReq.mDiningTableDbId = tableEntry.DiningTableID;
			alertReq.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
			alertReq.mHeirStrucId = (long)table.HierStrucID;
			alertReq.mDeleteRecords = true;

			CommandResult opResult = Update.DiningTableCourseNumberAlert(OP, alertReq);
			if (opResult.IsFailed)
			{
				CoreLogging.LogAlways("Method CleanUpDiningCourseAlerts failed when calling DiningTableCourseNumberAlert.");
			}
		}
	}

	/// <summary>
	/// Sets the table named in the command text to progress S.
	/// </summary>
	internal class DiningTableSeated : DiningTableProgressBase
	{
		protected override CommandResult RunCommand()
		{
			return TableProgress("S");
		}
	}

	/// <summary>
	/// Sets the table named in the command text to progress O, which is re-applied even when the
	/// table already has it.
	/// </summary>
	internal class DiningTableOccupied : DiningTableProgressBase
	{
		protected override CommandResult RunCommand()
		{
			return TableProgress("O");
		}
	}

	/// <summary>
	/// Sets the table named in the command text to progress D, which is re-applied even when the
	/// table already has it.
	/// </summary>
	internal class DiningTablePrinted : DiningTableProgressBase
	{
		protected override CommandResult RunCommand()
		{
			return TableProgress("D");
		}
	}

	/// <summary>
	/// Sets the table named in the command text to progress P, which also updates the wait-list
	/// turn time and resets the course number.
	/// </summary>
	internal class DiningTablePaid : DiningTableProgressBase
	{
		protected override CommandResult RunCommand()
		{
			return TableProgress("P");
		}
	}

	/// <summary>
	/// Sets the table named in the command text to progress A, which also clears covers, course
	/// alerts, course number and any temporary employee.
	/// </summary>
	internal class DiningTableAvailable : DiningTableProgressBase
	{
		protected override CommandResult RunCommand()
		{
			return TableProgress("A");
		}
	}

	/// <summary>
	/// Base for merge and unmerge; unlike the progress handlers it needs a signed-in employee,
	/// whose id is written onto merged tables.
	/// </summary>
	internal class DiningTableMergeBase : CommandHandlerBase
	{
		protected override bool AllowedWithNoEmployee()
		{
			return false;
		}

		protected override bool AllowedWithNoTransaction()
		{
			return true;
		}

		protected override CommandResult AllowCommand()
		{
			return CommandResult.Success;
		}

		/// <summary>
		/// Prompts for a cover count between 0 and 9999, prefilled with defaultValue, and returns
		/// -1 when GetNumberFromUser reports no value, which callers treat as cancellation.
		/// </summary>
		protected int PromptForCoverCountOverRide(long? defaultValue)
		{
			int value = 0;

			if (OP.GetNumberFromUser(OpsText.ETitlesIds.OVERRIDE_COVERS,
									 OpsText.EPromptsIds.ENTER_COVER_COUNT,
									 0, 9999, defaultValue,
									 out value) == false)
			{
				return -1;
			}

			return value;
		}
		/// <summary>
		/// Merges the table in the command text, plus every selected table, under a parent table,
		/// or detaches them when merge is false. For a merge, the parent number comes from the
		/// arguments or a prompt. The parent must differ from the table, exist, and appear in the
		/// table's mergeable assignments when it has any. Each affected table gets a merge request;
		/// afterwards children are recounted from DiningTableStatusList and the parent's
		/// MergeParentTableCount is recomputed and sent.
		/// </summary>
		protected CommandResult MergeUnmergeTable(bool merge)
		{
			int combinedSeatingCapacity = 0;
			int childrenOnMergedTableCount = 0;
			int coverCountOverride = 0;
			int mergeParentDiningTableID = 0; // used for unmerge operation as well.
			// Stays 0 during unmerge, so processed tables are re-pointed to no parent.
			int targetParentDiningTableID = 0;

			if ((InitiatingCommand.Text == null)
				|| (InitiatingCommand.Text.Length == 0))
			{
				return new CommandResult(OpsText.EErrorIds.BARCODE_FORMAT_ERROR);
			}

			int tableNum;

			if (Elmetor.PosCore.Common.Classes.CF.TryParse(InitiatingCommand.Text, out tableNum) == false)
			{
				return new CommandResult(OpsText.EErrorIds.BARCODE_FORMAT_ERROR);
			}
			if (merge)
			{
				// With join seating capacity on, the prompt's default is the combined capacity of
				// both tables. A table already acting as a merge parent contributes its
				// MergeParentTableCount instead of MaximumCovers, so a 4-top joined to a parent
				// counted at 10 prefills 14.
				if (OP.OpsContext.TableManagement.IsEnableJoinSeatingCapacity)
				{
					int firstTableCapacity = 0;
					int secondTableCapacity = 0;
					// secondTableCapacity holds the other table's number parsed from the arguments
					// and is compared with TableNumber; it is -1 when parsing fails. Both tables'
					// capacities are summed into firstTableCapacity.
					if (!Elmetor.PosCore.Common.Classes.CF.TryParse(InitiatingCommand.Arguments, out secondTableCapacity))
					{
						secondTableCapacity = -1;
					}
					bool isTableFound = false;
					bool isSecondTableFound = false;
					foreach (TableSummaryEntry entry in OP.OpsContext.TableSummaryData.Values)
					{
						if (entry.TableNumber == tableNum && !isTableFound)
						{
							if (entry.MergeParentTableCount > 0)
							{
								firstTableCapacity = firstTableCapacity + entry.MergeParentTableCount;
							}
							else
							{
								firstTableCapacity = firstTableCapacity + entry.MaximumCovers;
							}
							isTableFound = true;
						}
						else if (entry.TableNumber == secondTableCapacity && !isSecondTableFound)
						{
							if (entry.MergeParentTableCount > 0)
							{
								firstTableCapacity = firstTableCapacity + entry.MergeParentTableCount;
							}
							else
							{
								firstTableCapacity = firstTableCapacity + entry.MaximumCovers;
							}
							isSecondTableFound = true;
						}
						// Stops scanning as soon as both tables have been counted.
						if (isTableFound && isSecondTableFound) break;
					}
					coverCountOverride = PromptForCoverCountOverRide(firstTableCapacity);
					if (coverCountOverride == -1)
					{
						return CommandResult.Cancelled;
					}
				}
				int mergeParentTableNumber = 0;

				KeyboardData.Clear();
				// The arguments are parsed again, now as the parent table number; without one the
				// user is prompted, and cancelling returns Cancelled.
				if(!Elmetor.PosCore.Common.Classes.CF.TryParse(InitiatingCommand.Arguments, out mergeParentTableNumber))
				{
					bool result = GetTableNumber(out mergeParentTableNumber,
												  OpsText.ETitlesIds.OVERRIDE_TABLE,
												  OpsText.EPromptsIds.ENTER_TABLE_NUMBER);
					if(result == false)
					{
						return CommandResult.Cancelled;
					}
				}

				if(mergeParentTableNumber == tableNum)
				{
					return new CommandResult(OpsText.EErrorIds.SAME_TABLE);
				}

				DbDiningTable mergeParentDbTable = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, mergeParentTableNumber);

				if(mergeParentDbTable == null)
				{
					return new CommandResult(OpsText.EErrorIds.DINING_TABLE_NOT_FOUND);
				}
				
				// check if parent table selected is allowed to be merged with child table
				DbDiningTable mergeeDbTable = OP.DataStore.ReadDiningTableByNum((int)OP.CurrentWsRvcId, tableNum);

				if (mergeeDbTable == null)
				{
					return new CommandResult(OpsText.EErrorIds.DINING_TABLE_NOT_FOUND);
				}
				
				// If no merge able tables assigned, all tables can be merged in same RVC
				if (mergeeDbTable.MergeableAssignments.Count > 0)
				{
					// The merge is allowed when any assignment's MergeableTableObjNum equals the
					// parent number; assignments for 5 and 7 accept parent 7 and refuse 6.
					if (!mergeeDbTable.MergeableAssignments.Any(m => m.MergeableTableObjNum == mergeParentTableNumber))
					{
						return new CommandResult(OpsText.EErrorIds.NOT_MERGEABLE);
					}
				}

				// prepare data to be sent to update table progress
				targetParentDiningTableID = (int)mergeParentDbTable.DiningTableID;
				// For a merge both ids name the target parent; for unmerge
				// mergeParentDiningTableID is filled later from the child's current parent.
				mergeParentDiningTableID = targetParentDiningTableID;
			}

			// mergedWithDiningTableId keeps the previous parent of the last processed table so its
			// remaining children can be recounted; refreshDiningTableList records whether any
			// table was processed.
			int mergedWithDiningTableId = 0;
			bool refreshDiningTableList = false;

			// Merge & Unmerge tables by automatically selecting tables that are merged with this table
			foreach (TableSummaryEntry t in OP.OpsContext.TableSummaryData.Values)
			{
				// Candidates are all selected tables plus the table named in the command.
				if (t.IsDiningTableSelected
				||  (t.TableNumber == tableNum))
				{
					// Tables already under the target parent, and the target itself, are skipped;
					// during unmerge the target is 0, so tables that are not merged are skipped.
					if ((t.MergedWithDiningTableID == targetParentDiningTableID)
					|| (t.DiningTableID == targetParentDiningTableID))
					{
						// merge/unmerge mode, ignore selected table either are parent or are child tables 
					}
					else
					{
						if (merge == false)
						{
							// Unmerge takes the parent from the child and zeroes that parent's
							// MergeParentTableCount before the child is detached.
							mergeParentDiningTableID = t.MergedWithDiningTableID;
							// reset the MergeParentTableCount of Parent Table to ZERO
							TableSummaryEntry parentTableSummaryEntry = OP.OpsContext.TableSummaryData.Values.FirstOrDefault(x => x.DiningTableID == mergeParentDiningTableID);
							parentTableSummaryEntry.MergeParentTableCount = 0;
						}
						refreshDiningTableList = true;
						// Captured before MergedWithDiningTableID is overwritten below.
						mergedWithDiningTableId = t.MergedWithDiningTableID;
						// set IsDiningTableSelected to FALSE
						t.IsDiningTableSelected = false;
						// The summary entry is changed before the request is sent, so a failed
						// request returns with these local values already set.
						t.MergeCount = 0;
						t.MergedByWorkstationID = OP.UwsDef.WorkstationID.Value;
						t.MergedByEmployeeID = OP.EmplSession.Employee.EmployeeID.Value;
						t.MergedWithDiningTableID = targetParentDiningTableID;
						t.MergeParentTableCount = 0;

						DbDiningTable dt = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, t.TableNumber);
						if (dt == null)
						{
							return new CommandResult(OpsText.EErrorIds.DINING_TABLE_NOT_FOUND);
						}
						// The target parent itself gets no request; during unmerge the merge-only
						// fields are not set on the request, while the status entry below is
						// cleared to 0 explicitly.
						if (targetParentDiningTableID != dt.DiningTableID)
						{
							CGwUpdateDiningTableMergeReq req = new CGwUpdateDiningTableMergeReq();
							{
								req.mDiningTableDbId = (int)dt.DiningTableID;
								req.mDontNotify = false;
								req.mHierStrucID = (long)dt.HierStrucID;
								req.mLastUpdateTime = DateTime.Now;
								req.mMergedByWorkstationID = OP.UwsDef.WorkstationID.Value;
								req.mRevCtrID = OP.CurrentWsRvcId.Value;
								if (merge)
								{
									req.mMergedByEmployeeID = OP.EmplSession.Employee.EmployeeID.Value;
									req.mMergedWithDiningTableID = targetParentDiningTableID;
									// childrenOnMergedTableCount is still 0 at this point, because
									// it is counted only after this loop.
									req.mMergeParentTableCount = childrenOnMergedTableCount;
								}
							}

							CommandResult opResult = Update.DiningTableMerge(OP, req);
							if (opResult.IsFailed)
							{
								return opResult;
							}


							if (OP.DiningTableStatusList.ContainsKey((int)dt.DiningTableID))
							{
								CGwDiningTableStatus dtStatus = this.OpsProcessor.DiningTableStatusList[(int)dt.DiningTableID];
								dtStatus.mMergedByWorkstationID = OP.UwsDef.WorkstationID.Value;
								if (merge)
								{
									dtStatus.mMergedByEmployeeID = OP.EmplSession.Employee.EmployeeID.Value;
									dtStatus.mMergedWithDiningTableID = targetParentDiningTableID;
									dtStatus.mMergeParentTableCount = childrenOnMergedTableCount;
								}
								else
								{
									dtStatus.mMergedByEmployeeID = 0;
									dtStatus.mMergedWithDiningTableID = 0;
									dtStatus.mMergeParentTableCount = 0;
								}
							}

							// A table that was itself a parent brings its children along: every
							// table whose parent is dt is re-pointed to the new target with the
							// same request, status and summary updates.
							if (merge)
							{
								// find children of merge table and update it as well
								foreach (TableSummaryEntry childTableEntry in OP.OpsContext.TableSummaryData.Values)
								{
									// found children
									if (childTableEntry.MergedWithDiningTableID == dt.DiningTableID)
									{
										DbDiningTable childDbTable = OP.DataStore.ReadDiningTableByNum((int)OP.CurrentWsRvcId, childTableEntry.TableNumber);
										if (childDbTable == null)
										{
											return new CommandResult(OpsText.EErrorIds.DINING_TABLE_NOT_FOUND);
										}

										CGwUpdateDiningTableMergeReq childReq = new CGwUpdateDiningTableMergeReq();
										{
											childReq.mDiningTableDbId = (int)childDbTable.DiningTableID;
											childReq.mDontNotify = false;
											childReq.mHierStrucID = (long)childDbTable.HierStrucID;
											childReq.mLastUpdateTime = DateTime.Now;
											childReq.mMergedByWorkstationID = OP.UwsDef.WorkstationID.Value;
											childReq.mRevCtrID = OP.CurrentWsRvcId.Value;
											childReq.mMergedByEmployeeID = OP.EmplSession.Employee.EmployeeID.Value;
											childReq.mMergedWithDiningTableID = targetParentDiningTableID;
											childReq.mMergeParentTableCount = childrenOnMergedTableCount;
										}

										CommandResult childOpResult = Update.DiningTableMerge(OP, childReq);
										if (childOpResult.IsFailed)
										{
											return childOpResult;
										}

										if (OP.DiningTableStatusList.ContainsKey((int)childDbTable.DiningTableID))
										{
											CGwDiningTableStatus dtStatus = this.OpsProcessor.DiningTableStatusList[(int)childDbTable.DiningTableID];
											dtStatus.mMergedByWorkstationID = OP.UwsDef.WorkstationID.Value;
											dtStatus.mMergedByEmployeeID = OP.EmplSession.Employee.EmployeeID.Value;
											dtStatus.mMergedWithDiningTableID = targetParentDiningTableID;
											dtStatus.mMergeParentTableCount = childrenOnMergedTableCount;
										}

										childTableEntry.MergeCount = 0;
										childTableEntry.MergedByWorkstationID = OP.UwsDef.WorkstationID.Value;
										childTableEntry.MergedByEmployeeID = OP.EmplSession.Employee.EmployeeID.Value;
										childTableEntry.MergedWithDiningTableID = targetParentDiningTableID;
									}
								}
							}
						}
					}
				}
			}

			// calculate children count on parent
			if (refreshDiningTableList)	// Merging OR Unmerging occurred
			{
				// Maps dining table id to table number, so status entries, which carry ids, can
				// reach summary entries keyed by table number. The new and old parent's MergeCount
				// is zeroed first so the loop below rebuilds it.
				Dictionary<long, int> romIdObjNumMap = new Dictionary<long, int>();
				foreach (TableSummaryEntry entry in OP.OpsContext.TableSummaryData.Values)
				{
					if (targetParentDiningTableID == entry.DiningTableID || mergedWithDiningTableId == entry.DiningTableID)
					{
						entry.MergeCount = 0;
					}
					romIdObjNumMap[(long)entry.DiningTableID] = entry.TableNumber;
				}
				// calculate MergeCount to parent
				foreach (CGwDiningTableStatus tableStatus in this.OpsProcessor.DiningTableStatusList.Values)
				{
					// Each status entry with a nonzero parent id is a child. Only children of the
					// new or old parent are counted, and both feed the same totals; two children
					// under the target give it MergeCount 2 and childrenOnMergedTableCount 2.
					if (tableStatus.mMergedWithDiningTableID > 0)	//not parent table, a child table
					{
						if (tableStatus.mMergedWithDiningTableID == targetParentDiningTableID
						|| tableStatus.mMergedWithDiningTableID == mergedWithDiningTableId) // merged with the parent table involved in merge/unmerge operation
						{
							if (romIdObjNumMap.ContainsKey(tableStatus.mMergedWithDiningTableID))
							{
								if (OP.OpsContext.TableSummaryData.ContainsKey(romIdObjNumMap[tableStatus.mMergedWithDiningTableID]))
								{
									TableSummaryEntry tableEntry = OP.OpsContext.TableSummaryData[romIdObjNumMap[tableStatus.mMergedWithDiningTableID]];
									tableEntry.MergeCount += 1;
									// Because when merge, both clients provide information with the same child table id,
									// the child table capacity might be added twice if not checked if merge is success.
									childrenOnMergedTableCount++;
									if (romIdObjNumMap.ContainsKey(tableStatus.mDiningTableDbId))
									{
										if (OP.OpsContext.TableSummaryData.ContainsKey(romIdObjNumMap[tableStatus.mDiningTableDbId]))
										{
											TableSummaryEntry mergeeTableEntry = OP.OpsContext.TableSummaryData[romIdObjNumMap[tableStatus.mDiningTableDbId]];
											// Each counted child takes the parent's name as
											// ParentName and adds its MaximumCovers to
											// combinedSeatingCapacity.
											mergeeTableEntry.ParentName = tableEntry.TableName;
											// Get aggregated capacity for children
											combinedSeatingCapacity += mergeeTableEntry.MaximumCovers;
										}
									}
								}
							}
						}
					}
				}
			}

			
			int countAfterOverride = 0;
			// For merge this is the target parent; for unmerge it is the last processed table's
			// former parent. If no summary entry has that id, no parent update is sent.
			TableSummaryEntry parentTableEntry = OP.OpsContext.TableSummaryData.Values.FirstOrDefault(x => x.DiningTableID == mergeParentDiningTableID);
			if (parentTableEntry != null)
			{
				DbDiningTable parentDbTable = OP.DataStore.ReadDiningTableByNum((int)OP.CurrentWsRvcId, parentTableEntry.TableNumber);
				CGwUpdateDiningTableMergeReq parentReq = new CGwUpdateDiningTableMergeReq();
				{
					parentReq.mDiningTableDbId = mergeParentDiningTableID;
					parentReq.mDontNotify = false;
					parentReq.mHierStrucID = (long)parentDbTable.HierStrucID;
					parentReq.mLastUpdateTime = DateTime.Now;
					parentReq.mMergedByWorkstationID = OP.UwsDef.WorkstationID.Value;
					parentReq.mRevCtrID = OP.CurrentWsRvcId.Value;
					parentReq.mMergedByEmployeeID = 0;
					parentReq.mMergedWithDiningTableID = 0;

					
					if (childrenOnMergedTableCount == 0)//all the merges were lifted therefore reset it to zero
					{
						countAfterOverride = 0;
					}
					else if(merge && OP.OpsContext.TableManagement.IsEnableJoinSeatingCapacity)
					{
						// When join seating capacity is enabled during a merge, the value the user
						// entered is used in place of the computed sum.
						countAfterOverride = coverCountOverride;
					}
					else	// not resetting then set it
					{
						// Otherwise the count is the children's covers plus the parent's own, so
						// children of 4 and 2 on a 6-top give 12.
						countAfterOverride = combinedSeatingCapacity + parentTableEntry.MaximumCovers;
					}
					//to be sent with the Update event
					parentReq.mMergeParentTableCount = countAfterOverride;

					//To update the UI grid TableSummaryListForDiningTable
					parentTableEntry.MergeParentTableCount = countAfterOverride;
				}

				// The parent request sets the parent's own merged-by employee and parent id to 0
				// and carries the new count; a failure returns before the refresh below.
				CommandResult opResult = Update.DiningTableMerge(OP, parentReq);
				if (opResult.IsFailed)
				{
					return opResult;
				}
			}
			if (refreshDiningTableList == true)
			{
				OP.UpdateWaitList();
				OP.OpsContext.SetTablesSummariesChangedSpecific();
				OP.UpdateStatusDataSet.RaiseEvent(
					new Elmetor.PosCore.EventNotifications.UpdateStatusDataEvent(OP.OpsContext.WorkstationID));
				// Runs after the specific change flag and status event, only when a merge or
				// unmerge took place.
				OP.OpsContext.SetTablesSummariesChanged();
			}

			return CommandResult.Success;
		}
	}

	/// <summary>
	/// Merge entry point: the table in the command text goes under the parent from the arguments or
	/// prompt.
	/// </summary>
	internal class DiningTableMerge : DiningTableMergeBase
	{
		protected override CommandResult RunCommand()
		{
			return MergeUnmergeTable(true);
		}
	}

	/// <summary>
	/// Unmerge entry point: the table in the command text and any selected tables are detached from
	/// their parent.
	/// </summary>
	internal class DiningTableUnmerge : DiningTableMergeBase
	{
		protected override CommandResult RunCommand()
		{
			return MergeUnmergeTable(false);
		}
	}

	/// <summary>
	/// Sets a table's current course number, with the table number taken from the command text and
	/// the course number from the arguments.
	/// </summary>
	internal class DiningTableCourseNum : CommandHandlerBase
	{
		protected override bool AllowedWithNoEmployee()
		{
			return false;
		}

		protected override bool AllowedWithNoTransaction()
		{
			return true;
		}

		protected override CommandResult AllowCommand()
		{
			return CommandResult.Success;
		}

		/// <summary>
		/// Returns BARCODE_FORMAT_ERROR when either number is missing or unparseable. When
		/// UpdateTableOnKDSBumpEvent is true the table loop is skipped, but summaries are still
		/// flagged and the status event raised.
		/// </summary>
		protected override CommandResult RunCommand()
		{
			if ((InitiatingCommand.Text == null)
			||  (InitiatingCommand.Text.Length == 0))
			{
				return new CommandResult(OpsText.EErrorIds.BARCODE_FORMAT_ERROR);
			}

			int tableNum = 0;
			
			if (Elmetor.PosCore.Common.Classes.CF.TryParse(InitiatingCommand.Text, out tableNum) == false)
			{
				return new CommandResult(OpsText.EErrorIds.BARCODE_FORMAT_ERROR);
			}

			int courseNum = 0;
			
			if (Elmetor.PosCore.Common.Classes.CF.TryParse(InitiatingCommand.Arguments, out courseNum) == false)
			{
				return new CommandResult(OpsText.EErrorIds.BARCODE_FORMAT_ERROR);
			}

			if (OP.TransactionState.RvcParm.GMS.UpdateTableOnKDSBumpEvent == false)
			{
				foreach (TableSummaryEntry t in OP.OpsContext.TableSummaryData.Values)
				{
					if (t.TableNumber == tableNum)
					{
						// An unchanged course number returns Success immediately, without flagging
						// summaries or raising the event.
						if (t.CourseNum != courseNum)
						{
							// If Event is not tied too update table dining table status automatically; a command will be fired to handle it.
							DbDiningTable dt = DS.ReadDiningTableByNum((int)OP.CurrentWsRvcId, t.TableNumber);
							if (dt == null)
							{
								return new CommandResult(OpsText.EErrorIds.DINING_TABLE_NOT_FOUND);
							}

							CGwUpdateDiningTableCourseNumReq req = new CGwUpdateDiningTableCourseNumReq();
							req.mDiningTableDbId = (int)dt.DiningTableID;
							req.mDontNotify = false;
							req.mHierStrucID = (long)dt.HierStrucID;
							req.mLastUpdateTime = DateTime.Now;
							req.mCourseNum = courseNum;
							req.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
							req.mRevCtrID = OP.CurrentWsRvcId.Value;

							CommandResult opResult = Update.DiningTableCourseNum(OP, req);
							if (opResult.IsFailed)
							{
								return opResult;
							}

							// Set alert color with the course number if it has changed.
							if (t.CourseNum != courseNum)
							{
								t.CourseNum = courseNum;

								// Color and image come from the course definition only when one
								// exists for this number; otherwise the previous color and image
								// stay.
								if (OP.TransactionState.DiningCourseDefs.ContainsKey(courseNum))
								{
									DbDiningCourse course = OP.TransactionState.DiningCourseDefs[courseNum];
									t.CourseColor = course.CourseColor;
									t.CourseImageName = course.CourseImageName;
								}
							}

							// Update dining table status list as well to make same change for WaitList agent
							if (OP.DiningTableStatusList.ContainsKey((int)dt.DiningTableID))
							{
								CGwDiningTableStatus dtStatus = this.OpsProcessor.DiningTableStatusList[(int)dt.DiningTableID];
								dtStatus.mCourseNum = courseNum;
							}

							// Update Dining Course Number Alert record
							CGwUpdateDiningTableCourseNumberAlertReq alertReq = new CGwUpdateDiningTableCourseNumberAlertReq();
							// The alert record stores the time, the course number and alert type
							// 1, and mDeleteRecords false keeps existing records.
							alertReq.mWorkstationDbId = OP.UwsDef.WorkstationID.Value;
							alertReq.mDiningTableDbId = (int)dt.DiningTableID;
							alertReq.mAlertTime = DateTime.Now;
							alertReq.mCourseNumber = courseNum;

							// The alert name is that of the first course whose ObjectNumber equals
							// the course number; with no match it is left unset.
							IList courses = OP.DataStore.ReadAllDiningCourses();
							foreach (DbDiningCourse course in courses)
							{
								if (course.ObjectNumber == courseNum)
								{
									alertReq.mAlertName = course.Name.ToString();
									break;
								}
							}

							// A check guid is attached only while a check is active.
							if (OP.CheckTransactionIsActive)
								alertReq.mCheckGuid = CS.GuestCheck.Guid;
							alertReq.mRVCHierStrucId = (long)dt.HierStrucID;
							alertReq.mHeirStrucId = (long)dt.HierStrucID;
							alertReq.mDeleteRecords = false;
							alertReq.mAlertType = 1;
							alertReq.mRevCtrID = OP.OpsContext.RvcID;

							// If any check summary is on this table and a check is active, the
							// wait-list record is looked up once by the active check's guid
							// (CS.GuestCheck.Guid); a failed lookup leaves mGMSRecordGuid unset.
							foreach (CheckSummaryData chkSum in OP.OpsContext.FullCheckSummaryDataList)
							{
								if (t.TableNumber == chkSum.TableNumber && OP.CheckTransactionIsActive)
								{
									CommandResult result = Update.GetWaitListEntryByCheckGuid(this.OpsProcessor, CS.GuestCheck.Guid);
									if (!result.IsSuccess)
									{
										break;
									}
									
									alertReq.mGMSRecordGuid = ((TableRequestDO)result.Data).RecordGuidString;
									break;
								}
							}

							// An alert failure is only logged, since the course number update has
							// already succeeded.
							CommandResult alertResult = Update.DiningTableCourseNumberAlert(OP, alertReq);
							if (alertResult.IsFailed)
							{
								CoreLogging.LogAlways("Falied calling method DinningTableCourseNumberAlert.");
							}
						}
						else
						{
							return CommandResult.Success;
						}
					}
				}
			}
			// Also reached when no table matched or the loop was skipped.
			OP.OpsContext.SetTablesSummariesChangedSpecific();
			OP.UpdateStatusDataSet.RaiseEvent(
					new Elmetor.PosCore.EventNotifications.UpdateStatusDataEvent(OP.OpsContext.WorkstationID));

			return CommandResult.Success;
		}
	}

	/// <summary>
	/// Accepts the command when an employee is signed in and does nothing else; RunCommand always
	/// returns Success.
	/// </summary>
	internal class SeatingLayoutOk : CommandHandlerBase
	{
		protected override bool AllowedWithNoEmployee()
		{
			return false;
		}

		protected override bool AllowedWithNoTransaction()
		{
			return true;
		}

		protected override CommandResult AllowCommand()
		{
			return CommandResult.Success;
		}

		protected override CommandResult RunCommand()
		{
			return CommandResult.Success;
		}
	}
}
