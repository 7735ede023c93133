/*
 * Read-only to outside code: each setter is internal, and because internal abstract accessors
 * cannot be overridden from another assembly, only this assembly can implement the class. The card
 * number comes masked, and ExpDate is a short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility
{
    /// <summary>
    /// Card payment data kept with a payment line.
    /// </summary>
    public abstract class ExtensibilityCardPaymentData
    {
        public abstract string MaskedCardNumber { get; internal set; }
        public abstract short ExpDate { get; internal set; }
        public abstract bool ManualEntry { get; internal set; }
        public abstract bool ManualAuth { get; internal set; }
        public abstract int TenderMediaId { get; internal set; }
        public abstract string TenderMediaName { get; internal set; }
    }
}
