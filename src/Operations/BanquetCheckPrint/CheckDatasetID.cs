/*
 * Defines a closed set of named identifiers, each pairing a number with the exact string it
 * converts to. Each instance registers itself by name in a static dictionary from its private
 * constructor. That registry lets the implicit conversion from string map a name back to the
 * shared instance. Because the constructor is private, the valid names are exactly the static
 * fields declared below.
 */
using System.Collections.Generic;

namespace Elmetor.Ops.Operations.BanquetCheckPrint
{
    public sealed class CheckDatasetID
    {
        /// <summary>
        /// Must stay declared before every instance field: static initializers run in textual
        /// order, so a later declaration would still be null when the first constructor registers,
        /// and type initialization would fail.
        /// </summary>
        private static readonly Dictionary<string, CheckDatasetID> _instance = new Dictionary<string, CheckDatasetID>();

        /// <summary>
        /// Numbers run 1 to 28 here, 51 to 83 for the lbl entries and 101 to 112 for the last
        /// group, and each name appears once; a repeated name would replace the earlier entry in
        /// the registry.
        /// </summary>
        public static readonly CheckDatasetID Cheque_Number = new CheckDatasetID(1, "Cheque_Number");
        public static readonly CheckDatasetID Cust_Organization = new CheckDatasetID(2, "Cust_Organization");
        public static readonly CheckDatasetID Cust_Name = new CheckDatasetID(3, "Cust_Name");
        public static readonly CheckDatasetID Cust_Address1 = new CheckDatasetID (4, "Cust_Address1");
		public static readonly CheckDatasetID Cust_Address2 = new CheckDatasetID(5, "Cust_Address2");
		public static readonly CheckDatasetID Cust_City = new CheckDatasetID(6, "Cust_City");
		public static readonly CheckDatasetID Cust_State = new CheckDatasetID(7, "Cust_State");
		public static readonly CheckDatasetID Cust_Zip = new CheckDatasetID(8, "Cust_Zip");
		public static readonly CheckDatasetID Cust_Event = new CheckDatasetID(9, "Cust_Event");
		public static readonly CheckDatasetID Function_Room = new CheckDatasetID(10, "Function_Room");
		public static readonly CheckDatasetID Account_Num = new CheckDatasetID(11, "Account_Num");
		public static readonly CheckDatasetID Meal_Period = new CheckDatasetID(12, "Meal_Period");
		public static readonly CheckDatasetID Cheque_Date = new CheckDatasetID(13, "Cheque_Date");
		public static readonly CheckDatasetID Cheque_Time = new CheckDatasetID(14, "Cheque_Time");
		public static readonly CheckDatasetID Sales_Person = new CheckDatasetID(15, "Sales_Person");
		public static readonly CheckDatasetID MaitreD = new CheckDatasetID(16, "MaitreD");
		public static readonly CheckDatasetID Attendence = new CheckDatasetID(17, "Attendence");
		public static readonly CheckDatasetID Gurantee = new CheckDatasetID(18, "Gurantee");
		public static readonly CheckDatasetID Total_Gross = new CheckDatasetID(19, "Total_Gross");
		public static readonly CheckDatasetID Tax = new CheckDatasetID(20, "Tax");
		public static readonly CheckDatasetID AutoServiceCharge = new CheckDatasetID(21, "AutoServiceCharge");
		public static readonly CheckDatasetID OtherCharge = new CheckDatasetID(22, "OtherCharge");
		public static readonly CheckDatasetID TotalDiscount = new CheckDatasetID(23, "TotalDiscount");
		public static readonly CheckDatasetID Gratuities = new CheckDatasetID(24, "Gratuities");
		public static readonly CheckDatasetID Total_Paid = new CheckDatasetID(25, "Total_Paid");
		public static readonly CheckDatasetID Total_Net = new CheckDatasetID(26, "Total_Net");
		public static readonly CheckDatasetID Total_Due = new CheckDatasetID(27, "Total_Due");
		public static readonly CheckDatasetID Notes = new CheckDatasetID(28, "Notes");

		public static readonly CheckDatasetID lblTitle = new CheckDatasetID(51, "lblTitle");
		public static readonly CheckDatasetID lblCheckID = new CheckDatasetID(52, "lblCheckID");
		public static readonly CheckDatasetID lblPropertyName = new CheckDatasetID(53, "lblPropertyName");
		public static readonly CheckDatasetID lblPropertyAddress = new CheckDatasetID(54, "lblPropertyAddress");
		public static readonly CheckDatasetID lblOrganization = new CheckDatasetID(55, "lblOrganization");
		public static readonly CheckDatasetID lblAcct = new CheckDatasetID(56, "lblAcct");
		public static readonly CheckDatasetID lblMealPeriod = new CheckDatasetID(57, "lblMealPeriod");
		public static readonly CheckDatasetID lblCustName = new CheckDatasetID(58, "lblCustName");
		public static readonly CheckDatasetID lblCustAddressRptOnly = new CheckDatasetID(59, "lblCustAddressRptOnly");
		public static readonly CheckDatasetID lblCustCity = new CheckDatasetID(60, "lblCustCity");
		public static readonly CheckDatasetID lblStateZipRptOnly = new CheckDatasetID(61, "lblStateZipRptOnly");
		public static readonly CheckDatasetID lblDate = new CheckDatasetID(62, "lblDate");
		public static readonly CheckDatasetID lblTime = new CheckDatasetID(63, "lblTime");
		public static readonly CheckDatasetID lblEvent = new CheckDatasetID(64, "lblEvent");
		public static readonly CheckDatasetID lblFunctionRoom = new CheckDatasetID(65, "lblFunctionRoom");
		public static readonly CheckDatasetID lblSalesperson = new CheckDatasetID(66, "lblSalesperson");
		public static readonly CheckDatasetID lblMaitred = new CheckDatasetID(67, "lblMaitred");
		public static readonly CheckDatasetID lblAttendance = new CheckDatasetID(68, "lblAttendance");
		public static readonly CheckDatasetID lblGuarantee = new CheckDatasetID(69, "lblGuarantee");
		public static readonly CheckDatasetID lblBEO = new CheckDatasetID(70, "lblBEO");
		public static readonly CheckDatasetID lblSignature = new CheckDatasetID(71, "lblSignature");
		public static readonly CheckDatasetID lblManagerSignature = new CheckDatasetID(72, "lblManagerSignature");
		public static readonly CheckDatasetID lblGrossTotal = new CheckDatasetID(73, "lblGrossTotal");
		public static readonly CheckDatasetID lblTax = new CheckDatasetID(74, "lblTax");
		public static readonly CheckDatasetID lblAutoServiceCh = new CheckDatasetID(75, "lblAutoServiceCh");
		public static readonly CheckDatasetID lblServiceCh = new CheckDatasetID(76, "lblServiceCh");
		public static readonly CheckDatasetID lblDiscount = new CheckDatasetID(77, "lblDiscount");
		public static readonly CheckDatasetID lblNetTotal = new CheckDatasetID(78, "lblNetTotal");
		public static readonly CheckDatasetID lblPaid = new CheckDatasetID(79, "lblPaid");
		public static readonly CheckDatasetID lblDue = new CheckDatasetID(80, "lblDue");
		public static readonly CheckDatasetID lblThankYouMessage1 = new CheckDatasetID(81, "lblThankYouMessage1");
		public static readonly CheckDatasetID lblThankYouMessage2 = new CheckDatasetID(82, "lblThankYouMessage2");
		public static readonly CheckDatasetID lblThankYouMessage3 = new CheckDatasetID(83, "lblThankYouMessage3");

		public static readonly CheckDatasetID Group_Name = new CheckDatasetID(101, "Group_Name");
		public static readonly CheckDatasetID Item_Name = new CheckDatasetID(102, "Item_Name");
		public static readonly CheckDatasetID Units = new CheckDatasetID(103, "Units");
		public static readonly CheckDatasetID PriceUnit = new CheckDatasetID(104, "PriceUnit");
		public static readonly CheckDatasetID PriceTotal = new CheckDatasetID(105, "PriceTotal");
		public static readonly CheckDatasetID HideCondiment = new CheckDatasetID(106, "HideCondiment");
		public static readonly CheckDatasetID CondimentDetail = new CheckDatasetID(107, "CondimentDetail");
		public static readonly CheckDatasetID CondimentTotal = new CheckDatasetID(108, "CondimentTotal");
		public static readonly CheckDatasetID Group_Order = new CheckDatasetID(109, "Group_Order");
		public static readonly CheckDatasetID Sub_Group_Order = new CheckDatasetID(110, "Sub_Group_Order");
		public static readonly CheckDatasetID HideItemRow = new CheckDatasetID(111, "HideItemRow");
		public static readonly CheckDatasetID Item_id = new CheckDatasetID(112, "Item_id");

		/// <summary>
		/// The name serves both as the registry key and as the string value the instance converts
		/// to.
		/// </summary>
		private readonly string _name;
		private readonly int _value;

		private CheckDatasetID(int value, string name)
        {
            _value = value;
            _name = name;
            // Indexer assignment means a later instance with the same name would replace the
            // earlier one instead of throwing.
            _instance[_name] = this;
        }

        public override string ToString()
        {
            return _name;
        }

        /// <summary>
        /// Returns the name unchanged, so Cust_City becomes "Cust_City"; a null reference here
        /// throws NullReferenceException from the ToString call.
        /// </summary>
        public static implicit operator string(CheckDatasetID str)
        {
            return str.ToString();
        }

        /// <summary>
        /// Lookup uses the exact, case-sensitive name with the dictionary's default comparer.
        /// "Item_Name" yields Item_Name, while "item_name" or any unknown name throws
        /// InvalidCastException. A null string makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static implicit operator CheckDatasetID(string str)
        {
            if (_instance.TryGetValue(str, out var dataset)) 
                return dataset;
            else
                throw new System.InvalidCastException();
        }
    }
}
