/*
 * Keeps a position inside the list of check summaries for stepping through them one at a time.
 * m_currentIndex starts at -1, meaning no current check. Next and Previous move it by one and
 * raise the enabled flags, the 1-based display index and "Current". Setting CurrentIndex or
 * Current directly raises only "Current". CanPrint and CanVoid are set from outside and raise
 * their own change events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Elmetor.Ops
{
    /// <summary>
    ///  This class holds a list of the checks and the index of the current check in the list.
    ///  It also has methods to increment and decrement the current index.
    ///  Operation can be Void Sales, print Posting Receipt and Transaction Receipt and view transaction
    /// </summary>
    public class CheckSummaryList : List<CheckSummaryData>, INotifyPropertyChanged
    {
        /// <summary>
        /// -1 means no current check; Current then returns null.
        /// </summary>
        private int m_currentIndex = -1;
        /// <summary>
        /// To set print sales receipts button 
        /// </summary>
        private bool canPrint = true;
        /// <summary>
        /// To disable void sales button when there is no selected sale
        /// </summary>
        private bool canVoid = true;

        public bool CanPrint
        {
            get
            {
                return canPrint;
            }
            set
            {
                if (value != canPrint)
                {
                    canPrint = value;
                    OnPropertyChanged("CanPrint");
                }
            }
        }

        public bool CanVoid
        {
            get
            {
                return canVoid;
            }
            set
            {
                if (value != canVoid)
                {
                    canVoid = value;
                    OnPropertyChanged("CanVoid");
                }
            }
        }

        /// <summary>
        /// Values outside 0..Count-1, or equal to the current one, are ignored, so this setter
        /// cannot clear the selection; assigning null to Current does.
        /// </summary>
        public int CurrentIndex
        {
            get 
            { 
                return m_currentIndex; 
            }
            set
            {
                if (value != m_currentIndex &&
                                   value >= 0 &&
                                   value < Count)
                {
                    m_currentIndex = value;
                    OnPropertyChanged("Current");
                }
            }
        }

        public int DisplayCurrentIndex
        {
            // Shows 1 for the first check and 0 when none is current.
            get { return m_currentIndex + 1; }
        }

        public CheckSummaryData Current
        {
            get
            {
                // Returns null when the index is -1 or is no longer valid after items were
                // removed.
                if ( m_currentIndex >= 0 &&
                     m_currentIndex < Count )
                {
                    return this[m_currentIndex];
                }

                return null;
            }
            set
            {
                int index = -1;
                if (value != null)
                {
                    // IndexOf finds the first equal entry; an item not in the list sets the index
                    // to -1.
                    index = IndexOf(value);
                }

                if (m_currentIndex != index)
                {
                    m_currentIndex = index;
                    OnPropertyChanged("Current");
                }
            }
        }

        public Boolean NextEnabled
        {
            get
            {
                // From -1 on a list of 3, -1 < 2 holds, so Next moves to index 0; on an empty list
                // -1 < -1 is false.
                return m_currentIndex < Count - 1;
            }
        }

        public void Next()
        {
            if (NextEnabled)
            {
                m_currentIndex++;
                UpdateProperties();
                OnPropertyChanged("Current");
            }
        }

        public Boolean PreviousEnabled
        {
            get
            {
                // False at index 0 and at -1.
                return m_currentIndex > 0;
            }
        }

        public void Previous()
        {
            if (PreviousEnabled)
            {
                m_currentIndex--; 
                UpdateProperties();
                OnPropertyChanged("Current");
            }
        }

        /// <summary>
        /// Only Next and Previous call this, so direct index changes do not raise these three
        /// names.
        /// </summary>
        private void UpdateProperties()
        {
            OnPropertyChanged("PreviousEnabled");
            OnPropertyChanged("NextEnabled");
            OnPropertyChanged("DisplayCurrentIndex");
        }

        #region =-=-=-=-= INotifyPropertyChanged =-=-=-=-=

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
        }

        #endregion
    }
}
