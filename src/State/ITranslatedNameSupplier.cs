/*
 * Sets a translated name for the given language id.
 */
namespace Elmetor.Ops.State
{
    internal interface ITranslatedNameSupplier
    {
        void SetTranslatedName(int langID);
    }
}
