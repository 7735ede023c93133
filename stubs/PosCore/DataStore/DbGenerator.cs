// Stand-in for the data store table column names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Elmetor.PosCore.DataStore.DbGenerator
{
    public partial class DbTableColumns
    {
    }
}
