/*
 * Holds one grid row as an id string plus its column values, kept as objects in list order.
 */
using System.Collections.Generic;
namespace Elmetor.Ops
{
    public class DataGridRow
    {
        public string id;
        public List<object> columns = new List<object>();

    }
}
