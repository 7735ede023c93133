/*
 * Check is true only once FoundOne is set and Accumulator plus the negated amount reaches or
 * passes zero; for amount 5, Accumulator 5 or 7 gives true, 3 false.
 */
namespace Elmetor.Ops.Void
{
    internal class VoidChecker
    {
        protected decimal Amount; // negative amount to match accumulator
        protected decimal Accumulator;
        protected bool FoundOne;

        public VoidChecker(decimal amount)
        {
            Amount = -amount;
        }

        public bool Check()
        {
            if (FoundOne)
            {
                var total = Accumulator + Amount;
                if (total == 0 || (total < 0 && Amount >= 0) || (total >= 0 && Amount < 0))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
