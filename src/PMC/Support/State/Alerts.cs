/*
 * Exposes an alerts page to the form layer: a localized title, the alert event log rendered as one
 * text block by AlertLog, and a fixed configuration label string.
 */
using System.Text;
using SimphonyUtilities.Tracking.Alerting;

namespace Elmetor.Ops.PMC.Support.State
{
    class Alerts : BaseForm
    {
        #region BaseForm Overrides

        public override string Title
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.ALERTS, OP.CurrentLangId); }
        }

        public string EventsText
        {
            get { return AlertLog.FormatTextBlock(); }
        }

        public string ConfigurationText
        {
            get { return "ConfigurationText"; }
        }

        #endregion			//BaseForm Overrides
    }
}
