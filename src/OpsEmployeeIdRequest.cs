/*
 * Extends the employee request with fingerprint enrollment on a shared device singleton.
 * Construction clears the device's captured and converted data and subscribes to scan results. A
 * FingerPrintReaderCommand starts enrollment only when the privilege flag is set. In forced
 * re-enrollment mode, the first other command starts it instead and then clears the mode. Each
 * scan result updates the progress prompt or resets the device state. Success tracks whether the
 * device holds any enrolled template.
 */
using System.Collections.Generic;
using System.Text;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore;

using System.Windows.Forms;

using ELMETOR.ElmetorFingerPrintDeviceSupport;
using DPUruNet;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops
{
    public class OpsEmployeeIdRequest : OpsEmployeeRequest
    {
        string _FingerScanText = "";
        FingerPrint m_FingerPrint = new FingerPrint();
        ITranslatableString _EnrollFingerPrint;

        public OpsEmployeeIdRequest(TranslatedText tt)
            : base(tt)
        {
            InitFingerPrintMembers();
        }

        /// <summary>
        /// Overload Constructor for forcing fingerprint re-enrollment.
        /// </summary>
        public OpsEmployeeIdRequest(TranslatedText tt, bool forceFPReEnrollment)
            : base(tt)
        {
            if (forceFPReEnrollment)
            {
                ForceFPReEnrollment = forceFPReEnrollment;
                HideButtonEdit = true;
                HideRvcComboBox = true;
                HideButtonEnrollment = true;
            }

            InitFingerPrintMembers();
        }

        public bool EnrollFingerPrint { set; get; }
        public bool EnrollFingerPrintPrivileage { set; get; }
        public bool HideButtonEdit { get; set; }
        public bool HideButtonEnrollment { get; set; }
        public bool HideRvcComboBox { get; set; }
        public bool ForceFPReEnrollment { get; set; }

        public string FingerScanText
        {
            get { return _FingerScanText; }
            set { _FingerScanText = value; }
        }

        public string EnrollFingerPrintText
        {
            get { return _EnrollFingerPrint.GetString(LanguageId); }
        }

        public List<FingerCellFeature> Template { get; set; }

        // Initialize All External Text
        protected override void InitTranslatableContent()
        {
            base.InitTranslatableContent();
            _EnrollFingerPrint = new TransTextString(OpsText.EPMCTEXTIds.SCRN_ENROLL_FP, _TranslatedText);
        }

        /// <summary>
        /// Runs from both constructors so a new request never starts from image data left on the
        /// shared device instance.
        /// </summary>
        private void InitFingerPrintMembers()
        {
            ElmetorFingerPrintDeviceSupport.Instance.CapturedDataFid = null;
            ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd = null;
            m_FingerPrint.OnFprData += new FingerPrint.OnFprDataHandler(m_fpScanner_IdEntered);
        }

        /// <summary>
        /// Keeps whatever template set the scanner produced before cancel in Template, and discards
        /// the pre-enrollment captures either way.
        /// </summary>
        protected override bool OnCancel()
        {
            if (m_FingerPrint.ResultSet != null)
            {
                Template = m_FingerPrint.ResultSet;
            }
            ElmetorFingerPrintDeviceSupport.Instance.PreenrollmentFmds.Clear();
            return true;
        }

        protected override CommandResult OnProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.FingerPrintReaderCommand)
            {
                if (!EnrollFingerPrintPrivileage)
                    return CommandResult.Failure;

                StartEnrollment();
            }
            else
            {
                // One-shot. The fingerprint command is removed from the non-reentrant set so
                // enrollment can start now, and the privilege is granted. The flag is cleared
                // afterwards, so later commands take the normal path.
                if (ForceFPReEnrollment)
                {
                    OpsCommandManager.NonReentrantCommandExecuting.Remove(OpsCommandType.FingerPrintReaderCommand);
                    EnrollFingerPrintPrivileage = true;
                    StartEnrollment();
                    ForceFPReEnrollment = false;

                    return CommandResult.Success;
                }

                return base.OnProcessCommand(command);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Fresh state means scan and finger numbers are both 0. In that state the device data is
        /// cleared, and the user is either told the fingerprint will be reset (forced mode) or
        /// asked to confirm the override. Declining the question ends here.
        /// </summary>
        void StartEnrollment()
        {
            var result = true;

            EnrollFingerPrint = true;
            m_FingerPrint.OpsContext = OpsContext;
            if (m_FingerPrint.m_scanNum == 0 && m_FingerPrint.m_FingerNo == 0)
            {
                ElmetorFingerPrintDeviceSupport.Instance.CapturedDataFid = null;
                ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd = null;
                if (ForceFPReEnrollment)
                {
                    OpsContext.OpsProcessor.ShowMessage(OpsText.EPromptsIds.Reset_CFP);
                }
                else
                {
                    result = OpsContext.OpsProcessor.AskQuestion(OpsText.EPromptsIds.Override_CFP);
                }

                // Because this is nulled on the fresh path, a fresh enrollment always goes to the
                // set-up branch below rather than StartEnroll.
                ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd = null;
            }
            else
            {
                OpsContext.OpsProcessor.EndStatusPopup(null);
            }

            if (result)
            {
                if (ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd == null)
                {
                    // Starts at scan 1 of finger 1. SetLabelText writes the matching prompt
                    // through the ref field before the progress popup, which has a range of 0 to
                    // 35, shows it.
                    m_FingerPrint.m_scanNum = 1;
                    m_FingerPrint.m_FingerNo = 1;
                    m_FingerPrint.SetLabelText(ref _FingerScanText);
                    OpsContext.OpsProcessor.ApplicationContext.StartProgress(" ", _FingerScanText, 0, 35);
                }
                else
                {
                    m_FingerPrint.StartEnroll();
                }
            }
        }

        /// <summary>
        /// The scan handler returns the next prompt. Non-empty text means more scans are needed, so
        /// the progress popup is shown again. Empty text clears all device data and pre-enrollment
        /// captures.
        /// </summary>
        private void m_fpScanner_IdEntered(FingerPrintData data)
        {
            OpsContext.OpsProcessor.EndStatusPopup(null);
            FingerScanText = m_FingerPrint.m_fpScanner_IdEntered(data);
            if (FingerScanText != string.Empty)
            {
                OpsContext.OpsProcessor.ApplicationContext.StartProgress(" ", _FingerScanText, 0, 35);
            }
            else
            {
                ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd = null;
                ElmetorFingerPrintDeviceSupport.Instance.CapturedDataFid = null;
                ElmetorFingerPrintDeviceSupport.Instance.PreenrollmentFmds.Clear();
                ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmd = null;
                OpsContext.OpsProcessor.EndStatusPopup(null);

            }
            // Success depends only on the device's enrolled list being non-empty, not on this
            // scan's outcome.
            if (ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmdList.Count > 0)
            {
                Success = true;
            }
            else
            {
                Success = false;
            }
        }
    }
}
