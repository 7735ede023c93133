/*
 * Builds printable voucher fields for a stored value transaction from the module data at
 * construction time. These are the amounts, balance, authorization code, entry and authorization
 * flags, business date and a masked account number. The account number becomes text one byte per
 * character and is masked to its last four characters. A null or empty account number makes the
 * constructor throw with localized error text. Properties not set in the constructor keep their
 * defaults.
 */
using Elmetor.CommandModule.StoredValue;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common.Classes;
using System;
using System.Collections.Generic;
using System.Text;

namespace Elmetor.Ops.CommandHandlers
{
    internal class StoredValueVoucherData : IVoucherData
    {
        public StoredValueVoucherData(StoredValueModuleData storedValueModuleData, OpsProcessor opsProc)
        {
            TimeStamp = storedValueModuleData.BusinessDate;
            ManualEntry = storedValueModuleData.AccountNumberEntry == Elmetor.Payment.AccountNumberEntryMethod.Manual;
            ManualAuth = storedValueModuleData.IsManualAuthorization;
            // True only for a positive balance; a balance of 0 or below gives false.
            CardBalance = storedValueModuleData.AccountBalance > decimal.Zero;
            AuthAmount = storedValueModuleData.Amount;
            Balance = storedValueModuleData.AccountBalance;
            CardName = "GIFT CARD";
            AuthCode = storedValueModuleData.AuthorizationCode;
            MaskedCardNumber = GetMaskedAccountNumber(storedValueModuleData.AccountNumber, opsProc);
            // ExpDate, IssueNumber, StartDate, customer names, SvcCode and DriverData are left
            // unset, so they hold 0 or null, and HasExternalVoucherData stays false.
            ChargeTip = decimal.Zero;
        }

        public virtual bool ManualEntry { get; set; }

        public virtual bool ManualAuth { get; set; }

        public virtual bool CardBalance { get; set; }

        public virtual short ExpDate { get; set; }

        public virtual decimal AuthAmount { get; set; }

        public virtual decimal Balance { get; set; }

        public virtual string CardName { get; set; }

        public virtual string AuthCode { get; set; }

        public virtual string MaskedCardNumber { get; set; }

        public virtual string IssueNumber { get; set; }

        public virtual string StartDate { get; set; }

        public virtual string CustomerFirstName { get; set; }

        public virtual string CustomerLastName { get; set; }

        public virtual string SvcCode { get; set; }

        public virtual DateTime TimeStamp { get; set; }

        public virtual List<string> DriverData { get; set; }

        public virtual decimal ChargeTip { get; set; }

        public virtual bool HasExternalVoucherData { get; set; }

        private string SafeByteArrayToString(SafeByteArray safeByteArray, OpsProcessor opsProc)
        {
            StringBuilder accountNumber = new StringBuilder();
            if (safeByteArray != null)
            {
                for (int i = 0; i < safeByteArray.Length; i++)
                {
                    // Each byte becomes one char by direct cast, so values map to code points 0 to
                    // 255 with no text decoding.
                    accountNumber.Append((char)safeByteArray[i]);
                }
            }
            else
            {
                throw new Exception(opsProc.Text.GetString(OpsText.ECommandErrorsIds.eSafeByteArrayIsNull));
            }

            return accountNumber.ToString();
        }
        private string GetMaskedAccountNumber(SafeByteArray safeByteArray, OpsProcessor opsProc)
        {
            string maskedAccountNumber = "";
            string accountNumber = SafeByteArrayToString(safeByteArray, opsProc);

            if (string.IsNullOrEmpty(accountNumber))
            {
                throw new Exception(opsProc.Text.GetString(OpsText.ECommandErrorsIds.eUnableToConvertCardNumber));
            }

            // Masks all but the last four characters, e.g. the nine-character "123456789" gives
            // numAster 5 and "*****6789"; four or fewer characters are returned unmasked.
            if (accountNumber.Length > 4)
            {
                int numAster = accountNumber.Length - 4;
                string tempAcctNumber = accountNumber.Substring(numAster);

                for (int i = 0; i < numAster; i++)
                {
                    maskedAccountNumber += "*";
                }
                maskedAccountNumber += tempAcctNumber;

            }
            else
                maskedAccountNumber += accountNumber;

            return maskedAccountNumber;
        }
    }
}
