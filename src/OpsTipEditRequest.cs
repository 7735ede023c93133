/*
 * A numeric entry dialog for a tip amount. Each keyboard change reparses the displayed text as a
 * currency value using the transaction's base currency decimal places and the processor's number
 * format. NewTipValue holds the result, or 0 when parsing fails. ValidatedTipEntry in the
 * tip-tracking request runs this dialog and checks the range.
 */
using System;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore;

using System.Windows.Forms;

using ELMETOR.ElmetorFingerPrintDeviceSupport;
using DPUruNet;
using Elmetor.Ops;
using Elmetor.PosCore.Common.Classes;


namespace Elmetor.Ops
{
    class OpsTipEditRequest : OpsCustomRequest
    {
        protected TranslatedText _TranslatedText ;
        protected OpsProcessor _op; 


        private decimal _newtipvalue;
        /// <summary>
        /// Returned as an absolute value, so the caller never sees a negative amount.
        /// </summary>
        public decimal NewTipValue
        {
            get { return Math.Abs(_newtipvalue); }
            private set { _newtipvalue = value; }
        }

        public OpsTipEditRequest(OpsProcessor op, ITranslatableString title)
            : base("NumericEntryDialog", null, null, null, null)
        {
            RequestType = OpsRequestType.NumericEntry;
            TemplateName = "Request.NumericEntry";
            _op = op;
            _TranslatedText   = _op.Text;
            TranslatableTitle = title;

            InitTranslatableContent();
        }

        public string DecimalSeparator
        {
            get { return OpsContext.CurrentDecimalSeparator; }
        }

        /// <summary>
        /// Mirrors Success, which is set when the dialog is accepted.
        /// </summary>
        public bool DialogResult
        {
            get
            {
                return Success;
            }
        }

        // Initialize All External Text
        protected virtual void InitTranslatableContent()
        {
            TranslatablePrompt = new TransTextString(OpsText.ETipEditDialogIds.Prompt, _TranslatedText);
        }

        /// <summary>
        /// The value is updated before the base handler runs, so anything the base triggers sees
        /// the parsed amount. For example, unreadable text gives 0, which the caller rejects.
        /// </summary>
        protected override void KeyboardChanged()
        {
            decimal value = 0;
            if (Utility.ReadCurrencyValue(m_KeyboardBuffer.DisplayedText, _op.TransactionState.BaseCurrencyDP, ref value, _op.OpsNumberFormatInfo).IsSuccess)
                NewTipValue = value;
            else
                NewTipValue = 0;
            base.KeyboardChanged();
        }


        protected virtual bool OnOk()
        {
            return true;
        }

        //Called when cancel button pressed.  Return true if successful.
        protected virtual bool OnCancel()
        {
            return true;
        }
    }
}
