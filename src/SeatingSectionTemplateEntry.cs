/*
 * Holds the five keys of one seating section template entry, either in its own fields or by
 * reading and writing through a wrapped CGwSeatingSectionTemplate. The constructor fixes which
 * store is used: when the wrapper is set, every key property getter and setter goes to the
 * wrapper's fields, otherwise to the entry's own. Getters build a new DbKey value from the stored
 * number on each call. DeepCopy turns a wrapper-backed entry into a standalone one with the same
 * key values, and a few helper methods wrap raw numbers in DbKey types without touching the entry.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.TotalsPosting;


namespace Elmetor.Ops
{
    /// <summary>
    /// Container of seating section template entry data.
    /// </summary>
    internal class SeatingSectionTemplateEntry
    {
        #region Private Members
        /// <summary>
        /// When not null, this object holds the keys instead of the fields below, and changes made
        /// through the properties show up for anyone else holding the same object.
        /// </summary>
        CGwSeatingSectionTemplate _mTMSSeating;
        long mDbId;
        long mHierStrucID;
        long mTemplateID;
        /// <summary>
        /// Kept as int, unlike the other keys; the constructor that takes raw values also takes the
        /// dining table id as int.
        /// </summary>
        int mDiningTableDbId;
        long mSectionDbId;

        #endregion Private Members
        #region Internal Constructors

        /// <summary>
        /// Leaves every key at 0 with no wrapper, so the properties use the fields below.
        /// </summary>
        public SeatingSectionTemplateEntry()
        { }

        public SeatingSectionTemplateEntry(CGwSeatingSectionTemplate tmsSeating)
        {
            this._mTMSSeating = tmsSeating;
        }


        /// <summary>
        /// MemberwiseClone copies fields one level deep. A copy made from the wrapper constructor
        /// takes the wrapper's key values into its own fields and does not keep the wrapper.
        /// </summary>
        public SeatingSectionTemplateEntry DeepCopy()
        {
            SeatingSectionTemplateEntry entry = (SeatingSectionTemplateEntry)this.MemberwiseClone();
            if (_mTMSSeating != null)
            {
                // The wrapper is cleared before the keys are copied so the setters below write
                // into the copy's own fields; in the other order they would write back into the
                // shared wrapper.
                entry._mTMSSeating = null;
                entry.SeatingID = this.SeatingID;
                entry.HierStrucID = this.HierStrucID;
                entry.TemplateID = this.TemplateID;
                entry.DiningTableID = this.DiningTableID;
                entry.SectionID = this.SectionID;
            }
            return entry;
        }

        public SeatingSectionTemplateEntry(long id, long hierID, long templateID, int diningTableID, long sectionId)
        {
            mDbId = id;
            mHierStrucID = hierID;
            mTemplateID = templateID;
            mDiningTableDbId = diningTableID;
            mSectionDbId = sectionId;
        }

        #endregion Internal Constructors

        #region Public Properties

        public DbKey.ID SeatingID
        {
            // Each call builds a new key from whichever store the constructor chose; the other
            // store is not read.
            get { if (_mTMSSeating != null) return new DbKey.ID(_mTMSSeating.mDbId); else return new DbKey.ID(this.mDbId); }
            set
            {
                if (_mTMSSeating != null)
                {
                    this._mTMSSeating.mDbId = value;
                }
                else
                {
                    this.mDbId = value;
                }
            }
        }

        public DbKey.HierStrucID HierStrucID
        {
            get { if (_mTMSSeating != null) return new DbKey.HierStrucID(_mTMSSeating.mHierStrucID); else return new DbKey.HierStrucID(this.mHierStrucID); }
            set
            {
                if (_mTMSSeating != null)
                {
                    _mTMSSeating.mHierStrucID = value;
                }
                else
                {
                    this.mHierStrucID = value;
                }
            }
        }
        public DbKey.TemplateID TemplateID
        {
            get { if (_mTMSSeating != null) return new DbKey.TemplateID(_mTMSSeating.mTemplateID); else return new DbKey.TemplateID(this.mTemplateID); }
            set
            {
                if (_mTMSSeating != null)
                {
                    this._mTMSSeating.mTemplateID = value;
                }
                else
                {
                    this.mTemplateID = value;
                }
            }
        }

        public DbKey.DiningTableID DiningTableID
        {
            get { if (_mTMSSeating != null) return new DbKey.DiningTableID(_mTMSSeating.mDiningTableDbId); else return new DbKey.DiningTableID(this.mDiningTableDbId); }
            set
            {
                if (_mTMSSeating != null)
                {
                    _mTMSSeating.mDiningTableDbId = value;
                }
                else
                {
                    this.mDiningTableDbId = value;
                }
            }
        }

        public DbKey.SectionID SectionID
        {
            get { if (_mTMSSeating != null) return new DbKey.SectionID(_mTMSSeating.mSectionDbId); else return new DbKey.SectionID(this.mSectionDbId); }
            set
            {
                if (_mTMSSeating != null)
                {
                    _mTMSSeating.mSectionDbId = value;
                }
                else
                {
                    this.mSectionDbId = value;
                }
            }
        }

        /// <summary>
        /// This and the next two methods only wrap the given number in a DbKey type; they neither
        /// read nor change the entry.
        /// </summary>
        public DbKey.DiningTableID IntDiningTableID(int diningID)
        {
            return new DbKey.DiningTableID(diningID);
        }

        public DbKey.EmployeeID LongEmployeeID(long empID)
        {
            return new DbKey.EmployeeID(empID);
        }

        public DbKey.TemplateID GetTemplateID(long templateID)
        {
            return new DbKey.TemplateID(templateID);
        }
        #endregion Public Properties

        #region Overrides

        public override string ToString()
        {
            // Reads each key through its property, so a wrapper-backed entry prints the wrapper's
            // current values.
            return string.Format("#{0}, HierStruct {1}, Template {2}, DiningTableId{3}, SectionId {4}", this.SeatingID, this.HierStrucID, this.TemplateID, this.DiningTableID, this.SectionID);
        }

        #endregion Overrides

    }
}
