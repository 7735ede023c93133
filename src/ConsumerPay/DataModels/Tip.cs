/*
 * Display entry that also carries tip amount and percentage as text; these two setters raise no
 * change notice, unlike the inherited ones.
 */
namespace Elmetor.Ops.ConsumerPay.DataModels
{
    public class Tip : DisplayItem
    {
        private string _tipAmount;
        public string TipAmount
        {
            get { return _tipAmount; }
            set { _tipAmount = value; }
        }

        private string _tipPercentage;
        public string TipPercentage
        {
            get { return _tipPercentage; }
            set { _tipPercentage = value; }
        }
    }
}
