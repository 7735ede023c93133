/*
 * Holds one item's stand-sheet counts as decimals and tells listeners when any count changes.
 * Every count setter goes through SetField, which skips equal values and otherwise stores the
 * value and calls OnPropertyChanged, which raises PropertyChanged and marks the item as updated.
 * ItemID and Name are plain auto-properties that never raise the event or set isUpdated. The
 * parameterized constructor fills the counts through the same setters and then clears isUpdated,
 * so a new item starts unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Elmetor.Ops
{
    public class SVStandSheetItem : INotifyPropertyChanged
    {
        public string ItemID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Becomes true on the first real change to a count; only the parameterized constructor
        /// sets it back to false.
        /// </summary>
        public bool isUpdated { get; private set; }

        private decimal returns;
        public decimal Returns
        {
            get
            {
                return returns;
            }
            set
            {
                SetField(ref returns, value, "Returns");
            }
        }

        private decimal gratis;
        public decimal Gratis
        {
            get
            {
                return gratis;
            }
            set
            {
                SetField(ref gratis, value, "Gratis");
            }
        }

        private decimal spoilage;
        public decimal Spoilage
        {
            get
            {
                return spoilage;
            }
            set
            {
                SetField(ref spoilage, value, "Spoilage");
            }
        }

        private decimal endCount;
        public decimal EndCount
        {
            get
            {
                return endCount;
            }
            set
            {
                SetField(ref endCount, value, "EndCount");
            }
        }

        private decimal startCount;
        public decimal StartCount
        {
            get
            {
                return startCount;
            }
            set
            {
                SetField(ref startCount, value, "StartCount");
            }
        }
        
        private decimal issuedQty;
        public decimal IssuedQty
        {
            get
            {
                return issuedQty;
            }
            set
            {
                SetField(ref issuedQty, value, "IssuedQty");
            }
        }

        public SVStandSheetItem() { }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="itemID"></param>
        /// <param name="itemName"></param>
        /// <param name="returns"></param>
        /// <param name="gratis"></param>
        /// <param name="spoilage"></param>
        /// <param name="endCount"></param>
        /// <param name="startCount"></param>
        /// <param name="issuedQty"></param>
        public SVStandSheetItem(string itemID, string itemName, decimal returns = 0, decimal gratis = 0, decimal spoilage = 0, decimal endCount = 0, decimal startCount = 0, decimal issuedQty = 0)
        {
            this.ItemID = itemID;
            this.Name = itemName;
            this.Returns = returns;
            this.Gratis = gratis;
            this.Spoilage = spoilage;
            this.EndCount = endCount;
            this.StartCount = startCount;
            this.IssuedQty = issuedQty;
            // Must stay after the setters above: any non-zero argument, say returns 2, differs
            // from the default 0, so its setter has already set isUpdated to true.
            this.isUpdated = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            isUpdated = true;

            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot leave a null handler to invoke.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            // Equal values change nothing and raise nothing; decimal equality ignores scale, so
            // setting Returns from 2.0 to 2.00 returns false and leaves isUpdated as it was.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Pipe seperated ToString()
        /// </summary>
        /// <param name="Seperator"></param>
        /// <returns></returns>
        public string ToString(string Seperator = @"|")
        {
            // Counts use decimal.ToString with the current culture and keep their scale, so item
            // A1 named Cola with Returns 2.50 and all other counts 0 gives A1|Cola|2.50|0|0|0|0|0
            // with the default separator. A call with no argument binds to object.ToString, not to
            // this overload.
            var mystrs = new[] { this.ItemID, this.Name, this.Returns.ToString(), this.Gratis.ToString(), this.Spoilage.ToString(), this.EndCount.ToString(), this.StartCount.ToString(), this.IssuedQty.ToString() };
            return String.Join(Seperator, mystrs);
        }
    }
}
