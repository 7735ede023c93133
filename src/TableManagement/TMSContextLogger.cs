/*
 * Gives table management static logging entry points for the reservation availability code. Each
 * one is tagged by class and method name and takes either a text entry or a limit or availability
 * record. All the bodies are empty, so calls return at once and their arguments are not used.
 */
using Elmetor.GMSDataService;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.TableManagement
{
    internal class TMSContextLogger
    {
        #region Enumerations
        /// <summary>
        /// Has one member, so every entry is tagged with the reservation availability class.
        /// </summary>
        public enum TMSClasses
        {
            ReservationAvailability,
        }

        /// <summary>
        /// Holds one value per reservation availability operation, used as the method tag on each
        /// entry.
        /// </summary>
        public enum ReservationAvailabilityMethods
        {
            GetDuration,
            GetReservations,
            GetReservationsInDateTimeRange,
            UpdateAllSeatingInRange,
            UpdateAllAcceptanceInRange,
            UpdateAllOccupancyInRange,
            InitializeAllSeatingInRange,
            InitializeAllAcceptanceInRange,
            InitializeAllOccupancyInRange,
            IsResvTimeAvailable,
            GetAvailability,
            CheckAvailability,
            GetReservationAvailability,
            GetListOfAvailableTimes,
            CanAccommodateResv,
            LoadAvailabilityDetailsForPeriod,
            GetSeatingCapacity,
            GetSeatingLimit,
            GetSeatingCapacities,
            GetActiveSeatingLimits,
            GetOccupancyLimit,
            GetActiveOccupancyLimits,
            GetAcceptanceLimit,
            GetActiveAcceptanceLimits,
            GetPotentialReservationTimes,
            GetPreferredAcceptanceLimits,
            RetrieveReservationPeriod
        }
        #endregion

        #region Debug
        internal static void DEBUG_LOGGER(TMSClasses className, ReservationAvailabilityMethods methodName, string logEntry)
        {
        }

        internal static void DEBUG_LOGGER(TMSClasses className, ReservationAvailabilityMethods methodName,
                                                                      DbTMSAcceptanceLimit DbTMSAcceptanceLimit)
        {
        }

        internal static void DEBUG_LOGGER(TMSClasses className, ReservationAvailabilityMethods methodName,
                                                                      DbTMSOccupancyLimit DbTMSOccupancyLimit)
        {
        }

        internal static void DEBUG_LOGGER(TMSClasses className, ReservationAvailabilityMethods methodName,
                                                                      DbTMSSeatingLimit DbTMSSeatingLimit)
        {
        }

        internal static void DEBUG_LOGGER(TMSClasses className, ReservationAvailabilityMethods methodName,
                                                                      GmsReservationAvailabilityDetail reservationAvailabilityDtl)
        {
        }

        /// <summary>
        /// Takes only a location string and no class or method tag.
        /// </summary>
        internal static void REFRESH_DEBUG_LOGGER(string refreshLocation)
        {
        }
        #endregion
    }
}
