/*
 * Declares the delegate for bulk property change events and the delegate type that
 * InvokeOnCommandThread takes.
 */
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops
{
    public delegate void BulkPropertiesChangedEventHandler(object sender, BulkPropertiesChangedEventArgs e);

    [APIIgnoreMethods]
    public delegate object CommandThreadDelegate(object[] data);
}
