/*
 * Holds cash pull amounts for one receptacle, identified by guid, receptacle ID and type, and
 * broken down into per-class entries. The first constructor starts an empty list that
 * AddClassCashPull fills. The second stores the caller's list reference as is, so changes through
 * either reference show in both. A null list there makes AddClassCashPull throw.
 */
using System;
using System.Collections.Generic;

namespace Elmetor.Ops.CashManagement
{
    internal class CashPullBalance
    {
        private string mGuid;   
        private long mReceptacleId;
        private byte mReceptacleType;
        private List<ClassCashPullBalance> mClassCashPulls;

        internal CashPullBalance(string guid, long receptacleId, byte receptacleType)
        {
            this.mGuid = guid;
            this.mReceptacleId = receptacleId;
            this.mReceptacleType = receptacleType;
            this.mClassCashPulls = new List<ClassCashPullBalance>();
        }

        internal CashPullBalance(string guid, long receptacleId, byte receptacleType, List<ClassCashPullBalance> classCashPulls)
        {
            this.mGuid = guid;
            this.mReceptacleId = receptacleId;
            this.mReceptacleType = receptacleType;
            this.mClassCashPulls = classCashPulls;
        }

        internal string Guid { get { return mGuid; } }

        internal long ReceptacleID { get { return mReceptacleId; } }

        internal byte ReceptacleType { get { return  mReceptacleType; } }

        /// <summary>
        /// Returns the live list rather than a copy, so callers can change its contents even though
        /// the property has no setter.
        /// </summary>
        internal List<ClassCashPullBalance> ClassCashPulls { get { return  mClassCashPulls; } }

        internal void AddClassCashPull(ClassCashPullBalance cashPull) { this.mClassCashPulls.Add(cashPull); }
    }
}
