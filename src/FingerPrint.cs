/*
 * Runs the prompt-driven fingerprint enrollment for an employee, returning the status text to show
 * after each scan. Each captured scan goes through m_fpScanner_IdEntered, which rejects prints
 * already in the enrolled list or the data store. Otherwise it appends the scan to the device
 * singleton's PreenrollmentFmds. When that list reaches four, the device merges the scans into one
 * template and the operator is asked whether to enroll another finger. State is shared through
 * m_scanNum, m_FingerNo, m_prompt and the singleton's lists. Each result is either a "Place finger
 * on scanner (n/4)" prompt or an empty string, which ends enrollment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore.Common.Classes;
using ElmetorFingerPrintDeviceSupport = ELMETOR.ElmetorFingerPrintDeviceSupport;

namespace Elmetor.Ops
{
    public class FingerPrint
    {
        private ElmetorFingerPrintDeviceSupport.FingerCellFeature m_result;
        List<ElmetorFingerPrintDeviceSupport.FingerCellFeature> m_results = new List<ElmetorFingerPrintDeviceSupport.FingerCellFeature>();
        private string m_prompt;
        public int m_scanNum;
        private ElmetorFingerPrintDeviceSupport.FingerCellFeatureSet m_featureSet = new ElmetorFingerPrintDeviceSupport.FingerCellFeatureSet();

        List<Byte []> m_featureSetList = new List<Byte []>();

        private bool m_Success = true;
        /// <summary>
        /// Limit compared against m_FingerNo. With m_FingerNo starting at 0, the operator is asked
        /// after fingers 0, 1 and 2, so one session enrolls at most four fingers.
        /// </summary>
        private int m_TotalAllowedFingers = 3;

        public int m_FingerNo = 0;


        public delegate void OnFprDataHandler(FingerPrintData data);
        /// <summary>
        /// Defaults to an empty lambda, so StartEnroll can invoke it without any subscriber
        /// attached.
        /// </summary>
        public OnFprDataHandler OnFprData = (FingerPrintData a) => { };

        public OpsContext OpsContext { get; set; }
        public FingerPrintData data;
        public void StartEnroll()
        {
            if (OnFprData != null)
            {
                OnFprData(data);
            }
        }

        /// <summary>
        /// Expects the device singleton to already hold the converted scan in
        /// ResultConversionRawImageToFmd. Both duplicate checks run before the scan is added, so a
        /// rejected scan never reaches PreenrollmentFmds.
        /// </summary>
        public string m_fpScanner_IdEntered(FingerPrintData data)
        {
            string prompt = "";
            string id = "";

            if (ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.CheckFPDuplication(
                           ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd,
                            ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmdList))
            {
                return FingerprintAlreadyEnrolledAskUserToRetry(ref prompt);
            }
            else if (Ops.CommandHandlers.FingerPrintReaderUtils.GetEmployeeURUTemplate(
    ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd,
        this.OpsContext.OpsProcessor.DataStore, ref id))
            {
                return FingerprintAlreadyEnrolledAskUserToRetry(ref prompt);
            }

            // If any capture or merge step throws, the partial scans and the enrolled template are
            // discarded, and the prompt keeps whatever value it had before the throw.
            try
            {
                prompt = ContinueCapturing4FPs(prompt);
                // Only exactly four collected scans trigger the merge. ContinueCapturing4FPs has
                // just added the current scan, so the fourth call gets here.
                if (ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.PreenrollmentFmds.Count == 4)
                {
                    prompt = StartGeneralizing4FPsInto1(prompt);
                }
            }
            catch (Exception)
            {
                ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.PreenrollmentFmds.Clear();
                ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmd = null;
            }

            return prompt;
        }


        /// <summary>
        /// If the operator answers yes, the scan count restarts at 1. PreenrollmentFmds is not
        /// cleared here, so the prompt counts the scans already collected. A no answer resets
        /// everything and returns an empty string.
        /// </summary>
        private string FingerprintAlreadyEnrolledAskUserToRetry(ref string str_Status)
        {
            if (this.OpsContext.OpsProcessor.AskQuestion(OpsText.EFingerPrintErrorIds.EMP_ID_ALREADY_ENROLLED))
            {
                m_scanNum = 1;
                // Passing m_prompt by ref means SetLabelText leaves the new prompt text in
                // m_prompt as well as returning it.
                str_Status = this.SetLabelText(ref m_prompt);
                return str_Status;
            }
            return this.Reset();
        }

        private string StartGeneralizing4FPsInto1(string str_Status)
        {

            // GenerateUrUTemplate combines the four collected scans. A false result is handled as
            // the scans not matching each other.
            if (ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.GenerateUrUTemplate())
            {
                str_Status = FingerprintGeneralizationSucceedAskUserIfTheyWantToEnrollAnotherOne(str_Status);
                if (ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.NeurotechFPExtractedData != null)
                {
                    string id = string.Empty;
                    // Looks up the extracted data in the data store. The returned flag and id do
                    // not change the status returned here.
                    Ops.CommandHandlers.FingerPrintReaderUtils.GetEmployeeNeurotechTemplate(ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.NeurotechFPExtractedData,
                        this.OpsContext.OpsProcessor.DataStore, ref id);
                }
            }
            else
            {
                str_Status = FingerprintGeneralizationFailedAskUserToTryAgain(str_Status);
            }
            return str_Status;
        }

        /// <summary>
        /// Clears the collected scans first, so a following prompt reads "(0/4)". Once m_FingerNo
        /// reaches the limit, no question is asked and an empty string is returned without
        /// resetting the counters. For example, with m_FingerNo at 2, a yes answer moves it to 3,
        /// and the next success ends the session.
        /// </summary>
        private string FingerprintGeneralizationSucceedAskUserIfTheyWantToEnrollAnotherOne(string str_Status)
        {
            ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.PreenrollmentFmds.Clear();
            str_Status = string.Empty;
            if (m_FingerNo < m_TotalAllowedFingers)
            {
                if (this.OpsContext.OpsProcessor.AskQuestion(OpsText.EPromptsIds.ENROLLMENT_ADDITIONAL_PROMPT))
                {
                    ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.PreenrollmentFmds.Clear();
                    ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmd = null;
                    m_scanNum = 1;
                    m_FingerNo++; return str_Status = this.SetLabelText(ref m_prompt);
                }
                else
                {
                    return this.Reset();
                }
            }
            return str_Status;
        }

        /// <summary>
        /// Both the scans and the merged template are discarded before asking, so a retry starts
        /// from an empty list.
        /// </summary>
        private string FingerprintGeneralizationFailedAskUserToTryAgain(string str_Status)
        {
            ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.PreenrollmentFmds.Clear();
            ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.EnrolledFmd = null;
            if (this.OpsContext.OpsProcessor.AskQuestion(OpsText.EFingerPrintErrorIds.TEMPLATES_DONT_MATCH))
            {
                m_scanNum = 1;
                str_Status = this.SetLabelText(ref m_prompt);
                return str_Status;
            }
            return this.Reset();
        }

        /// <summary>
        /// The prompt is built after adding the scan. The first scan therefore shows "(1/4)" and
        /// the fourth shows "(4/4)".
        /// </summary>
        private string ContinueCapturing4FPs(string str_Status)
        {
            ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.PreenrollmentFmds.Add(ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd.Data);
            str_Status = this.SetLabelText(ref m_prompt);
            m_scanNum++;
            // Clearing the converted scan and the captured image keeps the same capture from being
            // added twice on the next call.
            ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.ResultConversionRawImageToFmd = null;
            ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.CapturedDataFid = null;
            return str_Status;
        }

        /// <summary>
        /// Returns an empty string, which callers pass back as the status that ends enrollment.
        /// </summary>
        private string Reset()
        {
            m_scanNum = 0;
            m_FingerNo = 0;
            return string.Empty;
        }

        /// <summary>
        /// Feature-based enrollment that tracks progress with m_scanNum instead of the device list.
        /// m_scanNum must be at least 1, because the feature is stored at index m_scanNum - 1 of
        /// m_featureSet.
        /// </summary>
        private string NeurotechFPEnrollmentLogic(FingerPrintData data, ref string str_Status, ref string id)
        {

            ElmetorFingerPrintDeviceSupport.FingerCellFeature feature = new ElmetorFingerPrintDeviceSupport.FingerCellFeature();

            feature.data = ((ElmetorFingerPrintDeviceSupport.FingerCellFeature)data.fingerFeature).data;
            m_featureSet[m_scanNum - 1] = feature;
            // Each finger already merged in this session is compared with the new feature. A
            // VerifyFeatures result of 0 is handled as a match, meaning the same finger is being
            // enrolled again.
            foreach (var f in m_results)
            {
                if (ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.VerifyFeatures(feature, f) == 0)
                {
                    //entered wrong fp template ask to retry
                    if (this.OpsContext.OpsProcessor.AskQuestion(OpsText.EFingerPrintErrorIds.EMP_ID_ALREADY_ENROLLED))
                    {
                        m_scanNum = 1;
                        m_result = null;
                        m_featureSet = new ElmetorFingerPrintDeviceSupport.FingerCellFeatureSet();
                        str_Status = this.SetLabelText(ref m_prompt);
                        return str_Status;
                    }
                    else
                    {
                        m_scanNum = 0;
                        m_FingerNo = 0;
                        str_Status = string.Empty;
                        return str_Status;
                    }
                }
            }
            if (Ops.CommandHandlers.FingerPrintReaderUtils.GetEmployeeNeurotechTemplate(feature, this.OpsContext.OpsProcessor.DataStore, ref id))
            {
                //entered wrong fp template ask to retry
                if (this.OpsContext.OpsProcessor.AskQuestion(OpsText.EFingerPrintErrorIds.EMP_ID_ALREADY_ENROLLED))
                {
                    m_scanNum = 1;
                    m_result = null;
                    m_featureSet = new ElmetorFingerPrintDeviceSupport.FingerCellFeatureSet();
                    str_Status = this.SetLabelText(ref m_prompt);
                    return str_Status;
                }
                else
                {
                    m_scanNum = 0;
                    m_FingerNo = 0;
                    str_Status = string.Empty;
                    return str_Status;
                }
            }
            // After the fourth feature (m_scanNum 4), the set is merged into m_result. Result
            // codes 0, 1 and 2 count as success and add the finger to m_results.
            if (m_scanNum >= 4)
            {                
                try
                {
                    int result = ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.GeneralizeFeatures(m_featureSet, ref m_result);                    
                    if (result == 0 || result == 1 || result == 2)
                    {
                        m_results.Add(m_result);

                        if (m_FingerNo < m_TotalAllowedFingers)
                        {
                            if (this.OpsContext.OpsProcessor.AskQuestion(OpsText.EPromptsIds.ENROLLMENT_ADDITIONAL_PROMPT))
                            {
                                m_scanNum = 1;
                                m_FingerNo++;
                                m_result = null;
                                m_featureSet = new ElmetorFingerPrintDeviceSupport.FingerCellFeatureSet();
                                str_Status = this.SetLabelText(ref m_prompt);
                                return str_Status;
                            }
                            else
                            {
                                m_scanNum = 0;
                                m_FingerNo = 0;
                                str_Status = string.Empty;
                                return str_Status;
                            }
                        }
                        else
                        {
                            str_Status = string.Empty;
                            return str_Status;
                        }
                    }
                    else
                    {
                        //entered wrong fp template ask to retry
                        if (this.OpsContext.OpsProcessor.AskQuestion(OpsText.EFingerPrintErrorIds.TEMPLATES_DONT_MATCH))
                        {
                            m_scanNum = 1;
                            m_result = null;
                            m_featureSet = new ElmetorFingerPrintDeviceSupport.FingerCellFeatureSet();
                            str_Status = this.SetLabelText(ref m_prompt);
                            return str_Status;
                        }
                        else
                        {
                            m_FingerNo = 0;
                            m_scanNum = 0;
                            str_Status = string.Empty;
                            return str_Status;
                        }
                    }
                }
                catch
                {
                    // A thrown merge discards the partial result and falls through, returning the
                    // status unchanged without resetting the scan count.
                    m_result = null;
                }

            }
            else
            {
                // Fewer than four features so far: the next scan slot is advanced and the prompt
                // is refreshed.
                m_scanNum++;
                str_Status = this.SetLabelText(ref m_prompt);
            }

            return str_Status;

        }


        /// <summary>
        /// Maps negative device result codes to error ids. Any code not listed, for example -5 or
        /// 0, gives NONE.
        /// </summary>
        public OpsText.EFingerPrintErrorIds GetError(int errorCode)
        {
            OpsText.EFingerPrintErrorIds error = OpsText.EFingerPrintErrorIds.NONE;
            switch (errorCode)
            {
                case -1:
                    error = OpsText.EFingerPrintErrorIds.INVALID_PARAMETER;
                    break;
                case -2:
                    error = OpsText.EFingerPrintErrorIds.NOT_ENOUGH_MEMORY;
                    break;
                case -3:
                    error = OpsText.EFingerPrintErrorIds.DEVICE_FAILURE;
                    break;
                case -4:
                    error = OpsText.EFingerPrintErrorIds.LICENSE_INVALID;
                    break;
                case -103:
                    error = OpsText.EFingerPrintErrorIds.BW_FINGER_DETECTED;
                    break;
                case -9:
                    error = OpsText.EFingerPrintErrorIds.BAD_IMAGE;
                    break;
                case -10:
                    error = OpsText.EFingerPrintErrorIds.TEMPLATE_TYPE_MISMATCH;
                    break;
                case -11:
                    error = OpsText.EFingerPrintErrorIds.VERIFICATION_FAILED;
                    break;
            }
            return error;
        }

        /// <summary>
        /// Stores the incoming text in m_prompt, then overwrites the ref argument with a progress
        /// prompt based on PreenrollmentFmds.Count. With two scans collected, the result is "Place
        /// finger on scanner (2/4)".
        /// </summary>
        public String SetLabelText(ref string prompt)
        {
            m_prompt = prompt;
            prompt = "Place finger on scanner (" + ElmetorFingerPrintDeviceSupport.ElmetorFingerPrintDeviceSupport.Instance.PreenrollmentFmds.Count().ToString() + "/" + 4.ToString() + ")";
            return prompt;
        }
        public ElmetorFingerPrintDeviceSupport.FingerCellFeature Result
        {
            get { return m_result; }
        }
        public List<ElmetorFingerPrintDeviceSupport.FingerCellFeature> ResultSet
        {
            get { return m_results; }
        }
        public Boolean IsSuccess()
        {
            return m_Success;
        }
    }
}
