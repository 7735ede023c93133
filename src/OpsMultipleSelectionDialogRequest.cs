/*
 * Presents a list of strings as a multiple-selection dialog. The constructor wraps each string in
 * a StringSelectionItem inside an InputData object, which becomes the request's data. The dialog
 * writes the chosen positions back as a comma-separated string in InputData.SelectedIndices, and
 * OkToClose parses that string into the SelectedIndexes list. InitTransText must be called
 * separately to supply the title and prompt.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops;
using Elmetor.Ops.Input;
using Elmetor.PosCore;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
	public class OpsMultipleSelectionDialogRequest : OpsCustomRequest, ICommandProcessor
	{

        #region Private

        TranslatedText _TranslatedText;

        #endregion

        #region Public

        public OpsMultipleSelectionDialogRequest(List<string> optionsList)
            : base("MultipleSelectionDialog", null, null, null, null)
        {

            CustomRequest Req = new CustomRequest();

            RequestType = OpsRequestType.MultipleSelection;
            TemplateName = "Request.MultipleSelectionDialog";
            ResourceName = "MultipleSelectionDialog";
            DataPropertyName = "????";
            InputData data = new InputData();
            
            foreach (string s in optionsList)
            {
                StringSelectionItem StringOption = new StringSelectionItem() { Text = s };
                data.Items.Add(StringOption);
            }
            Data = data;
        }

        /// <summary>
        /// Items holds the wrapped options in the order given. SelectedIndices starts empty, which
        /// OkToClose reads as no selection.
        /// </summary>
        public class InputData
        {
            public List<Object> Items { get; set; }
            public string SelectedIndices { get; set; }
            public InputData()
            {
                Items = new List<Object>();
                SelectedIndices = "";
            }
        }

        /// <summary>
        /// Filled by OkToClose; it is appended to and never cleared here. For example, "0, 2,,5"
        /// yields 0, 2 and 5.
        /// </summary>
        public List<int> SelectedIndexes = new List<int>();
        /// <summary>
        /// Write-only; it forwards to the InputData held in Data, so Data must still be an
        /// InputData when it is set.
        /// </summary>
        public string SelectedIndices
        {
            set
            {
                ((InputData)Data).SelectedIndices = value;
            }
        }


        public void InitTransText(TranslatedText tt, Enum title, Enum prompt)
        {
            _TranslatedText = tt;
            TranslatableTitle = new TransTextString(title, _TranslatedText);
            TranslatablePrompt = new TransTextString(prompt, _TranslatedText);

        }
        #endregion

        #region Commands

        /// <summary>
        /// Its ToString returns the option text, which is what a list displaying these items shows.
        /// </summary>
        private class StringSelectionItem
        {
            public string Text;
            public override string ToString()
            {
                return Text;
            }
        }
        protected override bool OkToClose()
        {
            InputData inputData = Data as InputData;
            if (!string.IsNullOrEmpty(inputData.SelectedIndices))
            {
                foreach (string index in inputData.SelectedIndices.Split(','))
                {
                    if (!string.IsNullOrEmpty(index.Trim()))
                    {
                        // Each non-blank piece is trimmed and parsed; a non-numeric piece makes
                        // Int32.Parse throw FormatException.
                        SelectedIndexes.Add(Int32.Parse(index.Trim()));
                    }
                }
            }
            return true;
        }

        #endregion
    }
}
