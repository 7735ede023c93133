/*
 * Chooses which kitchen display theme should be active for the current revenue center, based on
 * its configured theme periods, and applies that theme to the OpsProcessor. Run wraps Execute and
 * carries the last chosen period ID between calls in a static field, so Execute can tell when
 * every period has just ended. Execute keeps the periods in effect now, orders several of them
 * with ComparePeriodTime and takes the first. A manually chosen theme is replaced only when the
 * winning period was not in effect at the manual update time, or when the periods have just
 * stopped.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using System;
using System.Collections.Generic;

namespace Elmetor.Ops.KdsTheme
{
    class AutoActivateKitchenTheme
    {
        OpsProcessor m_OP = null;
        /// <summary>
        /// Period chosen on the previous Execute; Run builds a new instance each call and carries
        /// this value over through s_LastPeriodID.
        /// </summary>
        long m_OrigPeriodID = 0;
        /// <summary>
        /// Static, so every Run call in the process shares it, whichever OpsProcessor is passed.
        /// </summary>
        static long s_LastPeriodID = 0;

        public static void Run(OpsProcessor op)
        {
            AutoActivateKitchenTheme autoActivateKitchenTheme = new AutoActivateKitchenTheme(op);
            autoActivateKitchenTheme.m_OrigPeriodID = s_LastPeriodID;
            autoActivateKitchenTheme.Execute();
            s_LastPeriodID = autoActivateKitchenTheme.m_OrigPeriodID;
        }

        public AutoActivateKitchenTheme(OpsProcessor op)
        {
            m_OP = op;
        }

        public CommandResult Execute()
        {
            DbKdsTheme curTheme = null;
            int curPriority = 0;
            long curPeriodID = 0;

            var allPeriods = m_OP.DataStore.ReadAllKdsThemePeriods(m_OP.OpsContext.RvcID);
            DateTime curTime = DateTime.Now;
            List<DbKdsThemePeriod> activePeriods = new List<DbKdsThemePeriod>();
            // A period with EffectivityID 0 counts as always active.
            foreach (var period in allPeriods)
            {
                if (period.EffectivityID == 0 || period.Effectivity.IsEffective(curTime))
                {
                    activePeriods.Add(period);
                }
            }

            // With no active period, the theme is null and the priority and period ID stay 0.
            if (activePeriods.Count == 0)
            {
                curTheme = null;
            }
            else if (activePeriods.Count == 1)
            {
                curTheme = m_OP.DataStore.ReadKdsThemeByID(activePeriods[0].KdsThemeID);
            }
            else
            {
                // The sort puts the most specific period first, so activePeriods[0] is the one
                // applied.
                activePeriods.Sort(ComparePeriodTime);
                curTheme = m_OP.DataStore.ReadKdsThemeByID(activePeriods[0].KdsThemeID);
            }
            if(activePeriods.Count > 0)
            {
                // The priority passed on is the winning period's ObjectNumber.
                curPriority = activePeriods[0].ObjectNumber;
                curPeriodID = activePeriods[0].KdsThemePeriodID.Value;
            }

            bool autoThemeOff = false;
            // True only on the first run after the periods go from some to none, for example 42
            // last time and 0 now. Later runs with 0 both times leave it false.
            if (m_OrigPeriodID != 0 && curPeriodID == 0)
            {
                autoThemeOff = true;
            }
            m_OrigPeriodID = curPeriodID;

            DateTime updateTime = DateTime.Now;

            // A manual theme stays unless the winning period was not in effect when the manual
            // choice was made. In that case the automatic theme is applied and a delete request is
            // sent through UpdateActiveKitchenTheme.
            if (m_OP.IsActiveKitchenThemeManual)
			{
				if (activePeriods.Count > 0 && !activePeriods[0].Effectivity.IsEffective(m_OP.ActiveKitchenThemeUpdateTime))
                {
                    m_OP.SetActiveKitchenTheme(curTheme, curPriority, updateTime);
                    KdsThemeFuctions.UpdateActiveKitchenTheme(m_OP, curTheme == null ? 0 : curTheme.KdsThemeID.Value, updateTime, true);
                }
                else if(autoThemeOff)
                {
                    // When every period has just ended, a manual theme is cleared to null.
                    m_OP.SetActiveKitchenTheme(null,curPriority, updateTime);
                }
			}
            else
            {
                // Without a manual theme, the chosen theme, which may be null, is applied on every
                // run.
                m_OP.SetActiveKitchenTheme(curTheme, curPriority, updateTime);
            }


            return CommandResult.Success;
        }

        /// <summary>
        /// Comparison for List.Sort, where lower values sort first. Nulls come first, and periods
        /// without an effectivity come last. A missing end date, stored as DateTime.MinValue, is
        /// treated as open-ended. A range that lies inside another sorts before it, while
        /// overlapping ranges that are not nested compare equal.
        /// </summary>
        static int ComparePeriodTime(DbKdsThemePeriod x, DbKdsThemePeriod y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (y == null)
            {
                return 1;
            }

            if (x.EffectivityID == 0 && y.EffectivityID == 0)
            {
                return 0;
            }
            else if (x.EffectivityID == 0)
            {
                return 1;
            }
            else if (y.EffectivityID == 0)
            {
                return -1;
            }

            DateTime xstart = x.Effectivity.StartDateTime;
            DateTime ystart = y.Effectivity.StartDateTime;
            DateTime xend = x.Effectivity.EndDateTime;
            DateTime yend = y.Effectivity.EndDateTime;
            if (xend == DateTime.MinValue)
            {
                xend = DateTime.MaxValue;
            }
            if (yend == DateTime.MinValue)
            {
                yend = DateTime.MaxValue;
            }

            //compare with date range first....
            if (xstart < ystart)
            {
                // x starts earlier and ends no earlier, so it contains y and sorts after it.
                if (xend >= yend)
                {
                    return 1;
                }
            }
            else if (xstart == ystart)
            {
                if (xend == yend)
                {
                    //then compare with time range...
                    int xtime = x.Effectivity.ActiveEndTime;
                    int ytime = y.Effectivity.ActiveEndTime;
                    // An end time at or before the start means the window runs past midnight, so a
                    // day of minutes is added. For 22:00 to 02:00, start 1320 and end 120 give an
                    // end of 1560.
                    if (x.Effectivity.ActiveStartTime >= xtime)
                    {
                        xtime += 1440;
                    }

                    if (y.Effectivity.ActiveStartTime >= ytime)
                    {
                        ytime += 1440;
                    }

                    if (x.Effectivity.ActiveStartTime < y.Effectivity.ActiveStartTime)
                    {
                        if (xtime >= ytime)
                        {
                            return 1;
                        }
                    }
                    else if (x.Effectivity.ActiveStartTime == y.Effectivity.ActiveStartTime)
                    {
                        if (xtime == ytime)
                        {
                            // With the same daily window, the period active on fewer weekdays
                            // sorts first.
                            int xDayCount = CountActiveDayofWeek(x.Effectivity.RecurrenceDayOfWeek);
                            int yDayCount = CountActiveDayofWeek(y.Effectivity.RecurrenceDayOfWeek);
                            return xDayCount.CompareTo(yDayCount);

                        }
                        else
                        {
                            return xtime.CompareTo(ytime);
                        }
                    }
                    else
                    {
                        if (xtime <= ytime)
                        {
                            return -1;
                        }
                    }
                }
                else
                {
                    // With the same start but different ends, the earlier end sorts first.
                    return xend.CompareTo(yend);
                }
            }
            else
            {
                // x starts later and ends no later, so it lies inside y and sorts first.
                if (xend <= yend)
                {
                    return -1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Counts the 1 characters in the day mask, so 1010100 gives 3. A null or empty mask counts
        /// as all seven days.
        /// </summary>
        static int CountActiveDayofWeek(string activeDayofWeek)
        {
            if (String.IsNullOrEmpty(activeDayofWeek))
            {
                return 7;
            }

            int count = 0;
            for (int i = 0; i < activeDayofWeek.Length; i++)
            {
                if (activeDayofWeek[i] == '1')
                {
                    count++;
                }
            }

            return count;
        }
    }
}
