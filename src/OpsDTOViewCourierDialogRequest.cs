/*
 * Backs a dialog that shows the delivery orders assigned to one courier. The constructor stores
 * the courier name and context and builds translatable labels, whose properties resolve in
 * LanguageId on each read. DeliveryCheckDataGridList scans the context's dispatch check list on
 * every read and turns each check linked to the courier into a five-column grid row.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.DTO;
using Elmetor.PosCore.Text;
using Elmetor.Ops.Input;

#endregion

namespace Elmetor.Ops
{
    public class OpsDTOViewCourierDialogRequest : OpsCustomRequest
    {

        #region private fields

        /// <summary>
        /// Protected, so subclasses overriding InitTranslatableContent can build further labels
        /// from the same text source.
        /// </summary>
        protected TranslatedText translatedText;
        protected ITranslatableString _assignedOrders;
        protected ITranslatableString _allDispatchOrders;
        protected ITranslatableString _OrderStatusLabel;
        protected ITranslatableString _GuestNameLabel;
        protected ITranslatableString _OrderTotalLabel;
        protected ITranslatableString _IntendedPaymentTypeLabel;
        protected ITranslatableString _PostalLabel;
        protected string courierName;
        #endregion

        public bool DialogResult;

        #region Properties
        public string OrderStatusLabel
        {
            get
            {
                return (_OrderStatusLabel.GetString(LanguageId));
            }
        }
        public string GuestNameLabel
        {
            get
            {
                return (_GuestNameLabel.GetString(LanguageId));
            }
        }
        public string OrderTotalLabel
        {
            get
            {
                return (_OrderTotalLabel.GetString(LanguageId));
            }
        }
        public string IntendedPaymentTypeLabel
        {
            get
            {
                return (_IntendedPaymentTypeLabel.GetString(LanguageId));
            }
        }
        public string PostalLabel
        {
            get
            {
                return (_PostalLabel.GetString(LanguageId));
            }
        }
        public string AssignedOrders
        {
            get
            {
                return (_assignedOrders.GetString(LanguageId));
            }
        }
        public string AllDispatchOrders
        {
            get
            {
                return (_allDispatchOrders.GetString(LanguageId));
            }
        }
        /// <summary>
        /// Returns the name passed to the constructor, which is also the match key for
        /// DeliveryCheckDataGridList.
        /// </summary>
        public string CourierName
        {
            get
            {
                return courierName;
            }
        }
        /// <summary>
        /// Rebuilt from scratch on each read, so it reflects the current dispatch list but costs a
        /// full scan every time. Rows are keyed by the check summary Guid.
        /// </summary>
        public List<DataGridRow> DeliveryCheckDataGridList
        {
            get
            {
                List<DataGridRow> retList = new List<DataGridRow>();
                foreach (DTOCheck chk in OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList)
                {
                    // A check is included when its DeliveryPersonnelDetail contains CourierName.
                    // The columns follow as customer name, order status, check total, payment
                    // detail and postal code.
                    if(chk.DeliveryPersonnelDetail.Contains(CourierName))
                    { 
                        DataGridRow newRow = new DataGridRow();
                        newRow.id = chk.CheckSummaryData.Guid;
                        newRow.columns.Add(chk.CustomerName);
                        newRow.columns.Add(chk.OrderStatusDetail);
                        newRow.columns.Add(chk.CheckTotal);
                        newRow.columns.Add(chk.PaymentDetail);
                        newRow.columns.Add(chk.DeliveryPostalCode);
                        retList.Add(newRow);
                    }
                }
                return retList;
            }
        }
        #endregion

        #region constructor

        /// <summary>
        /// Dialog to view the Orders assigned to a specific Courier
        /// </summary>
        /// <param name="tt">Translated text source</param>
        /// <param name="opsContext">Context the dialog runs in</param>
        /// <param name="name">Name of the courier</param>
        public OpsDTOViewCourierDialogRequest(TranslatedText tt, OpsContext opsContext, string name)
            : base("DTOViewCourierDialog", null, null, null, null)
        {
            var cr = new CustomRequest();

            RequestType = OpsRequestType.DTOViewCourierDialog;
            TemplateName = "Request.DTOViewCourierDialog";
            ResourceName = "DTOViewCourierDialog";
            DataPropertyName = "????";
            translatedText = tt;
            // The context is assigned here because DeliveryCheckDataGridList reads
            // OpsContext.DeliveryTakeoutInfo.
            OpsContext = opsContext;
            courierName = name;
            // Must run after translatedText is set, since every label is built from it. A subclass
            // override runs before the subclass's own constructor body.
            InitTranslatableContent();
        }
        #endregion

        #region helpers

        /// <summary>
        /// Only forwards to the base closing logic.
        /// </summary>
        protected override void CloseCurrentRequest()
        {
            base.CloseCurrentRequest();
        }
        
        /// <summary>
        /// Label text ids come from the shared delivery labels. The guest name label uses the
        /// customer name text, the order total uses the check total text and the payment type uses
        /// the payment detail text.
        /// </summary>
        protected virtual void InitTranslatableContent()
        {
            _assignedOrders = new TransTextString(OpsText.EDTOViewCourierDialogIds.AssignedOrders, translatedText);
            _allDispatchOrders = new TransTextString(OpsText.EDTOViewCourierDialogIds.AllDispatchOrders, translatedText);
            _PostalLabel = new TransTextString(OpsText.EDTOLabelsIds.PostalCodeLabel, translatedText);
            _OrderStatusLabel = new TransTextString(OpsText.EDTOLabelsIds.OrderStatusLabel, translatedText);
            _GuestNameLabel = new TransTextString(OpsText.EDTOLabelsIds.CustomerNameLabel, translatedText);
            _OrderTotalLabel = new TransTextString(OpsText.EDTOLabelsIds.CheckTotalLabel, translatedText);
            _IntendedPaymentTypeLabel = new TransTextString(OpsText.EDTOLabelsIds.PaymentDetailLabel, translatedText);

        }
        #endregion
    }
}
