using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Void;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using System.Text.RegularExpressions;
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
        /// voided, not the last item, so only the burger and the soda go to the order device; the burger's cheese
        /// (line 2) selected and voided goes neither.
        /// </summary>
        [Fact]
        public void VoidAfterASelectionVoidsTheSelectedItem()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101", "MenuItem 102", "MenuItem 103", "DetailSelected 3", "Void", "DetailSelected 2", "Void",
                "AsciiData 0 20.00", "Payment 1 Cash:Cash", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< Void: OK", printed);
            Assert.Contains("[order device OrderDevice1] Soda", printed);
            Assert.DoesNotContain("[order device OrderDevice1] Fries", printed);
            Assert.DoesNotContain("[order device OrderDevice1]   Cheese", printed);
        }

        /// <summary>
        /// Burger, fries and soda are service totalled; picked up again, the fries of that round are voided (selected),
        /// and the burger entered in transaction void mode voids it with its cheese: 2.43 in cash (the soda and its
        /// tax) closes the check; the receipt leaves the voided fries out and shows the burger voided.
        /// </summary>
        [Fact]
        public void PreviousRoundAndTransactionVoidsTakeTheirItemsOff()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101", "MenuItem 102", "MenuItem 103", "TenderMedia 3", "PickUpCheckByNumber 0 1", "DialogOk",
                "DetailSelected 3", "Void", "TransactionVoid", "MenuItem 101", "TransactionVoid",
                "AsciiData 0 2.43", "Payment 1 Cash:Cash", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain("[printer Receipt Printer] Fries", printed);
            Assert.Contains("[printer Receipt Printer] Burger -8.50", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 2.25,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
        }

        /// <summary>
        /// A waste check of fries, burger (with its cheese) and fries, each with its waste reason: the second fries
        /// (detail line 6) selected and voided takes only that line off; the first fries and the burger stay.
        /// </summary>
        [Fact]
        public void WasteVoidTakesOffOnlyTheSelectedLine()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "DeclareWaste", "DialogOk", "MenuItem 102", "AsciiData 0 1", "DialogOk", "MenuItem 101", "AsciiData 0 1", "DialogOk",
                "MenuItem 102", "AsciiData 0 1", "DialogOk", "DetailSelected 6", "Void", "TenderMedia 3", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Matches(new Regex(@"Fries 3.00\r?\nBurger 8.50\r?\n  Cheese 0.75\r?\nSubtotal 12.25"), printed);
        }
    }
}
