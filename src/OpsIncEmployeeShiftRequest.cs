/*
 * An employee picker whose OK action advances the selected employee's shift. When the session's
 * time clock is enabled, it first runs the automatic clock-out and clock-in using the employee's
 * own revenue center parameters. Unless that clocked the employee out, it increments the shift
 * number in the employee's revenue center and saves it. The list is then refreshed in place on PMC
 * displays, or the request is cancelled and rerun on others.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore;

using System.Windows.Forms;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common.Classes;


namespace Elmetor.Ops
{
    public class OpsIncEmployeeShiftRequest : OpsEmployeeRequest
    {
        public OpsIncEmployeeShiftRequest(TranslatedText tt)
            : base(tt)
        {
        }

        // Initialize All External Text
        protected override void InitTranslatableContent()
        {
            base.InitTranslatableContent();
            _Edit = new TransTextString(OpsText.ESelectCashierIds.Button_Edit, _TranslatedText);
            _RevCtrHeader = new TransTextString(OpsText.ESelectCashierIds.Num_Rvcs, _TranslatedText);
        }

        /// <summary>
        /// Always returns false. The dialog stays open after a shift increment, and the refresh is
        /// done here instead.
        /// </summary>
        protected override bool OnOk()
        {
            if ((SelectedEmployee != null) && (SelectedEmployee.m_emplDef != null))
            {
                bool bAutoClockOut = false;
                bool bAutoClockIn = false;
                CheckSession session = OpsContext.OpsProcessor.CheckSession;
                if ((session != null) && (session.PropertyParm.Timeclock.TimeClockEnabled))
                {
                    DbRevenueCenterParameter revCtrParm = session.RvcParm;

                    // The session's RVC parameters are used only when the employee belongs to the
                    // session's revenue center. Otherwise the employee's own center's parameters
                    // are read from the data store.
                    if (SelectedEmployee.m_emplDef.RevCtrID != session.RvcConfig.RevCtrID)
                    {
                        revCtrParm = OpsContext.DataStore.ReadRevenueCenterParameter(SelectedEmployee.m_emplDef.RevCtrID) as DbRevenueCenterParameter;
                    }
                    if (Operations.LaborSupport.ClockOutAndInAuto(OpsContext.OpsProcessor, SelectedEmployee.m_emplDef, revCtrParm, out bAutoClockOut, out bAutoClockIn).IsFailed)
                    {
                        OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.Employee_Access_Error);
                        return false;
                    }
                }
                // Also true when the time clock is disabled or no session exists, so in those
                // cases the shift is incremented directly.
                if (!bAutoClockOut)
                {
                    ShiftInfo shift = SelectedEmployee.GetShiftInfo();
                    // With no stored shift info, a new ShiftInfo is incremented and saved for the
                    // employee's revenue center.
                    if (shift == null)
                        shift = new ShiftInfo();
                    shift.RevCtrID = SelectedEmployee.m_emplDef.RevCtrID;
                    shift.ShiftNumber++;

                    if (Posting.Update.UpdateEmployeeShift(OpsContext.OpsProcessor, SelectedEmployee.m_emplDef, shift).IsFailed)
                    {
                        OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.Emp_Shift_Not_Updated);
                        return false;
                    }
                }
                if (OpsContext.GetDisplayType() == OpsDisplayType.PMC)
                {
                    _EmployeeList.UpdateSelected();
                }
                else
                {
                    // On non-PMC displays, the current run is cancelled through its own command
                    // handling and the same request is run again to show updated data.
                    OpsCommand cmd = new OpsCommand(OpsCommandType.DialogCancel);
                    OnProcessCommand(cmd);
                    OpsContext.OpsProcessor.RunRequest(this);
                }

            }
            return false;
        }
    }
}
