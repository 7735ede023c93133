// Stand-in for the extension-side data store client and its detail entries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Elmetor.PosCore.Extensibility.DataStore
{
    public partial class DataStoreBase
    {
    }

    public partial class ExtensibilityDataDetail
    {
    }

    public partial class ReferenceEntry
    {
    }
}
