/*
 * Checks how TrackDataOffsets finds the fields of card track data, given as a SafeByteArray, and
 * records them as start and length offsets into the raw bytes. Track 1 splits on carets, track 2
 * on an equals sign, and a missing end sentinel lets the last field run to the end.
 */
using Elmetor.Ops.SIM.Input;
using Elmetor.PosCore.Common.Classes;
using Xunit;

namespace Ops.Tests
{
    public class SimTests
    {
        [Fact]
        public void Track1SplitsIntoAccountNameAndOtherData()
        {
            var offsets = new TrackDataOffsets();
            offsets.ParseTrack1(new SafeByteArray("%B4111^DOE/JOHN^2512101?"));

            Assert.True(offsets.t1Valid);
            // The account starts at 2, after the start sentinel and format code, and runs four
            // characters up to the first caret at 6.
            Assert.Equal(2, offsets.t1AcctStart);
            Assert.Equal(4, offsets.t1AcctLength);
            Assert.Equal(7, offsets.t1NameStart);
            Assert.Equal(8, offsets.t1NameLength);
            // The other data starts after the second caret at 15 and ends before the question mark
            // at 23, so it is 7 long.
            Assert.Equal(16, offsets.t1OtherStart);
            Assert.Equal(7, offsets.t1OtherLength);
        }

        [Fact]
        public void Track2SplitsOnTheSeparatorAndIsInvalidWithoutOne()
        {
            var offsets = new TrackDataOffsets();
            offsets.ParseTrack2(new SafeByteArray(";4111=2512?"));
            Assert.True(offsets.t2Valid);
            Assert.Equal(1, offsets.t2AcctStart);
            Assert.Equal(4, offsets.t2AcctLength);
            // The other data lies between the separator at 5 and the end sentinel at 10, so it
            // starts at 6 and is 4 long.
            Assert.Equal(6, offsets.t2OtherStart);
            Assert.Equal(4, offsets.t2OtherLength);

            // Reset clears the earlier result before the same instance parses again.
            offsets.Reset();
            offsets.ParseTrack2(new SafeByteArray(";4111?"));
            // With no separator, the track is marked invalid.
            Assert.False(offsets.t2Valid);
        }

        [Fact]
        public void TrackWithoutEndSentinelRunsToTheEndOfTheData()
        {
            var offsets = new TrackDataOffsets();
            offsets.ParseTrack2(new SafeByteArray(";4111=2512"));

            Assert.True(offsets.t2Valid);
            Assert.Equal(4, offsets.t2AcctLength);
            // With no end sentinel, the other data runs from 6 to the last index 9, so it is still
            // 4 long.
            Assert.Equal(4, offsets.t2OtherLength);
        }
    }
}
