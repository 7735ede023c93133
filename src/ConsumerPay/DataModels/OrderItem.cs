/*
 * Plain order-line record with no change notices; prices are held as text and nothing derives
 * TotalPrice.
 */
namespace Elmetor.Ops.ConsumerPay.DataModels
{
    public class OrderItem
    {
        public int ID { get; set; }
        public int Quantity { get; set; }
        public string Name { get; set; }
        public string Price { get; set; }
        public string TotalPrice { get; set; }
    }
}
