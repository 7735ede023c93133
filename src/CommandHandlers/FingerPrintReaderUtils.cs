/*
 * Static helpers for fingerprint sign-in and re-enrollment. A scanned print is matched against
 * every employee's stored templates in two formats. The FingerPrintNewTemplate1-3 columns are
 * wrapped as ISO Fmd and compared with CheckFPDuplication. The FingerPrintTemplate1-3 columns are
 * compared with VerifyFeatures. State is shared through two static fields: the matched employee in
 * signedInEmployee, which ForceFPReEnrollment and ValidateEmployeeLoginIDAndAlternateLoginID read,
 * and NeurotechTemplateMatchingColumnLst, which records matched old-format columns.
 * LookupFPInBothNewAndOldTemplates tries the new format first. A match only in the old format
 * forces re-enrollment, which saves the device's enrolled prints into the new columns and posts
 * them.
 */
using DPUruNet;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.TotalsPosting;
using ELMETOR.ElmetorFingerPrintDeviceSupport;
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    public class FingerPrintReaderUtils
    {

        /// <summary>
        /// Static, so the last matched employee stays set across calls and users until a later
        /// match overwrites it. Nothing in this class sets it back to null.
        /// </summary>
        private static DbEmployee signedInEmployee = null;
        public static DbEmployee SignedInEmployee
        {
            get { return signedInEmployee; }
            private set { signedInEmployee = value; }

        }

        /// <summary>
        /// None is never added by the lookups, and the reset switch ignores it.
        /// </summary>
        public enum NeurotechTemplateColumn { None, FingerPrintTemplate1, FingerPrintTemplate2, FingerPrintTemplate3 };
        /// <summary>
        /// Filled by GetEmployeeNeurotechTemplate with the column that matched, each column at most
        /// once. It is emptied by ResetNeurotechTemplateMatchingColumn and by
        /// LookupFPInBothNewAndOldTemplates.
        /// </summary>
        public static List<NeurotechTemplateColumn> NeurotechTemplateMatchingColumnLst = new List<NeurotechTemplateColumn>();
        
        /// <summary>
        /// Reset Neurotech old template columns
        /// </summary>
        /// <param name="reg"></param>
        /// <returns></returns>
        public static bool ResetNeurotechTemplateMatchingColumn(CGwUpdateEmployeeFingerReq reg)
        {
            try
            {
                // Each recorded column sets the matching reset flag on the request. For example,
                // the list {Template1, Template3} sets flags 1 and 3 and leaves flag 2 as it was.
                // An empty list sets nothing and still returns true.
                foreach (NeurotechTemplateColumn template in NeurotechTemplateMatchingColumnLst)
                {
                    switch (template)
                    {
                        case NeurotechTemplateColumn.FingerPrintTemplate1:

                            reg.mResetOldEmployeeFingerTemplate1 = true;
                            break;
                        case NeurotechTemplateColumn.FingerPrintTemplate2:
                            reg.mResetOldEmployeeFingerTemplate2 = true;
                            break;
                        case NeurotechTemplateColumn.FingerPrintTemplate3:
                            reg.mResetOldEmployeeFingerTemplate3 = true;
                            break;
                        default:
                            break;
                    }
                }
                // The list is cleared only after every flag is set, so the same columns are not
                // reset again next time. If an exception is thrown first, the list keeps its
                // entries and false is returned.
                NeurotechTemplateMatchingColumnLst.Clear();
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Find Employee with Neurotech Template
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ds"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool GetEmployeeNeurotechTemplate(FingerCellFeature data, DataStoreClient ds, ref string id)
        {
            // Employees are checked in the order the store returns them, and the first template
            // that matches wins. If two employees share a print, the earlier one is signed in.
            var emplList = ds.ReadAllEmployees();
            foreach (DbEmployee empl in emplList)
            {
                // One feature object is reused for this employee's three columns; only its data is
                // swapped before each comparison.
                FingerCellFeature lTemplate = new FingerCellFeature();
                if (empl.FingerPrintTemplate1 != null)
                {
                    lTemplate.data = empl.FingerPrintTemplate1;
                    // A return value of 0 from VerifyFeatures counts as a match; any other value
                    // moves on to the next column.
                    if (ElmetorFingerPrintDeviceSupport.Instance.VerifyFeatures(data, lTemplate) == 0)
                    {
                        // The Contains check keeps each column in the list at most once across
                        // repeated sign-ins.
                        if (!NeurotechTemplateMatchingColumnLst.Contains(NeurotechTemplateColumn.FingerPrintTemplate1))
                        {
                            NeurotechTemplateMatchingColumnLst.Add(NeurotechTemplateColumn.FingerPrintTemplate1);
                        }
                        // On a match, the shared signed-in employee is set and id receives
                        // IdNumber as text. When nothing matches, id is left as the caller passed
                        // it.
                        signedInEmployee = empl;
                        id = empl.IdNumber.ToString();
                        return true;

                    }
                }

                if (empl.FingerPrintTemplate2 != null)
                {
                    lTemplate.data = empl.FingerPrintTemplate2;
                    if (ElmetorFingerPrintDeviceSupport.Instance.VerifyFeatures(data, lTemplate) == 0)
                    {
                        if (!NeurotechTemplateMatchingColumnLst.Contains(NeurotechTemplateColumn.FingerPrintTemplate2))
                        {
                            NeurotechTemplateMatchingColumnLst.Add(NeurotechTemplateColumn.FingerPrintTemplate2);
                        }
                        signedInEmployee = empl;
                        id = empl.IdNumber.ToString();
                        return true;
                    }
                }
                if (empl.FingerPrintTemplate3 != null)
                {
                    lTemplate.data = empl.FingerPrintTemplate3;
                    if (ElmetorFingerPrintDeviceSupport.Instance.VerifyFeatures(data, lTemplate) == 0)
                    {
                        if (!NeurotechTemplateMatchingColumnLst.Contains(NeurotechTemplateColumn.FingerPrintTemplate3))
                        {
                            NeurotechTemplateMatchingColumnLst.Add(NeurotechTemplateColumn.FingerPrintTemplate3);
                        }
                        signedInEmployee = empl;
                        id = empl.IdNumber.ToString();
                        return true;
                    }
                }
            }
            // Also reached when the store has no employees or none has an old-format template.
            // Both id and signedInEmployee are unchanged.
            return false;
        }

        /// <summary>
        /// Find Employee with URU Template
        /// </summary>
        /// <param name="extractedData"></param>
        /// <param name="ds"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool GetEmployeeURUTemplate(DataResult<Fmd> extractedData, DataStoreClient ds, ref string id)
        {
            var emplList = ds.ReadAllEmployees();
            // The list holds exactly one candidate per check and is cleared before each one, so
            // the scan is compared with a single stored template at a time.
            List<Fmd> readerFPList = new List<Fmd>();

            foreach (DbEmployee empl in emplList)
            {
                if (empl.FingerPrintNewTemplate1 != null)
                {
                    readerFPList.Clear();
                    // The stored bytes are wrapped as an ISO-format Fmd so the device support can
                    // compare them with the scanned Fmd.
                    Fmd readerFP1 = new Fmd(empl.FingerPrintNewTemplate1, DPUruNet.Constants.Formats.Fmd.ISO,
                                     "1.0.0");
                    readerFPList.Add(readerFP1);
                    // A true result from CheckFPDuplication is treated as a match. The employee
                    // and id are set the same way as in the old-format lookup.
                    if (ElmetorFingerPrintDeviceSupport.Instance.CheckFPDuplication(extractedData, readerFPList))
                    {
                        signedInEmployee = empl;
                        id = empl.IdNumber.ToString();
                        return true;
                    }
                }
                if (empl.FingerPrintNewTemplate2 != null)
                {
                    readerFPList.Clear();
                    Fmd readerFP2 = new Fmd(empl.FingerPrintNewTemplate2, DPUruNet.Constants.Formats.Fmd.ISO,
                                     "1.0.0");
                    readerFPList.Add(readerFP2);
                    if (ElmetorFingerPrintDeviceSupport.Instance.CheckFPDuplication(extractedData, readerFPList))
                    {
                        signedInEmployee = empl;
                        id = empl.IdNumber.ToString();
                        return true;
                    }
                }
                if (empl.FingerPrintNewTemplate3 != null)
                {
                    readerFPList.Clear();
                    Fmd readerFP3 = new Fmd(empl.FingerPrintNewTemplate3, DPUruNet.Constants.Formats.Fmd.ISO,
                                     "1.0.0");
                    readerFPList.Add(readerFP3);
                    if (ElmetorFingerPrintDeviceSupport.Instance.CheckFPDuplication(extractedData, readerFPList))
                    {
                        signedInEmployee = empl;
                        id = empl.IdNumber.ToString();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// SaveEnrolledFPsToDB
        /// </summary>
        /// <param name="emplDef"></param>
        /// <returns></returns>
        internal static CommandResult SaveEnrolledFPsToDB(DbEmployee emplDef,OpsProcessor OP)
        {
            // Counts how many times a full set of columns has been overwritten, so overwrites go
            // to column 1, then 2, then always 3.
            var fpCount = 0;
            var cmdResult = CommandResult.Success;
            // Save the fingerprints to DB.
            if (ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmdList != null && ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmdList.Count > 0)
            {
                // Empty columns are filled first, in order 1, 2, 3. For example, if only column 1
                // is set and three prints arrive, the first goes to 2, the second to 3, and the
                // third overwrites 1. If all three are set and four prints arrive, they go to 1,
                // 2, 3, 3, and the last print wins column 3.
                foreach (Fmd fingerData in ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmdList)
                {
                    if (emplDef.FingerPrintNewTemplate1 == null)
                    {
                        emplDef.FingerPrintNewTemplate1 = fingerData.Bytes;
                    }
                    else if (emplDef.FingerPrintNewTemplate2 == null)
                    {
                        emplDef.FingerPrintNewTemplate2 = fingerData.Bytes;
                    }
                    else if (emplDef.FingerPrintNewTemplate3 == null)
                    {
                        emplDef.FingerPrintNewTemplate3 = fingerData.Bytes;
                    }
                    else if (emplDef.FingerPrintNewTemplate3 != null)
                    {
                        if (fpCount == 0)
                        {
                            emplDef.FingerPrintNewTemplate1 = fingerData.Bytes;
                            fpCount++;
                        }
                        else if (fpCount == 1)
                        {
                            emplDef.FingerPrintNewTemplate2 = fingerData.Bytes;
                            fpCount++;
                        }
                        else
                        {
                            emplDef.FingerPrintNewTemplate3 = fingerData.Bytes;
                        }
                    }
                }

                // The device's enrollment state is cleared before posting, so the next enrollment
                // starts empty even if the post fails. The employee record keeps the new bytes in
                // memory either way.
                ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmdList.Clear();
                ElmetorFingerPrintDeviceSupport.Instance.PreenrollmentFmds.Clear();
                ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd = null;
                
                // Send request to update finger template
                cmdResult = Posting.Update.UpdateEmployeeFingerPrint(OP, emplDef.EmployeeID, emplDef.FingerPrintNewTemplate1,
                    emplDef.FingerPrintNewTemplate2, emplDef.FingerPrintNewTemplate3, OP.CheckSession);
            }

            return cmdResult;
        }

        /// <summary>
        /// Re-enroll fingerprints if same as emp 2nd
        /// </summary>
        /// <param name="OP"></param>
        /// <returns></returns>
        internal static CommandResult ForceFPReEnrollment(OpsProcessor OP)
        {

            // An employee-ID dialog is preselected with the employee that the last lookup matched.
            // It is titled with the FINGERPRINT_SAME_AS_EMP_SECOND_TIME_VERIFICATION text.
            OpsEmployeeIdRequest request = new OpsEmployeeIdRequest(OP.Text, true);
            request.TranslatableTitle = new TransTextString(Elmetor.Ops.OpsText.EPMCTEXTIds.FINGERPRINT_SAME_AS_EMP_SECOND_TIME_VERIFICATION, OP.Text);

            // Relies on SignedInEmployee having been set by a preceding successful lookup.
            var selectedEmployee = new EmployeeInfo(SignedInEmployee, OP);
            request.SelectedEmployee = selectedEmployee;
            request.EmployeeList.Add(request.SelectedEmployee);
            OP.RunRequest(new CLogger(string.Empty), request);

            // A failed dialog cancels here only when the device holds no enrolled prints. With
            // prints present, it falls through to the null check below.
            if (!request.Success || request.SelectedEmployee == null)
            {
                if (ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmdList == null ||
                    ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmdList.Count == 0)
                {
                    return CommandResult.Cancelled;
                }
            }

            // If the dialog cleared SelectedEmployee, Cancelled is returned.
            if (request.SelectedEmployee == null)
            {
                return CommandResult.Cancelled;
            }
            // GetEmployeeInfo is called before m_emplDef is read. A null record cancels without
            // saving anything.
            request.SelectedEmployee.GetEmployeeInfo();
            DbEmployee employee = request.SelectedEmployee.m_emplDef;
            if (employee == null)
            {
                return CommandResult.Cancelled;
            }
            // The enrolled prints are saved into this employee's new-format columns and posted. A
            // posting failure is returned unchanged.
            CommandResult res = SaveEnrolledFPsToDB(employee, OP);
            if (res.IsFailed)
            {
                return res;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Validate AlternateLoginID
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        internal static CommandResult ValidateEmployeeLoginIDAndAlternateLoginID(OpsProcessor OP, ref string id)
        {
            // With no signed-in employee, Success is returned and id is untouched.
            if (SignedInEmployee != null)
            {
                // With alternate-ID sign-in, the employee needs a non-zero IdNumber or PcFuncID. A
                // non-zero PcFuncID replaces id with its decimal text, for example 42 becomes
                // "42". If only IdNumber is set, id keeps the value set by the lookup.
                if (OP.CheckSession.UwsDef.UseAlternateIdForSignIn)
                {
                    if (SignedInEmployee.IdNumber == 0 && SignedInEmployee.PcFuncID == 0)
                    {
                        return new CommandResult(Elmetor.Ops.OpsText.EErrorIds.LOGGED_IN_EMPLOYEE_DOES_NOT_HAVE_ID);
                    }
                    else if (SignedInEmployee.PcFuncID != 0)
                    {
                        // Set Alternate ID
                        id = "" /*AlternateIDLabel Key*/ + SignedInEmployee.PcFuncID;
                    }
                }
                else
                {
                    // Without alternate-ID sign-in, only IdNumber is checked, and id is not
                    // changed.
                    if (SignedInEmployee.IdNumber == 0)
                    {
                        return new CommandResult(Elmetor.Ops.OpsText.EErrorIds.LOGGED_IN_EMPLOYEE_DOES_NOT_HAVE_ID);
                    }
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// LookupFPInBothNewAndOldTemplates
        /// </summary>
        /// <param name="neuroTechExtractedFPData"></param>
        /// <param name="id"></param>
        /// <param name="OP"></param>
        /// <returns></returns>
        internal static CommandResult LookupFPInBothNewAndOldTemplates(FingerPrintData neuroTechExtractedFPData, ref string id,OpsProcessor OP)
        {
            // If the raw image was not converted to an Fmd, no lookup runs at all and Success is
            // returned.
            if (ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd != null)
            {
                // A match in the new-format columns returns Success straight away, with no
                // re-enrollment.
                if (!GetEmployeeURUTemplate(ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd, OP.DataStore, ref id))
                {
                    // The old-format fallback runs only when old-format feature data was supplied.
                    // On a match, the recorded column list is emptied and the employee is made to
                    // re-enroll into the new-format columns.
                    if (neuroTechExtractedFPData != null &&
                        GetEmployeeNeurotechTemplate(neuroTechExtractedFPData.fingerFeature, OP.DataStore, ref id))
                    {

                        NeurotechTemplateMatchingColumnLst.Clear();
                        if(FingerPrintReaderUtils.ForceFPReEnrollment(OP).IsFailed)
                        {
                            return new CommandResult(Elmetor.Ops.OpsText.EErrorIds.FINGERPRINT_REENROLLMENT_FAILED_PLEASE_RETRY);
                        }
                    }
                    else
                    {
                        // Returned when neither format matches, or when there is no old-format
                        // data to try.
                        return new CommandResult(Elmetor.Ops.OpsText.EErrorIds.FINGER_PRINT_TEMPLATE_NOT_MATCH_PLEASE_VERIFY);
                    }
                }
            }
            return CommandResult.Success;
        }
    }
}
