/*
 * Maps non-local DateTime values from check summary data to the local times that the same record
 * already carries, so later conversions can reuse them instead of calling ToLocalTime.
 * AddCheckData fills the map from pairs of local and original fields. ToLocalTime consults the
 * map, passes Local-kind values through unchanged, falls back to conversion on a miss, and counts
 * each outcome for GetStats. When the cache is disabled at construction, nothing is stored and
 * every call converts directly.
 */
using System;
using System.Collections.Generic;

namespace Elmetor.Ops
{
    // Cache of non-local => DateTimeKind.Local mappings from CheckSummaryData fields.
    public class DateTimeLocalTimeCache
    {
        /// <summary>
        /// The map is keyed by the original DateTime. DateTime equality compares ticks only, so the
        /// Kind of a key does not affect lookup.
        /// </summary>
        private Dictionary<DateTime, DateTime> _Map = new Dictionary<DateTime, DateTime>();
        internal bool CacheEnabled { get; private set; }

        private int _Hits;
        private int _Misses;
        private int _Locals;

        internal DateTimeLocalTimeCache(bool cacheEnabled)
        {
            CacheEnabled = cacheEnabled;
        }

        internal void AddCheckData(CheckSummaryData csd)
        {
            if (CacheEnabled)
            {
                CheckToAdd(csd.CheckTime, csd.OriginalCheckTime);
                CheckToAdd(csd.FirstPrintTime, csd.OriginalFirstPrintTime);
                CheckToAdd(csd.AutofireDateTime, csd.OriginalAutofireTime);
                CheckToAdd(csd.RequestedPickupDateTimeLocal, csd.OriginalRequestedPickupDateTime);
                CheckToAdd(csd.QuotedPickupDateTimeLocal, csd.OriginalQuotedPickupDateTime);
                CheckToAdd(csd.ActualPickupDateTimeLocal, csd.OriginalActualPickupDateTime);
                CheckToAdd(csd.RequestedDeliveryDateTimeLocal, csd.OriginalRequestedDeliveryDateTime);
                CheckToAdd(csd.QuotedDeliveryDateTimeLocal, csd.OriginalQuotedDeliveryDateTime);
                CheckToAdd(csd.ActualDeliveryDateTimeLocal, csd.OriginalActualDeliveryDateTime);
                CheckToAdd(csd.PickupPersonArrivalDateTimeLocal, csd.OriginalPickupPersonArrivalDateTime);
                CheckToAdd(csd.OrderConfirmedDateTimeLocal, csd.OriginalOrderConfirmedDateTime);
            }
        }

        private void CheckToAdd(DateTime? localDt, DateTime originalDt)
        {
            // Pairs with no local value are skipped, as are pairs whose original is already Local;
            // ToLocalTime returns Local values unchanged anyway.
            if (localDt.HasValue && originalDt.Kind != DateTimeKind.Local)
            {
                // This uses indexer assignment, so a repeated original time overwrites the earlier
                // mapping instead of throwing.
                _Map[originalDt] = localDt.Value;
            }
        }

        internal DateTime ToLocalTime(DateTime dtIn)
        {
            DateTime dt;
            if (CacheEnabled)
            {
                if (dtIn.Kind == DateTimeKind.Local)
                {
                    dt = dtIn;
                    _Locals++;
                }
                else
                {
                    // A miss converts the value but does not store the result, so the same value
                    // misses again on the next call.
                    if (!_Map.TryGetValue(dtIn, out dt))
                    {
                        dt = dtIn.ToLocalTime();
                        _Misses++;
                    }
                    else
                    {
                        _Hits++;
                    }
                }
            }
            else
            {
                dt = dtIn.ToLocalTime();
            }
            return dt;
        }

        internal string GetStats()
        {
            if (CacheEnabled)
            {
                return $"DateTimeLocalTimeCache: entries {_Map.Count}, hits {_Hits}, misses {_Misses}, locals {_Locals}";
            }
            else
            {
                return "DateTimeLocalTimeCache disabled";
            }
        }
    }
}
