using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.TableManagement
{
    /// <summary>
    /// Maps an employee to the colour stored on their operator record; the per-employee table
    /// counts it adjusts live in the processor's maps, not in this class.
    /// </summary>
    class EmployeeColorAssign
    {
        private const int DEFAULT_COLOR = -1; // Default color to use as stub 
        private OpsProcessor OpsProc;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="OpsProcessor"></param>
        public EmployeeColorAssign(OpsProcessor OpsProcess)
        {
            OpsProc = OpsProcess;

            InitializeColorUsage();
        }
        /// <summary>
        /// Color use initialization
        /// </summary>
        private void InitializeColorUsage()
        {

        }
        /// <summary>
        /// Given an employee and the current state of server colors in the layout,
        /// return an int, which is the next color that should be used.  A value of
        /// -1 indicates that no color needs to be used.
        /// </summary>
        /// <param name="EmployeeID"></param>
        /// <returns></returns>
        public int AssignEmployeeColor(long EmployeeID, OpsProcessor OpsProc)
        {
            int color = DEFAULT_COLOR;

            // Null processor or non-positive IDs skip the lookup and return -1, meaning no colour.
            if (OpsProc != null && EmployeeID > 0)
            {
                //Get OPS Operator record
                DbOperator dbOp = OpsProc.OpsContext.DataStore.ReadOperatorByEmployeeID(OpsProc.OpsContext.RvcID,
                    new PosCore.DataStore.DbRecords.DbKey.EmployeeID(EmployeeID));

                if (dbOp != null)
                {
                    // A stored colour of zero is treated as unset, so the caller gets
                    // DEFAULT_COLOR (-1) rather than 0.
                    color = (dbOp.EmployeeColor != 0x0) ? dbOp.EmployeeColor : DEFAULT_COLOR;
                }
            }

            return color;
        }
        /// <summary>
        /// Decrement the number of times the given user has tables --
        /// possibly release the color
        /// </summary>
        /// <param name="EmployeeID"></param>
        public void ReleaseEmployeeColor(long EmployeeID, OpsProcessor OpsProc)
        {
            //Look for the employee in the COlorMap
            EmployeeTableAssignment empTableAssignment = null;

            foreach (KeyValuePair<long, EmployeeTableAssignment> pair in OpsProc.empColorMap)
            {
               // Each employee appears at most once, as the map key.
               if (EmployeeID.Equals(pair.Key))
               {
                   empTableAssignment = pair.Value;
                   // The decremented count is written back by the remove and re-add below, which
                   // replaces the entry under the same key.
                   empTableAssignment.AssignedTableNum--;

                   if (empTableAssignment.AssignedTableNum == 0)
                   {
                       // The employee's last table is gone, so the usage count for their colour
                       // drops by one.
                       foreach (KeyValuePair<int, int> keyvalue in OpsProc.colorUsageMap)
                       {
                           if (empTableAssignment.EmployeeColor == keyvalue.Key)
                           {
                               // Remove and re-add replace the value; the break right after keeps
                               // the modified dictionary from being enumerated again.
                               OpsProc.colorUsageMap.Remove(keyvalue.Key);
                               OpsProc.colorUsageMap.Add(keyvalue.Key, keyvalue.Value - 1);
                               break;
                           }
                       }

                       // Removing from the map being enumerated is only done just before break, so
                       // the enumerator is never advanced afterwards.
                       OpsProc.empColorMap.Remove(pair.Key);
                       break;
                   }
                   else
                   {
                       OpsProc.empColorMap.Remove(pair.Key);
                       OpsProc.empColorMap.Add(pair.Key, empTableAssignment);
                       break;
                   }    
               }
            }
        }
        /// <summary>
        /// Reset the Employee colors
        /// </summary>
        /// <param name="OpsProc"></param>
        public void ResetEmployeeColor(OpsProcessor OpsProc)
        {
            InitializeColorUsage();

            //Clear the empColorMap
            OpsProc.empColorMap.Clear();
        }

        /// <summary>
        /// Reconstructs the productionassig employee colors from the
        /// table summary data that is read in from the guest checks
        /// saved in the POS when starting up OPS
        /// </summary>
        /// <param name="OpsProc"></param>
        public void ReconstructEmployeeColors(OpsProcessor OpsProc)
        {
            // Clearing first means colours are rebuilt only from tables that currently have an
            // employee.
            ResetEmployeeColor(OpsProc);
            
            foreach (int tableNum in OpsProc.OpsContext.TableSummaryData.Keys)
            {
                // This check always passes, since the key comes from the same collection.
                if (OpsProc.OpsContext.TableSummaryData.ContainsKey(tableNum))
                {
                    TableSummaryEntry entry = OpsProc.OpsContext.TableSummaryData[tableNum];

                    // Tables with no employee keep whatever colour they already have.
                    if (entry.EmployeeID != 0)
                    {
                        entry.EmployeeColor = AssignEmployeeColor(entry.EmployeeID, OpsProc);
                    }
                }
            }
        }
        /// <summary>
        /// Reconstructs the productionassig employee colors from the
        /// table summary data that is read in from the guest checks
        /// saved in the POS when starting up OPS
        /// </summary>
        /// <param name="OpsProc"></param>
        public void ReconstructEmployeeLayoutColors(OpsProcessor OpsProc)
        {
            // Same as ReconstructEmployeeColors, but colours follow the seating-mode employee
            // instead of the check owner.
            ResetEmployeeColor(OpsProc);

            foreach (int tableNum in OpsProc.OpsContext.TableSummaryData.Keys)
            {
                if (OpsProc.OpsContext.TableSummaryData.ContainsKey(tableNum))
                {
                    TableSummaryEntry entry = OpsProc.OpsContext.TableSummaryData[tableNum];

                    if (entry.SeatingModeEmployeeID != 0)
                    {
                        entry.EmployeeColor = AssignEmployeeColor(entry.SeatingModeEmployeeID, OpsProc);
                    }
                }
            }
        }
    }
}
