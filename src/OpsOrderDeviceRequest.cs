/*
 * Backs the order device selection dialog: it holds a list of order devices and translated column
 * headers and button captions. The row-selected command finds the device whose OrderDeviceID
 * matches the command argument and makes it SelectedOrderDevice. Assigning OrderDeviceList always
 * raises a change, and UpdateAll asks bindings to refresh everything at once. The device list
 * starts empty and is created in the constructor.
 */
using System;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;
using System.Text;
using Elmetor.Ops;
using Elmetor.PosCore;

namespace Elmetor.Ops
{
    #region Enhancement #230764
    public class OpsOrderDeviceRequest : OpsCustomRequest
    {
        #region Private
        private OrderDeviceInfoList _OrderDeviceList;
        private TranslatedText _TranslatedText;

        private ITranslatableString _IndexHeader;
        private ITranslatableString _DeviceNameHeader;
        private ITranslatableString _RedirectionHeader;
        private ITranslatableString _OverrideHeader;
        private ITranslatableString _RevCtrHeader;
        private ITranslatableString _Done;
        private ITranslatableString _Edit;
        #endregion

        #region Public

        public bool DialogResult;
        /// <summary>
        /// Stored from the constructor; the header getters below use LanguageId, not this field.
        /// </summary>
        public int _LangId;
        /// <summary>
        /// Assigns _TranslatedText before InitTranslatableContent, which builds every header from
        /// it.
        /// </summary>
        public OpsOrderDeviceRequest(TranslatedText tt, int langId)
            : base("SelectOrderDevice", null, null, null, null)
        {
            RequestType = OpsRequestType.OrderDevice;
            TemplateName = "Request.OrderDevice";
            _OrderDeviceList = new OrderDeviceInfoList();

            _TranslatedText = tt;
            _LangId = langId;
            InitTranslatableContent();
        }

        #region Header Strings

        /// <summary>
        /// Each header is translated on read with the current LanguageId.
        /// </summary>
        public string IndexHeader
        {
            get { return _IndexHeader.GetString(LanguageId); }
        }

        public string DeviceNameHeader
        {
            get { return _DeviceNameHeader.GetString(LanguageId); }
        }

        public string RedirectionHeader
        {
            get { return _RedirectionHeader.GetString(LanguageId); }
        }

        public string OverrideHeader
        {
            get { return _OverrideHeader.GetString(LanguageId); }
        }

        public string RevCtrHeader
        {
            get { return _RevCtrHeader.GetString(LanguageId); }
        }

        public string Done
        {
            get { return _Done.GetString(LanguageId); }
        }

        public string Edit
        {
            get { return _Edit.GetString(LanguageId); }
        }
        #endregion

        public OrderDeviceInfoList OrderDeviceList
        {
            get
            {
                return _OrderDeviceList;
            }
            set
            {
                // Assignment is skipped only when the same instance is passed.
                if (!Object.ReferenceEquals(_OrderDeviceList, value))
                {
                    _OrderDeviceList = value;
                }
                // The event names the OrderDeviceList property, so a binding on OrderDeviceList
                // receives the change from this setter.
                OnPropertyChanged("OrderDeviceList");
            }
        }

        /// <summary>
        /// Keeps its previous value when a row-selected command matches no device.
        /// </summary>
        public OrderDeviceInfo SelectedOrderDevice
        {
            get;
            set;
        }

        /// <summary>
        /// The Done caption reuses the OK button text id from another dialog's text set; the other
        /// captions use the order-device ids.
        /// </summary>
        private void InitTranslatableContent()
        {

            // Set the dialog title
            TranslatableTitle = new TransTextString(OpsText.EPMCTEXTIds.ORDER_DEVICE_SELECTION_TEXT, _TranslatedText);

            _IndexHeader = new TransTextString(OpsText.EPMCTEXTIds.ORDER_DEVICE_INDEX_COL_TEXT, _TranslatedText);
            _DeviceNameHeader = new TransTextString(OpsText.EPMCTEXTIds.ORDER_DEVICE_NAME_COL_TEXT, _TranslatedText);
            _RedirectionHeader = new TransTextString(OpsText.EPMCTEXTIds.ORDER_DEVICE_REDIRECTION_COL_TEXT, _TranslatedText);
            _OverrideHeader = new TransTextString(OpsText.EPMCTEXTIds.ORDER_DEVICE_OVERRIDE_COL_TEXT, _TranslatedText);
            _RevCtrHeader = new TransTextString(OpsText.EPMCTEXTIds.ORDER_DEVICE_REVCTR_COL_TEXT, _TranslatedText);
            _Done = new TransTextString(OpsText.EPMCTEXTIds.VALET_CONTROLLER_OK_BUTTON_TEXT, _TranslatedText);
            _Edit = new TransTextString(OpsText.EPMCTEXTIds.ORDER_DEVICE_EDIT_BUTTON_TEXT, _TranslatedText);


        }
        #endregion

        protected override void CloseCurrentRequest()
        {
            base.CloseCurrentRequest();
        }

        #region Commands
        /// <summary>
        /// Compares each device's OrderDeviceID value, as a string, with Arguments, and the first
        /// match wins. For example, Arguments "3" selects the device whose id is 3. A null
        /// Arguments, or no match, leaves the selection unchanged.
        /// </summary>
        public void ProcessDataGridRowSelectedCommand(OpsCommand command)
        {
            if (command.Arguments != null)
            {
                foreach (OrderDeviceInfo l_OrderDeviceInfo in OrderDeviceList)
                {
                    if (Convert.ToString(l_OrderDeviceInfo.GetOrderDevice().OrderDeviceID.Value) == command.Arguments)
                    {
                        SelectedOrderDevice = l_OrderDeviceInfo;
                        break;
                    }
                }
            }
        }
       
        /// <summary>
        /// Passes a null property name, which under the INotifyPropertyChanged convention signals
        /// that every property changed, so all bindings re-read their values at once.
        /// </summary>
        public void UpdateAll()
        {
            OnPropertyChanged(null);
        }
        #endregion
    }

    #endregion
}
