namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    ///   This class handles the Tax Exempt command.
    /// </summary>
    class TaxExemptItem : TaxExempt
    {
        /// <summary>
        /// Acts on the selected item and falls back to the check when none is selected.
        /// </summary>
        protected override bool IsCheckOperation
        {
            get
            {
                return false;
            }
        }
    }
}
