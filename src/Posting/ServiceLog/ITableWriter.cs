/*
 * Builds a table from titles and rows of values, which are read back through Contents.
 */
namespace Elmetor.Ops.Posting.ServiceLog
{
	interface ITableWriter
	{
		void Titles(params string[] titles);

		void Add(params object[] values);

		string Contents { get; }
	}
}
