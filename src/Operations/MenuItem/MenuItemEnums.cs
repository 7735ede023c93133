/*
 * Enumerations for which menu items a list shows and which edit page comes next.
 */
namespace Elmetor.Ops.Operations.MenuItem
{
    public enum DisplayOptions
    {
        ShowAll,
        ShowOutOfMenuItem,
        ShowCount,
        ShowWithAnyAvailSetting
    }

    public enum NextPageType
    {
        EditMenuItemAvailability,
        EditMenuItem,
        EditBarcode
    }
}
