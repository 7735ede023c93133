/*
 * Declares plain data holders for tables, seats, courses, sorting and check IDs, most of them bare
 * public fields with no behaviour. MenuItemCommandData is the exception. It is a value type that
 * identifies a menu item by object number, condiment group and definition sequence, reads its Name
 * from the data store on demand, and bases equality and hashing on those three numbers only.
 */
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using System;
using System.ComponentModel;

namespace Elmetor.Ops
{
    public class DiningTableStatusData
    {
        public Int32 TableNumber;
        public Int32 StatusDefSetNumber;
        public Int32 StatusDefIndex;
    }

    public class UpdateTableSectionData
    {
        public Int32 SectionNumber;
        public Int32 TableNumber;
        public Int64 SectionID;
        public bool ActivateSeatingSectionLayout;       // DMPM00153066 SC_OPS: SECTIONID is not populated on TABLE_DATA/SECT_ASSIGN_NODE in transaction data
    }

    public class UpdateTableEmployeeData
    {
        public Int64 EmployeeID;
        public Int32 TableNumber;
    }

    public class UpdateTableCustomStateData
    {
        public Int32 TableNumber;
        public Int16 Priority;
        public string CustomState;
    }

    public class BeginTableData
    {
        public string TableData;
        public Int32 CoverCountEntered;
    }

    /// <summary>
    /// This is a value type, so copies are independent, and Equals and GetHashCode are overridden
    /// as a consistent pair.
    /// </summary>
    public struct MenuItemCommandData 
    {
        public MenuItemCommandDataSource Source;
        public int DefinitionSequence;
        public int CondimentGroup;
        public OpsContext OpsContext;
        public int ObjectNumber;

        public int MainMenuLevel;
        public int SubMenuLevel;

        /// <summary>
        /// The name is read from OpsContext's data store on every access and rendered in the
        /// context's current language. It is an empty string when there is no context or no menu
        /// item matches ObjectNumber.
        /// </summary>
        public string Name
        {
            get
            {
                if (OpsContext != null)
                {
                    var menuItem = OpsContext.DataStore.ReadMenuItemMasterByNum(ObjectNumber);
                    if (menuItem != null)
                    {
                        return menuItem.Name.GetText(OpsContext.CurrentLangId);
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// The constructor assigns every field, setting the two that have no parameter to 0.
        /// </summary>
        public MenuItemCommandData(MenuItemCommandDataSource source, OpsContext opsContext, int objectNumber, int mainMenuLevel, int subMenuLevel)
        {
            Source = source;
            OpsContext = opsContext;
            ObjectNumber = objectNumber;
            CondimentGroup = 0;
            DefinitionSequence = 0;
            MainMenuLevel = mainMenuLevel;
            SubMenuLevel = subMenuLevel;
        }

        /// <summary>
        /// Source, OpsContext and the menu levels take no part here, so two values with the same
        /// object number, condiment group and sequence are equal even if they came from different
        /// sources. Any other argument type falls through to ValueType.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is MenuItemCommandData)
            {
                MenuItemCommandData mcd = (MenuItemCommandData)obj;

                if (CondimentGroup == mcd.CondimentGroup &&
                    DefinitionSequence == mcd.DefinitionSequence &&
                    ObjectNumber == mcd.ObjectNumber)
                {
                    return true;
                }
                return false;
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // The hash mixes the same three fields Equals compares, and unchecked lets the
            // multiplications wrap. For example, group 1, sequence 2, object 3 gives (397^2)=399,
            // then 399*397=158403, and 158403^3=158400.
            return unchecked(((CondimentGroup * 397) ^ DefinitionSequence) * 397 ^ ObjectNumber);
        }

        public override string ToString()
        {
            // The output lists source, sequence and condiment group only; ObjectNumber and the
            // menu levels are omitted.
            return string.Format("Source:{0} SeqNum:{1} CondimentGroup:{2}", this.Source.ToString(), DefinitionSequence, CondimentGroup);
        }
    }

    public class OpsSortEventParameters
    {
        public string ColumnName;
        /// <summary>
        /// Sorting starts descending unless a caller sets the direction.
        /// </summary>
        public ListSortDirection SortDir = ListSortDirection.Descending;
    }

    public class SeatEditData
    {
        public int SeatNum;

        public SeatEditData(int seat)
        {
            SeatNum = seat;
        }
    }

    public class SelectCourseData
    {
        public int KdsCourseNum;

        public SelectCourseData(int course)
        {
            KdsCourseNum = course;
        }
    }

    internal class GuestCheckIDData
    {
        public string CheckID;
    }

}
