/*
 * Lets extensibility code add, find, update and remove extensibility data records on one check.
 * Writes go through the CheckHeader passed in. Lookups read the ops session's check detail, keep
 * only extensibility-data entries, and match on app name and, optionally, data name. Update
 * removes every record with the same app and data name, then adds one record. When no check
 * session was supplied, the find methods return empty lists.
 */
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// Contains the extensibility detail for the check.
    /// </summary>
    internal class OpsCheckExtensibilityDetail : CheckExtensibilityDetail
    {
        #region Private Data Members
        private CheckHeader _checkHeader;
        private CheckSession _checkSession;
        #endregion
        //Begin Private Members
        OpsSessionState _opsSession;

        internal OpsCheckExtensibilityDetail(CheckHeader checkHeader, CheckSession checkSession)
        {
            _checkHeader = checkHeader;
            _checkSession = checkSession;
            if (_checkSession != null)
            {
                // The session used by Find and RemoveAll comes from the check session's ops
                // processor, not from the header, and stays null when checkSession is null.
                _opsSession = _checkSession.OpsProc.OpsExtensibilityState;
            }
        }

        public override Int32 Add(String applicationName, String displayText, String dataName, String data)
        {
            // Defaults for the short overload: no print option bits and both flags off.
            return Add(applicationName, displayText, dataName, data, null, 0, 0);
        }

        /// <returns>Returns 1 to indicate success</returns>
        public override Int32 Add(String applicationName, String displayText, String dataName, String data, string printOptionBits, int postToMyElmetor, int reprocess)
        {
            // applicationName is not placed into the info object, so the header decides the stored
            // app name; OpsCheckHeader sets it to the current execution context name.
            ExtensibilityDataInfo typedData = new ExtensibilityDataInfo(displayText, dataName, data);

            // Null or empty print option bits leave the info object's own default in place.
            if (!string.IsNullOrEmpty(printOptionBits))
            {
                typedData.PrintOptionBits = printOptionBits;
            }
            // Any nonzero int turns a flag on, so 1, 2 and -1 all give true.
            typedData.PostToMyElmetor = (postToMyElmetor != 0);
            typedData.Reprocess = (reprocess != 0);


            // Maps the header's bool result to 1 for success and 0 for failure.
            if (!_checkHeader.AddExtensibilityData(typedData))
                return 0;

            return 1;
        }

        public override bool AddExtensibilityData(ExtensibilityDataInfo info)
        {
            return _checkHeader.AddExtensibilityData(info);
        }

        /// <summary>
        /// Find all records for this appName
        /// </summary>
        public override ArrayList Find(string applicationName)
        {
            // A new list is returned on each call, empty when there is no session or no match;
            // names are compared with ==, which is ordinal and case-sensitive.
            ArrayList rtnVal = new ArrayList();

            if (_opsSession == null)
            {
                return rtnVal;
            }

            // Only entries whose DetailType is ExtensibilityData reach the cast, so other detail
            // types are filtered out first.
            foreach (OpsExtensibilityDataDetail data in _opsSession.CheckDetail.Where(x => x.DetailType == CheckDetailType.ExtensibilityData).Cast<OpsExtensibilityDataDetail>())
            {
                if (data.ExtensibilityAppName == applicationName)
                {
                    rtnVal.Add(data);
                }
            }


            return rtnVal;
        }

        /// <summary>
        /// Find all records for this appName and extensibilityDataName
        /// </summary>
        public override ArrayList Find(string applicationName, string dataName)
        {
            ArrayList rtnVal = new ArrayList();

            if (_opsSession == null)
            {
                return rtnVal;
            }

            foreach (OpsExtensibilityDataDetail data in _opsSession.CheckDetail.Where(x => x.DetailType == CheckDetailType.ExtensibilityData).Cast<OpsExtensibilityDataDetail>())
            {
                if (data.ExtensibilityAppName == applicationName && data.ExtensibilityDataName == dataName)
                {
                    rtnVal.Add(data);
                }
            }

            return rtnVal;
        }

        public override ExtensibilityDataDetail Get(int detailLink)
        {
            // The detail link is resolved on the guest check and the result is wrapped together
            // with that check; as yields null when the link is not an extensibility record.
            return new OpsExtensibilityDataDetail(this._checkSession.GuestCheck.Detail.GetItemFromDetailLink(detailLink) as DbExtensibilityDataDetail, this._checkSession.GuestCheck);
        }

        public override int RemoveAll(string applicationName)
        {
            List<OpsExtensibilityDataDetail> list = new List<OpsExtensibilityDataDetail>();

            // Matches are collected in this loop and removed only afterwards, so the detail being
            // enumerated is not changed mid-loop.
            foreach (OpsExtensibilityDataDetail i in _opsSession.CheckDetail.Where(x => x.DetailType == CheckDetailType.ExtensibilityData).Cast<OpsExtensibilityDataDetail>())
            {
                // COMPARE APP NAMES
                if(i.ExtensibilityAppName == applicationName)
                {
                    // Make sure info is not null
                    if (i != null)
                    {
                        list.Add(i);
                    }
                }
            }

            // The count is the number of matches found; the results of the individual removals are
            // not checked.
            int found = list.Count;

            list.ForEach(x =>
                {
                    // Remove Each item from the DbGuestCheck or OPS object
                    _checkHeader.RemoveExtensibilityData(x);
                });

            return found;
        }

        public override int RemoveAll(string applicationName, string dataName)
        {
            // Same two-pass pattern as the single-name overload, with the data name also required
            // to match.
            List<OpsExtensibilityDataDetail> list = new List<OpsExtensibilityDataDetail>();
            
            foreach (OpsExtensibilityDataDetail i in _opsSession.CheckDetail.Where(x => x.DetailType == CheckDetailType.ExtensibilityData).Cast<OpsExtensibilityDataDetail>())
            {
                // COMPARE APP NAMES
                if(i.ExtensibilityAppName == applicationName)
                {
                    // COMPARE DATA NAMES
                    if (i.ExtensibilityDataName == dataName)
                    {

                        // Make sure info is not null
                        if (i != null)
                        {
                            list.Add(i);
                        }
                    }
                }
            }

            int found = list.Count;

            // step through each item and remove them
            list.ForEach(x =>
                {
                    // Remove Each item from the DbGuestCheck or OPS object
                    _checkHeader.RemoveExtensibilityData(x);
                });
 
            return found;
        }

        public override bool RemoveExtensibilityData(ExtensibilityDataDetail item)
        {
            return _checkHeader.RemoveExtensibilityData(item);
        }

        public override Int32 Update(String applicationName, String displayText, String dataName, String data)
        {
            // Every existing record with this app and data name is removed first, so two old
            // matches become one new record; the return value is the Add result, not the removal
            // count.
            RemoveAll(applicationName, dataName);
            return Add(applicationName, displayText, dataName, data);
        }


        public override Int32 Update(String applicationName, String displayText, String dataName, String data, string printOptionBits, int postToMyElmetor, int reprocess)
        {
            // Same remove-then-add as the shorter overload, carrying the print options and flags
            // into the new record.
            RemoveAll(applicationName, dataName);
            return Add(applicationName, displayText, dataName, data, printOptionBits, postToMyElmetor, reprocess);
        }


    }
}
