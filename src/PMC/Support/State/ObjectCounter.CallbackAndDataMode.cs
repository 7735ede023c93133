using System.Collections.Generic;

namespace Elmetor.Ops.PMC.Support.State
{
	/// <summary>
	/// A callback that passes back the results of the ObjectCounter operation.
	/// </summary>
	/// <param name="dialogId">a unique identifier to indicate which dialog that this call back corresponds to</param>
	/// <param name="count">the total number of objects of a particular type that has been found</param>
	/// <param name="depth">the current traversal depth</param>
	/// <param name="stack">A stack of the searched path fields. This is returned so that locations can be enumerated</param>
	public delegate void ObjectCounterCallback(object dialogId, int count, int depth, IList<string> stack);

	/// <summary>
	/// Object count filter and sorting method for the state visibility object counter
	/// </summary>
	public enum ObjectCounterDataMode
	{
		/// <summary>
		/// No sorting. Transient usage
		/// </summary>
		None,

		/// <summary>
		/// Sort in Form of a tree view, nested objects first - for specialized utilities
		/// </summary>
		TreeView,

		/// <summary>
		/// Object Count sorted by type. - for standard dialogs and reports
		/// </summary>
		ByTypeCount,

		/// <summary>
		/// Sort by field path stack
		/// </summary>
		ByFieldPath,
	}
}
