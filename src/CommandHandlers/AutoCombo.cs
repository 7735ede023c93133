/*
 * Registers the auto-combo command, which runs automatic combo recognition over the check,
 * confirming with the user and showing meal choices.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using Elmetor.Ops.ComboMeal;

    class AutoCombo : ComboMealBase
    {
        protected override CommandResult RunCommand()
        {
            AutoComboRecognition arec = new AutoComboRecognition(this.OP);
            arec.ConfirmationRequired = true;
            arec.ShowMealChoices = true;
            return arec.Execute();
        }
    }
}
