/*
 * Adds extensibility data to a master check detail item and to a list of child items, then links
 * them into one group through parent detail links. The static entry method runs the master and
 * then each child through the base processing path. The parent-detail-changed handler records each
 * item that received data in shared static fields: the rollback list, the master item and the last
 * detail link seen. After the loop the master is linked to the last item, and on failure every
 * recorded item is voided and the check is re-sorted and re-totalled. The static fields hold the
 * state of one call and are reset in the finally block.
 */
using System;
using System.Collections.Generic;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility.Ops;


namespace Elmetor.Ops.CommandHandlers
{
    internal class CheckDetailMultipleItemModifierUtility : CheckDetailItemModifierUtility
    {
        /// <summary>
        /// Static state shared by all instances during one AddExtensibilityDataToMultipleItems
        /// call: the first item that received data, whether the master is being processed, the
        /// detail link the next item should point to, and the items to void on failure.
        /// </summary>
        private static CheckDetailItem _masterDetailItem;
        private static bool _isMasterItem;
        private static int _currentParentDetailLink;
        private static IList<CheckDetailItem> _autoVoidList;
         
        /// <summary>
        /// Private, so instances are made only by the static entry method, which sets up the static
        /// state that each instance's handler relies on.
        /// </summary>
        private CheckDetailMultipleItemModifierUtility(CheckDetailItemModifierUtilityDataBase detailItemData) : base(detailItemData)
        {}

        /// <summary>
        /// This binds a group of check detail items (linked by parent detail link). The method will auto void and sort items if any one of the additions fails.
        /// </summary>
        public static bool AddExtensibilityDataToMultipleItems(CheckDetailItemModifierUtilityDataBase masterItemData, List<CheckDetailItemModifierUtilityDataBase> childItemDataList)
        {
            string calledMethodName = @"CheckDetailMultipleItemModifierUtility.AddExtensibilityDataToMultipleItems";
            const ELogLevel logLevelDebug = ELogLevel.Debug;
            
            LogUtils.Log(logLevelDebug, string.Format("{0} Attempt to add a group of linked extensiblity data to check detail.", calledMethodName), (ErrorCode)0);

            bool isCheckDetailItemModifiedSuccessfully = false;

            try // begin try block
            {
                // With no child list the call goes to the base single-item path, and none of the
                // static linking state is used.
                if (childItemDataList == null) // just a regular item that doesn't need to me modified - so use the base call.
                {
                    isCheckDetailItemModifiedSuccessfully = AddExtensibilityDataToCheckDetail(masterItemData);
                }
                else // create child(ren) linked to a parent
                {
                    // _isMasterItem is true only while the master is processed, so the handler
                    // stores that item as _masterDetailItem; it is cleared before the children
                    // run.
                    _autoVoidList = new List<CheckDetailItem>();
                    _isMasterItem = true;
                    isCheckDetailItemModifiedSuccessfully = new CheckDetailMultipleItemModifierUtility(masterItemData).PerformCheckProcessing();
                    _isMasterItem = false;
                    foreach (var childItemData in childItemDataList)
                    {
                        // Children are processed in list order, and the loop stops at the first
                        // failure, leaving later children unprocessed; the false result then
                        // triggers the auto void in the finally block.
                        isCheckDetailItemModifiedSuccessfully = new CheckDetailMultipleItemModifierUtility(childItemData).PerformCheckProcessing();
                        if (!isCheckDetailItemModifiedSuccessfully)
                        {
                            break;
                        }
                    }

                    // Closes the chain: each child already points to the item before it, and the
                    // master now points to the last one. For example, with master link 10 and
                    // children with links 11 and 12, the children get parent links 10 and 11 and
                    // the master gets 12; with an empty child list the master points to its own
                    // link.
                    _masterDetailItem.ParentDetailLink = _currentParentDetailLink;
                } // end execution
                
                
            } // end try block
            catch (Exception e)
            {
                string formattedErrorStringForLog = string.Format("{0}: Error occurred: {1}", calledMethodName, e.Message);
                LogUtils.Log(ELogLevel.Error, formattedErrorStringForLog, (ErrorCode)0);
                // Any exception becomes a false result, so the finally block rolls the group back.
                isCheckDetailItemModifiedSuccessfully = false;
            }
            finally
            {
                // The rollback runs before the list is cleared because PerformAutoVoid reads
                // _autoVoidList; the resets after it let the next call start with no master, no
                // list and no link.
                PerformAutoVoid(isCheckDetailItemModifiedSuccessfully, masterItemData);
                _isMasterItem = false;
                _masterDetailItem = null;
                _autoVoidList = null;
                _currentParentDetailLink = 0;
            }

            return isCheckDetailItemModifiedSuccessfully;
        }

        private static void PerformAutoVoid(bool isModifyOperationSuccessful, CheckDetailItemModifierUtilityDataBase checkDetailModifierUtilityData)
        {
            string calledMethodName = @"CheckDetailMultipleItemModifierUtility.PerformAutoVoid";
            try
            {
                // Nothing happens on success; on failure each recorded item first gets an empty
                // extensibility list and is then voided with the cancel reason.
                if (!isModifyOperationSuccessful)
                {
                    LogUtils.Log(ELogLevel.Debug, string.Format("{0} Performing auto void of multiply added check detail items.", calledMethodName), (ErrorCode) 0);
                    foreach (CheckDetailItem checkDetailItem in _autoVoidList)
                    {
                        checkDetailItem.ExtensibilityData = new DbExtensibilityDataDetailList();
                        Elmetor.Ops.Void.Voider voider = new Elmetor.Ops.Void.Voider(checkDetailModifierUtilityData.CheckSession, checkDetailModifierUtilityData.OpsProcessor, checkDetailModifierUtilityData.DataStoreClient, OpsVoidReason.Cancel);
                        voider.VoidOrErrorCorrectAll(checkDetailItem, true);
                    }

                    // After voiding, the detail is re-sorted and the totals are recalculated so
                    // the check reflects the removed items.
                    checkDetailModifierUtilityData.CheckSession.SortedDetail.SortCheckDetail(checkDetailModifierUtilityData.GuestCheck, checkDetailModifierUtilityData.CheckSession.RvcParm, checkDetailModifierUtilityData.OpsProcessor.DataStore, checkDetailModifierUtilityData.CheckSession.BaseCurrencyDp, checkDetailModifierUtilityData.CheckSession.MConsolidation, checkDetailModifierUtilityData.OpsProcessor.OpsNumberFormatInfo);
                    checkDetailModifierUtilityData.CheckSession.CalculateTotals();
                }
            }
            catch (Exception e)
            {
                // Rollback errors are logged and swallowed, so the caller's finally block still
                // resets the static state.
                string formattedErrorStringForLog = string.Format("{0}: Error occurred: {1}", calledMethodName, e.Message);
                LogUtils.Log(ELogLevel.Error, formattedErrorStringForLog, (ErrorCode)0);
            }
        }

        protected override void OnParentDetailChanged(object sender, Elmetor.PosCore.Checks.ParentDetailChangedEventArgs parentDetailChangedEventArgs)
        {
            string calledMethod = "OnParentDetailChanged";
            LogDebug(calledMethod, "The parent check detail changed event has been fired.");

            // Only items that pass ValidateCheckDetailItemType are handled; all other events are
            // ignored.
            if (ValidateCheckDetailItemType(parentDetailChangedEventArgs.ParentItem))
            {
                if (parentDetailChangedEventArgs.Action == Elmetor.PosCore.Checks.ParentDetailChangedEventArgs.ActionType.Add)
                {
                    // Prevents this instance from attaching data twice when the Add event fires
                    // more than once.
                    if (!_extensibilityDataAdded)
                    {
                        // do any post ops posting processing here.
                        bool performPostOpsProcessingTasksResult = _checkDetailItemModifierData.PerformPostOpsProcessingTasks(parentDetailChangedEventArgs.ParentItem);
                        if (performPostOpsProcessingTasksResult)
                        {
                            DbExtensibilityDataDetailList dbExtensibilityDataDetailList = _checkDetailItemModifierData.GuestCheck.Detail.AddExtensibility(parentDetailChangedEventArgs.ParentItem, _dbExtensibilityDataDetail);

                            if (dbExtensibilityDataDetailList != null)
                            {
                                // Only items that actually received data join the rollback list
                                // and the link chain.
                                _extensibilityDataAdded = true;
                                _autoVoidList.Add(parentDetailChangedEventArgs.ParentItem);
                                // we have found the surrounding linked function. the first creation is used as the master used to initiate the check. The rest become children to the master detail item.
                                if (_isMasterItem)
                                {
                                    _masterDetailItem = parentDetailChangedEventArgs.ParentItem;
                                    _currentParentDetailLink = parentDetailChangedEventArgs.ParentItem.DetailLink;
                                }
                                else
                                {
                                    // A child points to the previous item's link and then becomes
                                    // the item that the next child will point to.
                                    parentDetailChangedEventArgs.ParentItem.ParentDetailLink = _currentParentDetailLink;
                                    _currentParentDetailLink = parentDetailChangedEventArgs.ParentItem.DetailLink;
                                }
                            }
                        }
                    }
                }
                else if (parentDetailChangedEventArgs.Action == Elmetor.PosCore.Checks.ParentDetailChangedEventArgs.ActionType.Update)
                {  // Ops does add new payment item to check detail then copies Customer Account Number to an existing detail item.  That casues this event to fire again. Add code to mask the account number.
                    PerformExtensibilityDetailFixForPayment(parentDetailChangedEventArgs.ParentItem);
                }
            }
        }
    }
}
