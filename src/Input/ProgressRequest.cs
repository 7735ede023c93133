/*
 * Describes a progress prompt whose title and prompt come from translated text. The current step
 * is kept in the wrapped OpsProgressRequest, not in this object.
 */
using System;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.Input
{
    internal class ProgressRequest : BaseInputRequest
    {
        public void Init(TranslatedText tt, Enum title, Enum prompt, NumberRange rangeType)
        {
            this.Title = new TransTextString(title, tt);
            this.Prompt = new TransTextString(prompt, tt);
        }

        public int Step
        {
            get
            {
                return this.OpsProgressRequest.Step;
            }
            set
            {
                this.OpsProgressRequest.Step = value;
            }
        }

        /// <summary>
        /// With the default bounds of 0 and 100, a Step of 25 is a quarter of the range.
        /// </summary>
        public int Minimum = 0;
        public int Maximum = 100;

        public OpsProgressRequest OpsProgressRequest = new OpsProgressRequest();
    }
}
