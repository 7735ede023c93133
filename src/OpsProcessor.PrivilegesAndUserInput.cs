/*
 * Holds the operator-facing checks and prompts of the OPS processor: checking sign-in credentials
 * against the workstation's authentication mode, checking role privileges, and reading numbers,
 * dates, times, strings, employees and amounts from the user. The credential check reads the
 * authentication records collected in m_AuthenticationType and clears that list when it accepts.
 * The privilege checks first try the signed-in employee's role. If that role lacks a privilege,
 * they loop on GetAuthorization, which prompts for an authorizing employee ID, until a qualifying
 * employee is entered or the prompt is cancelled. The input helpers wrap a request object, run it
 * through RunRequest and treat a false result as cancellation, often re-prompting on invalid
 * entries. The amount helpers return their value through CheckSession.LineTotals.Price, so calling
 * them overwrites that field.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Transaction;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.Ops.Operations;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops;
using Elmetor.Ops.OpsText;
using ELMETOR.myLabor.Proxy.Parameters;
using System.Security;
using ELMETOR.ElmetorFingerPrintDeviceSupport;
using Elmetor.Engage.Hosting;
using Elmetor.Ops.State;

namespace Elmetor.Ops
{
    internal partial class OpsProcessor : IOpsProcessor, IPrintStateProvider, IHostApplication
    {
        /// <summary>
        /// Returns true when the collected credentials satisfy the workstation's mode, and false
        /// after showing an error otherwise. The first matching mode flag is used, so the branch
        /// order decides precedence. On success the record list is always cleared. On some failures
        /// it is kept, so a later entry can add the missing half of a pair.
        /// </summary>
        public bool CheckWorkstationAuthenticationNeeds()
        {
            // With this flag set, any set of records, including an empty one, is accepted.
            if (CheckSession.UwsDef.UwsDoesNotCareHowWeSignIn)
            {
                m_AuthenticationType.Clear();
                return true;
            }

            if (CheckSession.UwsDef.EmplMagReqd)
            {
                if (m_AuthenticationType.Find(item => item.AuthenticationType == EAuthenticationTypeIds.MAGCARD) != null)
                {
                    m_AuthenticationType.Clear();
                    return true;
                }
                ShowError(EErrorIds.INVALID_MAGCARD_ID);
            }
            else if (CheckSession.UwsDef.AuthenticateUsingFingerPrintOnly)
            {
                // Whenever the scanner is not connected, this fingerprint mode accepts with no
                // credential check at all. The same applies to the employee-and-fingerprint and
                // magcard-and-fingerprint modes.
                if (!IsFingerPrintScannerConnected())
                {
                    m_AuthenticationType.Clear();
                    return true;
                }
                if (m_AuthenticationType.Find(item => item.AuthenticationType == EAuthenticationTypeIds.FINGERPRINT_ID) != null)
                {
                    m_AuthenticationType.Clear();
                    return true;
                }
                ShowError(EErrorIds.INVALID_FINGERPRINT_ID);
            }
            else if (CheckSession.UwsDef.AuthenticateUsingEmployeeIDANDFingerPrint)
            {
                if (!IsFingerPrintScannerConnected())
                {
                    m_AuthenticationType.Clear();
                    return true;
                }
                // The pairing flag is recomputed at every employee or fingerprint record by
                // comparing its ID with the previous such record, so only the last two count. For
                // example, [EMPLOYEE_ID "42", FINGERPRINT_ID "42"] ends true, [EMPLOYEE_ID "42",
                // FINGERPRINT_ID "7"] ends false, and [EMPLOYEE_ID "42", FINGERPRINT_ID "42",
                // FINGERPRINT_ID "9"] ends false.
                bool bEmployeeID = false;
                bool bFingerPrint = false;
                bool BothEmplFinger = false;
                string id = string.Empty;
                foreach (AuthenticationRecord item in m_AuthenticationType)
                {
                    if (item.AuthenticationType == EAuthenticationTypeIds.EMPLOYEE_ID || item.AuthenticationType == EAuthenticationTypeIds.EMPLOYEE_OBJ)
                    {
                        bEmployeeID = true;
                    }
                    else if (item.AuthenticationType == EAuthenticationTypeIds.FINGERPRINT_ID)
                    {
                        bFingerPrint = true;
                    }
                    if (item.AuthenticationType == EAuthenticationTypeIds.EMPLOYEE_ID || item.AuthenticationType == EAuthenticationTypeIds.EMPLOYEE_OBJ || item.AuthenticationType == EAuthenticationTypeIds.FINGERPRINT_ID)
                    {
                        if (id == item.AuthenticationID)
                        {
                            BothEmplFinger = true;
                        }
                        else
                        {
                            BothEmplFinger = false;
                        }
                        id = item.AuthenticationID;
                    }
                }
                // Acceptance needs both credential kinds plus a matching last pair. Two
                // fingerprint records with the same ID set the pairing flag but still fail,
                // because no employee record is present.
                if (bEmployeeID & bFingerPrint & BothEmplFinger)
                {
                    m_AuthenticationType.Clear();
                    return true;
                }
                else
                {
                    // If neither credential was entered, or both were entered but for different
                    // IDs, the list is cleared. When exactly one kind is present, the list is kept
                    // so the other kind can be added and checked on the next call.
                    if (!bEmployeeID && !bFingerPrint)
                    {
                        ShowError(EErrorIds.INVALID_EMPLOYEE_AND_FINGERPRINT_ID);
                        m_AuthenticationType.Clear();
                    }
                    else if (!bEmployeeID)
                    {
                        ShowError(EErrorIds.INVALID_EMPLOYEE_ID_FOR_FINGERPRINT);
                    }
                    else if (!bFingerPrint)
                    {
                        ShowError(EErrorIds.INVALID_FINGERPRINT_ID);
                    }
                    else if (!BothEmplFinger)
                    {
                        ShowError(EErrorIds.FINGERPRINT_UNREGISTERED_FOR_EMPLOYEE);
                        m_AuthenticationType.Clear();
                    }
                }
            }
            else if (CheckSession.UwsDef.AuthenticateUsingEmployeeIDORFingerPrint)
            {
                // In this mode any single employee-ID, employee-object or fingerprint record is
                // enough, and IDs are not compared. The scanner state is not consulted.
                bool bEmployeeID = false;
                bool bFingerPrint = false;
                foreach (AuthenticationRecord item in m_AuthenticationType)
                {
                    if (item.AuthenticationType == EAuthenticationTypeIds.EMPLOYEE_ID || item.AuthenticationType == EAuthenticationTypeIds.EMPLOYEE_OBJ)
                    {
                        bEmployeeID = true;
                    }
                    else if (item.AuthenticationType == EAuthenticationTypeIds.FINGERPRINT_ID)
                    {
                        bFingerPrint = true;
                    }
                }
                if (bEmployeeID | bFingerPrint)
                {
                    m_AuthenticationType.Clear();
                    return true;
                }
                else
                {
                    ShowError(EErrorIds.INVALID_EMPLOYEE_AND_FINGERPRINT_ID);
                }
            }
            else if (CheckSession.UwsDef.AuthenticateUsingMagCardORFingerPrint)
            {
                // Either a magcard or a fingerprint record is accepted, with no ID comparison. On
                // failure the list is left as it is.
                bool bMagCard = false;
                bool bFingerPrint = false;
                foreach (AuthenticationRecord item in m_AuthenticationType)
                {
                    if (item.AuthenticationType == EAuthenticationTypeIds.MAGCARD)
                    {
                        bMagCard = true;
                    }
                    else if (item.AuthenticationType == EAuthenticationTypeIds.FINGERPRINT_ID)
                    {
                        bFingerPrint = true;
                    }
                }
                if (bMagCard | bFingerPrint)
                {
                    m_AuthenticationType.Clear();
                    return true;
                }
                else
                {
                    ShowError(EErrorIds.INVALID_MAGCARD_AND_FINGERPRINT_ID);
                }
            }
            else if (CheckSession.UwsDef.AuthenticateUsingMagCardANDFingerPrint)
            {
                // Mirrors the employee-and-fingerprint branch, with magcard records in place of
                // employee records. The pairing flag again reflects only whether the last two
                // magcard or fingerprint records carry the same ID.
                bool bFingerPrint = false;
                bool bMagCard = false;
                bool BothMagCardFinger = false;
                string id = string.Empty;

                if (!IsFingerPrintScannerConnected())
                {
                    m_AuthenticationType.Clear();
                    return true;
                }
                foreach (AuthenticationRecord item in m_AuthenticationType)
                {
                    if (item.AuthenticationType == EAuthenticationTypeIds.FINGERPRINT_ID)
                    {
                        bFingerPrint = true;
                    }
                    else if (item.AuthenticationType == EAuthenticationTypeIds.MAGCARD)
                    {
                        bMagCard = true;
                    }
                    if (item.AuthenticationType == EAuthenticationTypeIds.FINGERPRINT_ID || item.AuthenticationType == EAuthenticationTypeIds.MAGCARD)
                    {
                        if (id == item.AuthenticationID)
                        {
                            BothMagCardFinger = true;
                        }
                        else
                        {
                            BothMagCardFinger = false;
                        }
                        id = item.AuthenticationID;
                    }
                }
                if (bMagCard & bFingerPrint & BothMagCardFinger)
                {
                    m_AuthenticationType.Clear();
                    return true;
                }
                else
                {
                    // The clearing rule matches the employee branch. Missing both kinds or a
                    // mismatched pair clears the list, while a single missing kind keeps it.
                    if (!bMagCard && !bFingerPrint)
                    {
                        ShowError(EErrorIds.INVALID_MAGCARD_AND_FINGERPRINT_UNREGISTERED);
                        m_AuthenticationType.Clear();
                    }
                    else if (!bMagCard)
                    {
                        ShowError(EErrorIds.INVALID_MAGCARD);
                    }
                    else if (!bFingerPrint)
                    {
                        ShowError(EErrorIds.INVALID_FINGERPRINT_ID);
                    }
                    else if (!BothMagCardFinger)
                    {
                        ShowError(EErrorIds.FINGERPRINT_UNREGISTERED_FOR_MAGSTRIP);
                        m_AuthenticationType.Clear();
                    }
                }
            }
            else
            {
                // No authentication mode flag is set, so sign-in needs no extra credential.
                m_AuthenticationType.Clear();
                return true;
            }
            // Reached only after one of the error branches above.
            return false;
        }

        /// <summary>
        /// Reads the connection flag of the fingerprint device support singleton. The
        /// fingerprint-based modes use a false result to skip credential checking.
        /// </summary>
        private bool IsFingerPrintScannerConnected()
        {
            if (ELMETOR.ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.bFingerPrintConnected)
            { return true; }
            else { return false; }
        }

        /// <summary>
        /// Single-privilege shortcut: wraps the privilege in a one-element array, uses
        /// ACCESS_DENIED as the denial message and discards the authorizing employee.
        /// </summary>
        public bool CheckEmployeeSupervisorPriv(SupervisorPrivileges sp, EAuthorizationIds authId)
        {
            DbEmployee empDef;

            return CheckEmployeeSupervisorPriv(new SupervisorPrivileges[] { sp }, authId, out empDef, EErrorIds.ACCESS_DENIED);
        }

        /// <summary>
        /// Runs the check between PauseMacro and UnpauseMacro. ResetMacro(false) is called only
        /// when the result is false, meaning the check was denied, cancelled or vetoed by an
        /// authorization event. authEmpDef is the signed-in employee when that employee's own role
        /// passed, and otherwise the employee entered at the prompt.
        /// </summary>
        public bool CheckEmployeeSupervisorPriv(SupervisorPrivileges[] pp, EAuthorizationIds authId, out DbEmployee authEmpDef, EErrorIds errorMsg)
        {
            PauseMacro();
            bool raiseEvent = DoCheckEmployeeSupervisorPriv(pp, authId, out authEmpDef, errorMsg);
            UnpauseMacro();
            if (!raiseEvent)
            {
                ResetMacro(false);
            }
            return raiseEvent;
        }

        /// <summary>
        /// Looks only at the signed-in employee's role and never prompts for another employee. When
        /// nobody is signed in the result is false, and the macro is reset.
        /// </summary>
        public bool CheckEmployeeSupervisorPrivForWorkstationControl(SupervisorPrivileges sp, EAuthorizationIds authId)
        {
            PauseMacro();
            bool privilege = false;
            if (CheckSession.EmplSession.EmployeeSignedIn)
            {
                privilege = CheckSession.EmplSession.RolePrivileges.GetPrivilege(sp);
            }

            UnpauseMacro();
            if (!privilege)
            {
                ResetMacro(false);
            }


            return privilege;
        }

        /// <summary>
        /// Every privilege in pp must be granted. An empty array passes immediately for a signed-in
        /// employee. When the signed-in role passes, no authorization event is raised. Otherwise
        /// the loop prompts until an employee whose role grants all privileges is entered; only
        /// cancellation or an event veto returns false.
        /// </summary>
        bool DoCheckEmployeeSupervisorPriv(SupervisorPrivileges[] pp, EAuthorizationIds authId, out DbEmployee authEmplDef, EErrorIds errorMsg)
        {
            var ses = CheckSession;
            bool privilege = true;

            // Pre-set so the out value is the signed-in employee on the early return. It is
            // overwritten by GetAuthorization when a prompt is needed.
            authEmplDef = CheckSession.EmplSession.Employee;
            if (ses.EmplSession.EmployeeSignedIn)
            {
                for (int i = 0; i < pp.Length; i++)
                {
                    if (!ses.EmplSession.RolePrivileges.GetPrivilege(pp[i]))
                    {
                        privilege = false;
                        break;
                    }
                }
                if (privilege)
                {
                    return true;
                }
            }

            DbRolePrivilegeSet rolePrivileges;
            while (true)
            {
                if (!GetAuthorization(authId, out rolePrivileges, out authEmplDef))
                {
                    return false;
                }

                privilege = true;
                for (int i = 0; i < pp.Length; i++)
                {
                    if (!rolePrivileges.GetPrivilege(pp[i]))
                    {
                        privilege = false;
                        break;
                    }
                }

                if (privilege)
                {
                    // The authorization id, not the privilege, is what the event reports. A
                    // handler that rejects the preview or main event turns an otherwise granted
                    // privilege into a false result.
                    if (!RaiseAuthEvent(authEmplDef, authId))
                    {
                        return false;
                    }

                    return true;
                }

                // A wrong employee does not end the check. The caller's error is shown, and the
                // next loop pass prompts again.
                ShowError(errorMsg);
            }
        }

        /// <summary>
        /// Prompts for an employee ID number until it names a known employee who meets any clock-in
        /// requirement. Returns false on cancel, or when no role privilege set can be read.
        /// rolePrivileges starts as an empty set, so callers get a non-null value on cancel. It is
        /// null only when the data store returns null.
        /// </summary>
        bool GetAuthorization(EAuthorizationIds authId, out DbRolePrivilegeSet rolePrivileges, out DbEmployee authEmplDef)
        {
            authEmplDef = null;
            rolePrivileges = new DbRolePrivilegeSet();
            while (true)
            {
                EmployeeIDNumberRequest request = new EmployeeIDNumberRequest();
                request.Title = new TransTextString(ETitlesIds.SYSTEM, Text);
                request.Prompt = new TransTextString(authId, Text);
                // Each run of the prompt is bracketed by PauseMacro and UnpauseMacro, and the
                // unpause also happens on the cancel path.
                PauseMacro();
                if (!RunRequest(request))
                {
                    UnpauseMacro();
                    return false;
                }
                UnpauseMacro();

                // An unknown ID shows EMPLOYEE_NOT_FOUND and loops back to the prompt rather than
                // failing.
                authEmplDef = DataStore.ReadEmployeeByIdNumber(request.Value);
                if (authEmplDef == null)
                {
                    ShowError(EErrorIds.EMPLOYEE_NOT_FOUND);
                    continue;
                }

                rolePrivileges = DataStore.ReadRolePrivilegesByEmployee(authEmplDef.EmployeeID);
                if (rolePrivileges == null)
                {
                    return false;
                }

                // Clock-in is enforced only when all three hold: the time clock is enabled, the
                // property requires clock-in for authorization, and this employee's role carries
                // REQUIRE_CLOCK_IN.
                if (CheckSession.PropertyParm.Timeclock.TimeClockEnabled &&
                    CheckSession.PropertyParm.General.EnableClockInRequiredForAuthorization &&
                    rolePrivileges.GetPrivilege(TransactionPrivileges.REQUIRE_CLOCK_IN))
                {

                    bool dbErr;
                    EmployeeClockInState employeeClockInState = null;
                    // The employee is accepted when the labor check succeeds and either returns no
                    // state, reports RequestedEmployeeClockStateNotPreferred, or reports the
                    // employee as clocked in. An invalid ID, a clocked-out employee or a failed
                    // check shows an error and prompts again.
                    if (LaborSupport.CheckClockedIn(this, authEmplDef, out dbErr, ref employeeClockInState).IsSuccess)
                    {
                        if (employeeClockInState == null)
                        {
                            break;
                        }
                        else if (employeeClockInState.Status == ValidateEmpIDStatus.EmployeeIDInvalid)
                        {
                            ShowError(EErrorIds.EMPLOYEE_NOT_FOUND);
                        }
                        else if (employeeClockInState.Status ==
                            ValidateEmpIDStatus.RequestedEmployeeClockStateNotPreferred ||
                            employeeClockInState.ClockedIn)
                        {
                            break;
                        }
                        else
                        {
                            ShowError(EErrorIds.EMPLOYEE_NOT_IN_CLOCK);
                        }
                    }
                    else
                    {
                        ShowError(EErrorIds.EMPLOYEE_NOT_IN_CLOCK);
                    }
                }
                else
                {
                    break;
                }

            }
            return true;
        }

        /// <summary>
        /// Convenience overload that discards the authorizing employee.
        /// </summary>
        public bool CheckEmployeePmcPriv(PmcPrivileges[] pp, EAuthorizationIds authId)
        {
            DbEmployee authEmplDef;

            return CheckEmployeePmcPriv(pp, authId, out authEmplDef);
        }
        /// <summary>
        /// Same macro handling as the supervisor check. ResetMacro(false) is called only when the
        /// check is denied, cancelled or vetoed.
        /// </summary>
        public bool CheckEmployeePmcPriv(PmcPrivileges[] pp, EAuthorizationIds authId, out DbEmployee authEmpDef)
        {
            PauseMacro();
            bool raiseEvent = DoCheckEmployeePmcPriv(pp, authId, out authEmpDef);
            UnpauseMacro();
            if (!raiseEvent)
            {
                ResetMacro(false);
            }
            return raiseEvent;
        }

        /// <summary>
        /// Same flow as DoCheckEmployeeSupervisorPriv, but the denial message is always
        /// ACCESS_DENIED. A prompted employee whose role grants every privilege still needs both
        /// authorization events to pass.
        /// </summary>
        bool DoCheckEmployeePmcPriv(PmcPrivileges[] pp, EAuthorizationIds authId, out DbEmployee authEmplDef)
        {
            var ses = CheckSession;
            bool privilege = true;

            authEmplDef = CheckSession.EmplSession.Employee;
            if (ses.EmplSession.EmployeeSignedIn)
            {
                for (int i = 0; i < pp.Length; i++)
                {
                    if (!ses.EmplSession.RolePrivileges.GetPrivilege(pp[i]))
                    {
                        privilege = false;
                        break;
                    }
                }
                if (privilege)
                {
                    return true;
                }
            }

            DbRolePrivilegeSet rolePrivileges;
            while (true)
            {
                if (!GetAuthorization(authId, out rolePrivileges, out authEmplDef))
                {
                    return false;
                }

                privilege = true;
                for (int i = 0; i < pp.Length; i++)
                {
                    if (!rolePrivileges.GetPrivilege(pp[i]))
                    {
                        privilege = false;
                        break;
                    }
                }

                if (privilege)
                {
                    if (!RaiseAuthEvent(authEmplDef, authId))
                    {
                        return false;
                    }

                    return true;
                }

                ShowError(EErrorIds.ACCESS_DENIED);
            }
        }

        /// <summary>
        /// Convenience overload that discards the authorizing employee.
        /// </summary>
        public bool CheckEmployeeGMSPriv(GMSPrivileges[] gp, EAuthorizationIds authId)
        {
            DbEmployee authEmplDef;

            return CheckEmployeeGMSPriv(gp, authId, out authEmplDef);
        }
        /// <summary>
        /// Same macro handling as the other privilege checks: the macro is reset only on a false
        /// result.
        /// </summary>
        public bool CheckEmployeeGMSPriv(GMSPrivileges[] gp, EAuthorizationIds authId, out DbEmployee authEmpDef)
        {
            PauseMacro();
            bool raiseevent = DoCheckEmployeeGMSPriv(gp, authId, out authEmpDef);
            UnpauseMacro();
            if (!raiseevent)
            {
                ResetMacro(false);
            }
            return raiseevent;
        }


        /// <summary>
        /// Differs from the supervisor and PMC checks in one way: a prompted employee who has every
        /// privilege is accepted without RaiseAuthEvent. So a false result here can only come from
        /// cancelling the prompt, or from GetAuthorization failing to read role privileges.
        /// </summary>
        bool DoCheckEmployeeGMSPriv(GMSPrivileges[] gp, EAuthorizationIds authId, out DbEmployee authEmplDef)
        {
            var ses = CheckSession;
            bool privilege = true;

            authEmplDef = CheckSession.EmplSession.Employee;

            if (ses.EmplSession.EmployeeSignedIn)
            {
                for (int i = 0; i < gp.Length; i++)
                {
                    if (!ses.EmplSession.RolePrivileges.GetPrivilege(gp[i]))
                    {
                        privilege = false;
                        break;
                    }
                }
                if (privilege)
                {
                    return true;
                }
            }

            DbRolePrivilegeSet rolePrivileges;
            while (true)
            {
                if (!GetAuthorization(authId, out rolePrivileges, out authEmplDef))
                {
                    return false;
                }

                privilege = true;
                for (int i = 0; i < gp.Length; i++)
                {
                    if (!rolePrivileges.GetPrivilege(gp[i]))
                    {
                        privilege = false;
                        break;
                    }
                }

                if (privilege)
                {
                    return true;
                }

                ShowError(EErrorIds.ACCESS_DENIED);
            }
        }

        /// <summary>
        /// Builds the event's number and display name from one enum value: its integer value via
        /// Convert.ToInt32, and its member name passed through TranslatedText.FixifyName.
        /// </summary>
        bool RaiseAuthEvent(DbEmployee authEmplDef, Enum privilege)
        {
            string privilegeName = TranslatedText.FixifyName(privilege.ToString());
            return RaiseAuthEvent(authEmplDef, Convert.ToInt32(privilege), privilegeName);
        }

        /// <summary>
        /// Returns false without raising anything when there is no authorizing employee. The same
        /// event object is raised twice, first marked as preview and then as the real event. A
        /// false from either stops the sequence, and the real event and the sim event are raised
        /// only if the earlier steps returned true. The sim event's outcome does not affect the
        /// result.
        /// </summary>
        bool RaiseAuthEvent(DbEmployee authEmplDef, int privilege, string name)
        {
            if (authEmplDef == null)
            {
                return false;
            }

            OpsAuthorizationEventArgs authEvent = new OpsAuthorizationEventArgs(authEmplDef.EmployeeID,
                                                                                authEmplDef.ObjectNumber,
                                                                                authEmplDef.FirstName,
                                                                                authEmplDef.LastName,
                                                                                privilege,
                                                                                name);
            authEvent.SetPreviewEvent();
            if (!RaiseEvent(authEvent))
            {
                return false;
            }

            authEvent.SetEvent();
            if (!RaiseEvent(authEvent))
            {
                return false;
            }

            RaiseSimEvent(authEvent);

            return true;
        }

        /// <summary>
        /// Check if the signed in employee does not have privilege to add to other employee's check
        /// </summary>
        internal CommandResult CheckPrivToAddToOtherEmplCheck(TransactionPrivileges privNumber)
        {
            // Fails only when all three hold: a check transaction is active, that check belongs to
            // a different employee than the signed-in one, and the signed-in role lacks the given
            // privilege. With no active check it always succeeds.
            var ses = CheckSession;

            if (ses.GuestCheck.CheckTransactionIsActive &&
                ses.EmplSession.Employee.EmployeeID != ses.GuestCheck.EmployeeID &&
                !ses.EmplSession.RolePrivileges.GetPrivilege(privNumber))
            {
                return new CommandResult(EErrorIds.CHECK_IS_OWNED_BY_ANOTHER);
            }

            return CommandResult.Success;
        }

        internal bool SignedInEmployeeHasPrivilege(TransactionPrivileges privNumber)
        {
            // The signed-in test comes first, so the role's privileges are read only when someone
            // is signed in.
            return CheckSession.EmplSession.EmployeeSignedIn && CheckSession.EmplSession.RolePrivileges.GetPrivilege(privNumber);
        }


        internal List<long> GetEmployeeCMReportingRevenueCenters(long employeeID, long propertyID, long privilegeNumber)
        {
            // Delegates to ReceptacleHelper, passing this processor along with the employee,
            // property and privilege number.
            return ReceptacleHelper.GetCmReportingRevenueCentersForEmployee(this, employeeID, propertyID, privilegeNumber);
        }

        /// <summary>
        /// Int overload: on success the long entry is cast to int. The min and max bounds should
        /// lie within the int range for the cast to keep the value. result stays 0 on cancel.
        /// </summary>
        internal bool GetNumberFromUser(Enum title, Enum prompt, long min, long max, out int result)
        {
            result = 0;
            long number = 0;

            if (!GetNumberFromUser(title, prompt, min, max, null, out number))
            {
                return false;
            }

            result = (int)number;
            return true;
        }

        /// <summary>
        /// Returns -999 on cancel. A caller can tell cancellation apart from a real entry only if
        /// -999 lies outside min..max.
        /// </summary>
        internal int GetNumberFromUser(Enum title, Enum prompt, long min, long max)
        {
            long result = 0;

            if (!GetNumberFromUser(title, prompt, min, max, null, out result))
            {
                return (-999);
            }

            return (int)result;

        }

        /// <summary>
        /// The core numeric prompt. It sets the bounds and an optional initial value (null means
        /// none) on a NumericRequest. On cancel it returns false and result is 0.
        /// </summary>
        internal bool GetNumberFromUser(Enum title, Enum prompt, long min, long max, long? initialValue, out long result)
        {
            result = 0;
            var request = new NumericRequest();
            request.Init(Text, title, prompt);
            request.Minimum = min;
            request.Maximum = max;
            request.InitialValue = initialValue;
            if (!RunRequest(request))
            {
                return false;
            }

            result = request.Value;

            return true;
        }

        /// <summary>
        /// Same as the long version with an initial value, with the entry cast to int on success.
        /// </summary>
        internal bool GetNumberFromUser(Enum title, Enum prompt, long min, long max, long? initialValue, out int result)
        {
            result = 0;
            long number = 0;

            if (!GetNumberFromUser(title, prompt, min, max, initialValue, out number))
            {
                return false;
            }

            result = (int)number;

            return true;
        }

        /// <summary>
        /// DateTime.MinValue stands for "no initial date" and is replaced by the current time.
        /// result holds the initial value even when the prompt is cancelled. HTML displays get a
        /// pick-list date request, and other displays get a plain DateRequest.
        /// </summary>
        internal bool GetDateFromUser(Enum title, Enum prompt, DateTime initialValue, out DateTime result)
        {
            if (initialValue == DateTime.MinValue)
            {
                initialValue = DateTime.Now;
            }

            result = initialValue;
            if (this.OpsContext.GetDisplayType() == DisplayType.HTML) //WEBOPS
            {
                PeriodDateRequest request = new PeriodDateRequest();
                request.Init(Text, title, prompt);
                request.InitialValue = initialValue;
                // Month names come from the current culture's genitive names. Month - 1 turns the
                // 1-based month into a list index: for March, Month is 3 and the index is 2.
                List<string> months = new List<string>(this.OpsContext.OpsProcessor.CurrentCultureInfo.DateTimeFormat.MonthGenitiveNames);
                request.CurrentMonth = months[DateTime.Now.Month - 1];
                request.Months = months;
                List<int> years = new List<int>();

                // The year list holds 201 entries, from 1900 through 2100 inclusive. The day list
                // always holds 1 to 31 whatever the month. The current month, year and day come
                // from today, not from initialValue.
                for (int i = 1900; i <= 2100; i++)
                {
                    years.Add(i);
                }

                request.Years = years;
                request.CurrentYear = DateTime.Now.Year;
                List<int> dates = new List<int>();
                for (int i = 1; i <= 31; i++)
                {
                    dates.Add(i);
                }

                request.Dates = dates;
                request.CurrentDate = DateTime.Now.Day;
                //Added check to prevent back dating before POD day start as per issue #SWAN-2499.
                if (title.ToString() == ETitlesIds.SUN_CUTOVER_TITLE.ToString())
                {
                    request.AllowBackDate = false;
                }

                if (!RunRequest(request))
                {
                    return false;
                }

                result = request.Value;
            }
            else
            {
                DateRequest request = new DateRequest();
                request.Init(Text, title, prompt);

                request.InitialValue = initialValue;
                if (!RunRequest(request))
                {
                    return false;
                }
                result = request.Value;
            }
            return true;
        }

        /// <summary>
        /// A DateTime.MinValue initial value means "now". The minute step and the 12/24-hour format
        /// are passed through to the TimeRequest. On cancel, result keeps the initial value and the
        /// method returns false.
        /// </summary>
        internal bool GetTimeFromUser(Enum title, Enum prompt, DateTime initialValue, int MinuteInterval, bool Is24HrTimeFmt, out DateTime result)
        {
            if (initialValue == DateTime.MinValue)
            {
                initialValue = DateTime.Now;
            }

            result = initialValue;
            TimeRequest request = new TimeRequest();
            request.Init(Text, title, prompt);
            request.InitialValue = initialValue;
            request.MinuteInterval = MinuteInterval;
            request.Is24HrTimeFmt = Is24HrTimeFmt;
            if (!RunRequest(request))
            {
                return false;
            }
            result = request.Value;

            return true;
        }

        /// <summary>
        /// Reuses TimeRequest for a duration, with the 24-hour format always forced. A
        /// DateTime.MinValue initial value becomes the current time, so callers wanting a zero
        /// duration should pass their own start value.
        /// </summary>
        internal bool GetDurationFromUser(Enum title, Enum prompt, DateTime initialValue, int MinuteInterval, out DateTime result)
        {
            if (initialValue == DateTime.MinValue)
            {
                initialValue = DateTime.Now;
            }

            result = initialValue;
            TimeRequest request = new TimeRequest();
            request.Init(Text, title, prompt);
            request.InitialValue = initialValue;
            request.MinuteInterval = MinuteInterval;
            request.Is24HrTimeFmt = true;
            if (!RunRequest(request))
            {
                return false;
            }
            result = request.Value;

            return true;
        }
        /// <summary>
        /// The same request object is re-run after each blank entry when entryRequired is set.
        /// Without that flag an empty or blank string is accepted. On cancel, data stays empty and
        /// the method returns false.
        /// </summary>
        internal bool GetStringFromUser(Enum title, Enum prompt, bool entryRequired, out string data)
        {
            data = string.Empty;
            AlphaRequest request;

            request = new AlphaRequest();
            request.Init(Text, title, prompt);
            while (true)
            {
                if (!RunRequest(request))
                {
                    return false;
                }

                if (!entryRequired || !StringUtils.IsBlank(request.Value))
                {
                    break;
                }

                ShowError(EErrorIds.REQUIRED_DATA_NOT_ENTERED);
            }
            data = request.Value;

            return true;
        }

        /// <summary>
        /// Same retry rule as GetStringFromUser, but it uses the system keyboard request and can
        /// mask the entry as a password.
        /// </summary>
        internal bool GetStringFromUserUsingSysKbd(Enum title, Enum prompt, bool entryRequired, out string data, bool isPassword)
        {
            data = string.Empty;
            SysKbdRequest request;
            request = new SysKbdRequest();
            request.Init(Text, title, prompt);
            request.IsPassword = isPassword;
            while (true)
            {
                if (!RunRequest(request))
                {
                    return false;
                }

                if (!entryRequired || !StringUtils.IsBlank(request.Value))
                {
                    break;
                }

                ShowError(EErrorIds.REQUIRED_DATA_NOT_ENTERED);
            }
            data = request.Value;

            return true;
        }


        /// <summary>
        /// Prompts until an ID maps to an employee, and returns Cancelled only when the prompt is
        /// cancelled. keyboardData is not read here, so it always prompts.
        /// </summary>
        internal CommandResult GetEmployeeFromUserByIdNumber(KeyboardData keyboardData,
                                                            ETitlesIds titleId,
                                                            EPromptsIds promptId,
                                                            ref DbEmployee employee)
        {
            while (true)
            {
                EmployeeIDNumberRequest request = new EmployeeIDNumberRequest();
                request.Init(Text, titleId, promptId);
                if (!RunRequest(request))
                {
                    return CommandResult.Cancelled;
                }

                long input = request.Value;
                // When credential records are pending, the workstation authentication mode must
                // accept them before any employee lookup. On rejection the loop prompts again.
                // Whether the records were cleared depends on CheckWorkstationAuthenticationNeeds.
                if (m_AuthenticationType.Count > 0)
                {
                    if (!CheckWorkstationAuthenticationNeeds())
                    {
                        continue;
                    }
                }

                // With alternate IDs enabled, the entry is cast to int and tried as an alternate
                // ID first, then as a regular ID number.
                if (CheckSession.UwsDef.UseAlternateIdForSignIn)
                {
                    employee = DataStore.ReadEmployeeByAlternateIdNumber((int)input);
                    if (employee == null)
                    {
                        employee = DataStore.ReadEmployeeByIdNumber(input);
                    }
                }
                else
                {
                    employee = DataStore.ReadEmployeeByIdNumber(input);
                }

                if (employee != null)
                {
                    break;
                }

                ShowError(EErrorIds.INVALID_EMPLOYEE_ID);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Uses pre-typed keyboard data when present, and otherwise prompts within the bounds
        /// derived from range. Pre-typed input is parsed against the EMPLOYEE_ID range, not range.
        /// A read failure returns LastReadResult without clearing the keyboard data.
        /// </summary>
        internal CommandResult GetEmployeeNumber(KeyboardData keyboardData,
                                                            NumberRange range,
                                                            ETitlesIds titleId,
                                                            EPromptsIds promptId,
                                                            ref long number)
        {
            long min;
            long max;
            CommonUtils.GetRange(range, out min, out max);

            if (!keyboardData.IsEmpty)
            {
                if (!keyboardData.Read(out number, NumberRange.EMPLOYEE_ID, OpsNumberFormatInfo))
                {
                    return keyboardData.LastReadResult;
                }
                // A pre-typed number is logged as an EMPLOYEE_ID credential so the workstation
                // authentication check can count it. Clearing the keyboard data makes any retry
                // prompt instead of reusing the same value. Prompted entries are not logged.
                AuthenticationRecord mr = new AuthenticationRecord();
                mr.AuthenticationType = EAuthenticationTypeIds.EMPLOYEE_ID;
                mr.AuthenticationID = number.ToString();
                m_AuthenticationType.Add(mr);
                keyboardData.Clear();
            }
            else
            {
                if (!GetNumberFromUser(titleId, promptId, min, max, null, out number))
                {
                    return CommandResult.Cancelled;
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Loops until an employee with the entered object number exists. If a pre-typed number
        /// matches nobody, the keyboard data has already been cleared, so the next pass prompts.
        /// For example, a typed 105 that matches nobody shows INVALID_EMPLOYEE_ID and then the
        /// prompt. A failed read or a cancel ends the loop with that result.
        /// </summary>
        public CommandResult GetEmployeeFromUserByObjNum(KeyboardData keyboardData,
                                                            ETitlesIds titleId,
                                                            EPromptsIds promptId,
                                                            ref DbEmployee employee)
        {

            while (true)
            {
                long number = 0;
                CommandResult returnValue = GetEmployeeNumber(keyboardData,
                                                            NumberRange.NUMBER,
                                                            titleId,
                                                            promptId,
                                                            ref number);
                if (returnValue.IsFailed)
                {
                    return returnValue;
                }

                employee = DataStore.ReadEmployeeByNum((int)number);
                if (employee != null)
                {
                    break;
                }

                ShowError(EErrorIds.INVALID_EMPLOYEE_ID);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Defaults to the base currency's decimal places and rejects zero.
        /// </summary>
        internal CommandResult GetAmountFromKeyboardAreaOrUser(KeyboardData keyboardData,
                                                               ETitlesIds titleId,
                                                               ITranslatableString name1,
                                                               ref decimal amount)
        {
            return GetAmountFromKeyboardAreaOrUser(keyboardData,
                                                   titleId,
                                                   name1,
                                                   CheckSession.BaseCurrencyDp,
                                                   false,
                                                   ref amount);
        }

        /// <summary>
        /// The amount arrives through CheckSession.LineTotals.Price, which the price helper writes
        /// on success. On failure, amount is left unchanged.
        /// </summary>
        internal CommandResult GetAmountFromKeyboardAreaOrUser(KeyboardData keyboardData,
                                                               ETitlesIds titleId,
                                                               ITranslatableString name1,
                                                               int decimalPlaces,
                                                               bool allowZero,
                                                               ref decimal amount)
        {
            var returnValue = GetPriceFromKeyboardAreaOrUser(keyboardData, titleId, name1, decimalPlaces, allowZero);
            if (returnValue.IsSuccess)
            {
                amount = CheckSession.LineTotals.Price;
            }

            return returnValue;
        }

        /// <summary>
        /// Always prompts, because an empty KeyboardData is passed. amountInfo labels the prompt,
        /// and the decimal places come from the cash-management class.
        /// </summary>
        internal CommandResult GetAmountFromUser(ETitlesIds titleId, decimal maxAmount, bool allowZero, EErrorIds maximumError, 
                                                               ref decimal amount, string amountInfo, DbCmItem cmClass)
        {
            amount = 0;

            FixedString data;
            if (!string.IsNullOrEmpty(amountInfo))
            {
                data = new FixedString(amountInfo);
            }
            else
            {
                data = new FixedString(string.Empty);
            }

            var dp = ReceptacleHelper.GetClassDecimalPlaces(this, cmClass);

            // Loops until the amount is positive and within maxAmount, or is zero with allowZero
            // set. For example, with maxAmount 500 an entry of 750 shows maximumError with 500
            // formatted to dp places, resets the amount to 0 and prompts again. Negative entries
            // are rejected the same way.
            while (amount == 0)
            {
                var returnValue = GetAmountFromKeyboardAreaOrUser(new KeyboardData(),
                                                                  titleId,
                                                                  data,
                                                                  dp,
                                                                  allowZero,
                                                                  ref amount);
                if (returnValue.IsFailed)
                {
                    return returnValue;
                }

                if (amount == 0 && allowZero)
                {
                    break;
                }

                if (amount < 0)
                {
                    ShowError(EErrorIds.AMOUNT_CANT_BE_NEGATIVE);
                    amount = 0;
                }
                else if (amount > maxAmount)
                {
                    ShowError(maximumError, CurrencyToString(maxAmount, dp));
                    amount = 0;
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Defaults to the base currency's decimal places and rejects zero.
        /// </summary>
        internal CommandResult GetPriceFromKeyboardAreaOrUser(KeyboardData keyboardData,
                                                              ETitlesIds titleId,
                                                              ITranslatableString name1)
        {
            return GetPriceFromKeyboardAreaOrUser(keyboardData, 
                                                  titleId, 
                                                  name1, 
                                                  CheckSession.BaseCurrencyDp, 
                                                  false);
        }

        /// <summary>
        /// Stores the accepted value in CheckSession.LineTotals.Price. Pre-typed keyboard data is
        /// parsed with decimalPlaces and returned at once; a keyed zero is accepted there even when
        /// allowZero is false.
        /// </summary>
        internal CommandResult GetPriceFromKeyboardAreaOrUser(KeyboardData keyboardData,
                                                              ETitlesIds titleId,
                                                              ITranslatableString name1,
                                                              int decimalPlaces,
                                                              bool allowZero)
        {
            var ses = CheckSession;
            AmountRequest request;

            while (true)
            {
                decimal price;

                if (!keyboardData.IsEmpty)
                {
                    if (keyboardData.ReadCurrency(out price, decimalPlaces, OpsNumberFormatInfo))
                    {
                        keyboardData.Clear();
                        ses.LineTotals.Price = price;
                        return CommandResult.Success;
                    }
                    else
                    {
                        // After a failed parse the keyboard data is cleared, so the next loop pass
                        // falls through to the prompt instead of re-reading bad input.
                        keyboardData.Clear();
                        ShowError(keyboardData.LastReadResult);
                    }

                    continue;
                }

                request = new AmountRequest();
                request.Init(Text, titleId, EPromptsIds.ENTER_AMOUNT, name1, decimalPlaces);
                if (!RunRequest(request))
                {
                    return CommandResult.Cancelled;
                }
                // A prompted zero is rejected with REQUIRED_DATA_NOT_ENTERED unless allowZero is
                // set. Cancelling returns Cancelled and leaves LineTotals.Price untouched.
                if (allowZero || request.Value != 0)
                {
                    break;
                }

                ShowError(EErrorIds.REQUIRED_DATA_NOT_ENTERED);
            }
            ses.LineTotals.Price = request.Value;

            return CommandResult.Success;
        }

        /// <summary>
        /// Calls the KeyboardData overload with a new, empty KeyboardData in place of pre-typed
        /// input.
        /// </summary>
        internal int GetSeatNumberFromUser()
        {
            return GetSeatNumberFromUser(new KeyboardData());
        }
    }
}
