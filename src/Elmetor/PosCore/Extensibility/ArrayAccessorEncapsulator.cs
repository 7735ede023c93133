using System;
using System.Collections;
using System.Collections.Generic;

namespace Elmetor.PosCore.Extensibility
{
    /// <summary>
    /// Marks a class that is not part of the interface extension applications program against.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class APIIgnoreClassAttribute : Attribute
    {
    }

    /// <summary>
    /// Builds and tracks the items an ArrayAccessorEncapsulator hands out for the stored records
    /// of a list.
    /// </summary>
    public abstract class ArrayAccessorEncapsulatorHelper
    {
        /// <summary>
        /// The item that exposes the stored record b; context is what the list belongs to.
        /// </summary>
        public abstract object CreateItem(object b, object context);

        public abstract long GetItemID(object b);

        /// <summary>
        /// Whether the stored record changed since its item was made, so the item has to be made
        /// again.
        /// </summary>
        public abstract bool IsItemChanged(object oBase, object oEncapsulated);

        public abstract void SetItemNotChanged(object oBase, object oEncapsulated);
    }

    /// <summary>
    /// A read view of a list of stored records (B) as the items extension applications see (E).
    /// The item of a record is made on first access and kept until the helper reports the record
    /// changed. Records the helper makes no item for are left out.
    /// </summary>
    public abstract class ArrayAccessorEncapsulator<B, E, C> : IEnumerable<E> where E : class
    {
        private List<B> mBaseList;
        private readonly C mContext;
        private readonly Dictionary<object, E> mItems = new Dictionary<object, E>();
        private ArrayAccessorEncapsulatorHelper mHelper;

        protected ArrayAccessorEncapsulator(List<B> baseList, C context)
        {
            mBaseList = baseList;
            mContext = context;
        }

        public abstract ArrayAccessorEncapsulatorHelper GetHelper();

        /// <summary>
        /// Points the view at another list; items of records no longer listed are dropped.
        /// </summary>
        protected void SetEncapsulatedList(List<B> list)
        {
            if (!ReferenceEquals(list, mBaseList))
            {
                mBaseList = list;
                mItems.Clear();
            }
        }

        public C Context
        {
            get { return mContext; }
        }

        /// <summary>
        /// The number of items in the view.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                foreach (E item in this)
                {
                    count++;
                }
                return count;
            }
        }

        public E this[int index]
        {
            get
            {
                int i = 0;
                foreach (E item in this)
                {
                    if (i == index)
                    {
                        return item;
                    }
                    i++;
                }
                throw new ArgumentOutOfRangeException("index");
            }
        }

        public IEnumerator<E> GetEnumerator()
        {
            if (mBaseList == null)
            {
                yield break;
            }
            // A copy, so a handler that changes the check while enumerating does not break the loop.
            foreach (B b in mBaseList.ToArray())
            {
                E item = GetItem(b);
                if (item != null)
                {
                    yield return item;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private E GetItem(B b)
        {
            if (b == null)
            {
                return null;
            }
            if (mHelper == null)
            {
                mHelper = GetHelper();
            }
            E item;
            if (!mItems.TryGetValue(b, out item) || item == null || mHelper.IsItemChanged(b, item))
            {
                item = mHelper.CreateItem(b, mContext) as E;
                mItems[b] = item;
                if (item != null)
                {
                    mHelper.SetItemNotChanged(b, item);
                }
            }
            return item;
        }
    }
}
