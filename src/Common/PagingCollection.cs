using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections;

namespace Elmetor.Ops.Common
{
	/// <summary>
	/// Holds every item in m_listItems but enumerates only the current page buffer; the indexer,
	/// Count and IndexOf work on the whole list.
	/// </summary>
	public class PagingCollection<T> : ICollection<T>, IList<T>, INotifyCollectionChanged, INotifyPropertyChanged
	{
		#region Private fields
		/// <summary>
		/// List with all items
		/// </summary>
		private List<T> m_listItems;
		/// <summary>
		/// Actual content to be displayed
		/// </summary>
		private T[] m_arrPage;
		/// <summary>
		/// Page size to use for paging
		/// </summary>
		private int m_pageSize;
		/// <summary>
		/// Active page
		/// </summary>
		private int m_currPage = 1;
		/// <summary>
		/// Lock collection update till it is needed
		/// </summary>
		private bool m_LockUpdate = false;
		#endregion Private fields

		#region Constructors
		/// <summary>
		/// Constructor for PagingCollection. Before changes pages count is equal zero.
		/// </summary>
		public PagingCollection()
		{
			m_listItems = new List<T>();
			PageSize = 10;
			CurrentPage = 1;
		}
		/// <summary>
		/// Constructor for PagingCollection. Before changes pages count is equal zero.
		/// </summary>
		/// <param name="data">Initial collection that holds all items, (data is copied into new list)</param>
		public PagingCollection(IEnumerable<T> data)
		{
			m_listItems = new List<T>(data);
			PageSize = 10;
			CurrentPage = 1;
		}
		#endregion Constructors

		#region Public properties
		/// <summary>
		/// Paging: Get and set current page size.
		/// Default is 10.
		/// </summary>
		/// <remarks>
		/// Changing Page size causes PageCount change, but NOT CurrentPage change. If PageCount goes down, CurrentPage is decreased to last page.
		/// </remarks>
		public int PageSize
		{
			get { return m_pageSize; }
			set
			{
				// Sizes of zero or below are ignored; the page buffer is reallocated before
				// setPageData copies into it.
				if (m_pageSize != value && value > 0) // Do not set if size did not change. Must be greater than 0
				{
					// Set page size
					m_pageSize = value;
					// Invalidate current page data
					m_arrPage = new T[m_pageSize];
					fixPageNumber();
					//Set Page data
					setPageData();
				}
			}
		}

		/// <summary>
		/// Paging: Get Page Number. There is always at least one page. As collection is empty it has 1 blank page.
		/// </summary>
		public int PageCount
		{
			get
			{
				// Ceiling division with a floor of 1, e.g. 25 items at size 10 gives 3 pages; an
				// empty list still has 1 page.
				return Math.Max(1, (m_listItems.Count / PageSize) + (m_listItems.Count % PageSize > 0 ? 1 : 0));
			}
		}

		/// <summary>
		/// Size of current page
		/// </summary>
		public int PageItemCount
		{
			get
			{
				// On the last page this is the remainder, e.g. 25 items at size 10 on page 3 gives
				// 5; on an empty list it gives 0.
				return CurrentPage != PageCount ? PageSize : m_listItems.Count - PageSize * (CurrentPage - 1);
			}
		}
		/// <summary>
		/// Paging: Get and Set Current Page Number. 
		/// </summary>
		/// <remarks>
		/// 1. Changing this property causes content update
		/// 2. If value do not fit for correction of PageCount, nothing happens.
		/// </remarks>
		public int CurrentPage
		{
			get
			{
				return Math.Max(1, m_currPage);
			}
			set
			{
				// Out-of-range values are silently ignored, so a requested page may not be
				// applied.
				if (m_currPage != value && value >= 1 && value <= this.PageCount)
				{
					// Set number
					m_currPage = value;
					//Set Page data
					setPageData();
					raisePropertyChanged("CurrentPage");
					raisePropertyChanged("PageItemCount");
				}
			}
		}

		/// <summary>
		/// Lock collection from being recalculated in batch update mode
		/// </summary>
		public bool LockUpdate
		{
			get
			{
				return m_LockUpdate;
			}
			set
			{
				// Releasing the lock sends one Reset and the summary property notifications,
				// replacing those suppressed during a batch.
				if (value != m_LockUpdate)
				{
					m_LockUpdate = value;
					// If lock update is set to off, send collection reset, it will cause an redraw of data
					if (!m_LockUpdate)
					{
						if (CollectionChanged != null)
						{
							CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
						}
						// Raise property changed for informatoin properties as well
						raisePropertyChanged("PageCount");
						raisePropertyChanged("CurrentPage");
					}
				}
			}
		}

		/// <summary>
		/// Get all items list.
		/// </summary>
		public List<T> AllItems
		{
			get
			{
				return m_listItems;
			}
		}
		#endregion Public properties

		#region Public methods
		/// <summary>
		/// Paging: Changes Current Page to next, if possible
		/// </summary>
		/// <returns>false if Current Page did not change</returns>
		public bool NextPage()
		{
			bool res = false;
			if (this.CurrentPage < this.PageCount)
			{
				this.CurrentPage++;
				res = true;
			}
			return res;
		}
		/// <summary>
		/// Paging: Changes Current Page to previous, if possible
		/// </summary>
		/// <returns>false if Current Page did not change</returns>
		public bool PreviousPage()
		{
			bool res = false;
			if (this.CurrentPage > 1)
			{
				this.CurrentPage--;
				res = true;
			}
			return res;
		}

		/// <summary>
		/// Sort entire collection.
		/// Uses IComparable interface
		/// </summary>
		public void Sort()
		{
			m_listItems.Sort();
			setPageData();
		}

		/// <summary>
		/// Sort entire collection.
		/// Uses provided comparison
		/// </summary>
		public void Sort(Comparison<T> comparison)
		{
			m_listItems.Sort(comparison);
			setPageData();
		}

		/// <summary>
		/// Sort entire collection.
		/// Uses provided comparer
		/// </summary>
		public void Sort(IComparer<T> comparer)
		{
			m_listItems.Sort(comparer);
			setPageData();
		}

		/// <summary>
		/// Sort part of a collection
		/// </summary>
		public void Sort(int index, int count, IComparer<T> comparer)
		{
			m_listItems.Sort(index, count, comparer);
			setPageData();
		}
		#endregion Public methods

		#region ICollection interface methods

		/// <summary>
		/// Add new item to collection if not locked.
		/// </summary>
		/// <param name="item"></param>
		/// <remarks>
		/// 1. In case of Paging collection this wil cause recalculation of current page and page count.
		/// 2. In case of Paging collection this will cause PropertyChanged event firing for PageCount if it changed.
		/// 3. In case of Paging collection this will cause PropertyChanged event firing for CurrentPage if it changed.
		/// </remarks>
		public void Add(T item)
		{
			// When the page count changes only a notification is raised, so the visible page
			// buffer is not refreshed by that branch.
			int lastCount = PageCount;
			m_listItems.Add(item);
			if (lastCount != PageCount)
			{
				raisePropertyChanged("PageCount");
			}
			else
			{
				setPageData();
			}
		}

		/// <summary>
		/// Remove all items from collection. Set CurrentPage to first page (in case of Paging collection).
		/// </summary>
		public void Clear()
		{
			m_listItems.Clear();
			raisePropertyChanged("PageCount");
			this.CurrentPage = 1;
			setPageData();
		}

		/// <summary>
		/// Returns true if item exist in collection (using Equals with each item)
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Contains(T item)
		{
			return m_listItems.Contains(item);
		}

		/// <summary>
		/// Copy part of the collection to another array.
		/// </summary>
		/// <remarks>
		/// In case of Paging collection use AllItems property if you need collection to contain all items. 
		/// </remarks>
		public void CopyTo(T[] array, int arrayIndex)
		{
			m_listItems.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Number of items in collection according to filter settings
		/// </summary>
		public int Count
		{
			get
			{
				return m_listItems.Count;
			}
		}

		/// <summary>
		/// Is this collection read only.
		/// Always returns false
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Remove item from a collection.
		/// </summary>
		/// <param name="item"></param>
		/// <remarks>
		/// 1. In case of Paging collection this wil cause recalculation of current page and page count each 10th item removal if first page is not the last.
		/// 2. In case of Paging collection this will cause PropertyChanged event firing for PageCount if it changed.
		/// 3. In case of Paging collection this will cause PropertyChanged event firing for CurrentPage if it changed.
		/// </remarks>
		public bool Remove(T item)
		{
			bool res = m_listItems.Remove(item);
			if (res)
			{
				fixPageNumber();
				setPageData();
			}
			return res;
		}
		/// <summary>
		/// Get items collection according to current page and filtering conditions (index is relative to whole collection)
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public T this[int index]
		{
			get
			{
				return m_listItems[index];
			}
			set
			{
				m_listItems[index] = value;
				setPageData();
			}
		}

		/// <summary>
		/// Returns index in collection with filter applied according to Equals method for items
		/// </summary>
		public int IndexOf(T item)
		{
			return m_listItems.IndexOf(item);
		}
		/// <summary>
		/// Insert new item in collection (in case of paging current page may change)
		/// </summary>
		public void Insert(int index, T item)
		{
			// Insert and RemoveAt refresh the page buffer, like Add and Remove.
			m_listItems.Insert(index, item);
			setPageData();
		}

		/// <summary>
		/// Removes item with specified index. Current page may change.
		/// </summary>
		public void RemoveAt(int index)
		{
			m_listItems.RemoveAt(index);
			fixPageNumber();
			setPageData();
		}

		/// <summary>
		/// Get articles collection enumerator.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			// Enumeration yields the items of the current page only, not the empty slots of a
			// partial page.
			return m_arrPage != null ? m_arrPage.Take(PageItemCount).GetEnumerator() : null;
		}

		/// <summary>
		/// Get articles collection enumerator.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_arrPage != null ? m_arrPage.Take(PageItemCount).GetEnumerator() : null;
		}
		#endregion ICollection methods

		#region INotifyCollectionChanged interface methods
		/// <summary>
		/// Notification interface method must be implemented by all collections.
		/// For example for WPF DataBinding.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;
		#endregion INotifyCollectionChanged interface methods

		#region INotifyPropertyChanged interface methods
		/// <summary>
		/// Notification interface method. Sends events for propeties changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion INotifyPropertyChanged interface methods

		#region Private methods
		/// <summary>
		/// Raises PropertyChanged event if it is required. I.e. colleciton is not locked for updates. 
		/// </summary>
		/// <param name="propName"></param>
		private void raisePropertyChanged(string propName)
		{
			if (PropertyChanged != null && !LockUpdate)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}
		/// <summary>
		/// Adjust page number to faill within Min..Max allowed values.
		/// </summary>
		private void fixPageNumber()
		{
			if (this.CurrentPage > this.PageCount)
			{
				this.CurrentPage = this.PageCount;
			}
			else
			{
				if (this.CurrentPage < 1)
				{
					this.CurrentPage = 1;
				}
			}
		}

		/// <summary>
		/// Calc page for items to be displayed and return list of their numbers in full list of items.
		/// </summary>
		/// <returns></returns>
		private void setPageData()
		{
			int nStartIndex = 0;
			int nCopyNum = 0;
			// Calc page data
			nStartIndex = (CurrentPage - 1) * PageSize;
			// nCopyNum may be zero or negative past the end of the list; the buffer is then left
			// cleared.
			nCopyNum = Math.Min(PageSize, m_listItems.Count - nStartIndex);
			// Copy page data
			Array.Clear(m_arrPage, 0, PageSize);
			if (nCopyNum > 0)
			{
				m_listItems.CopyTo(nStartIndex, m_arrPage, 0, nCopyNum);
			}
			// If collection needs an update - update it
			if (CollectionChanged != null && !LockUpdate)
			{
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}
		#endregion Private methods

	}
}
