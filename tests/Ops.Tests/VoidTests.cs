using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Void;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Xunit;

namespace Ops.Tests
{
    public class VoidTests
    {
        private static DbDiscount Discount(bool open = false)
        {
            return new DbDiscount { DscntID = new DscntID(7), ObjectNumber = 70, Open = open };
        }

        private static DbDiscountDetail Line(decimal total, bool previousRound = false, bool lineNumVoid = false)
        {
            return new DbDiscountDetail { DscntID = new DscntID(7), ObjectNumber = 70, Total = total, PrevRnd = previousRound, LineNumVoid = lineNumVoid };
        }

        private static Void.VoidParentStatus Find(DbDiscount definition, decimal total, params DbDiscountDetail[] lines)
        {
            var detail = new CheckDetail();
            detail.Items.AddRange(lines);
            var checker = new DiscountVoidChecker(new DiscountInfo { Def = definition, Total = total });
            return Void.VerifyParentExistsForDirectVoid(checker, detail);
        }

        [Fact]
        public void DirectVoidFindsTheParentInTheCurrentRoundBeforeThePreviousOne()
        {
            Assert.Equal(Void.VoidParentStatus.VoidableParentExistsInCurrentRound, Find(Discount(), -2m, Line(-2m), Line(-2m, previousRound: true)));
            Assert.Equal(Void.VoidParentStatus.VoidableParentExistsInPreviousRound, Find(Discount(), -2m, Line(-2m, previousRound: true)));
            Assert.Equal(Void.VoidParentStatus.NoVoidableParent, Find(Discount(), -2m));
        }

        [Fact]
        public void LinesAlreadyVoidedAndOpenAmountsThatDifferAreNoParent()
        {
            Assert.Equal(Void.VoidParentStatus.NoVoidableParent, Find(Discount(), -2m, Line(-2m, lineNumVoid: true)));
            Assert.Equal(Void.VoidParentStatus.NoVoidableParent, Find(Discount(open: true), -2m, Line(-3m)));
            Assert.Equal(Void.VoidParentStatus.VoidableParentExistsInCurrentRound, Find(Discount(open: true), -3m, Line(-3m)));
        }

        /// <summary>
        /// Orders burger (with its cheese), fries and soda, selects the fries (detail line 3) and voids: the fries are
        /// voided, not the last item, so only the burger and the soda go to the order device.
        /// </summary>
        [Fact]
        public void VoidAfterASelectionVoidsTheSelectedItem()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101", "MenuItem 102", "MenuItem 103", "DetailSelected 3", "Void", "AsciiData 0 20.00", "Payment 1 Cash:Cash", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< Void: OK", printed);
            Assert.Contains("[order device OrderDevice1] Soda", printed);
            Assert.DoesNotContain("[order device OrderDevice1] Fries", printed);
        }
    }
}
