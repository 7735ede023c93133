/*
 * Checks how KeyboardBuffer turns keyboard commands into typed text: appending, backspace, clear,
 * a display format, and a length limit counted in bytes.
 */
using Elmetor.Ops;
using Elmetor.Ops.Input;
using Xunit;

namespace Ops.Tests
{
    public class EntryTests
    {
        /// <summary>
        /// Builds a bare command of the given type, with text only for AsciiData keys.
        /// </summary>
        private static OpsCommand Key(OpsCommandType type, string text = null)
        {
            var command = new OpsCommand(type);
            command.Text = text;
            return command;
        }

        [Fact]
        public void TypedTextIsKeptAndBackspaceDropsTheLastCharacter()
        {
            var buffer = new KeyboardBuffer();
            // Each AsciiData command appends its text and reports that it was handled.
            Assert.True(buffer.ProcessCommand(Key(OpsCommandType.AsciiData, "101")));
            Assert.True(buffer.ProcessCommand(Key(OpsCommandType.AsciiData, "5")));
            Assert.Equal("1015", buffer.Text);

            buffer.ProcessCommand(Key(OpsCommandType.Backspace));
            Assert.Equal("101", buffer.Text);
        }

        [Fact]
        public void ClearEmptiesTheBufferAndIsRefusedOnAnEmptyOne()
        {
            var buffer = new KeyboardBuffer();
            buffer.ProcessCommand(Key(OpsCommandType.AsciiData, "20.00"));

            Assert.True(buffer.ProcessCommand(Key(OpsCommandType.ClearKey)));
            Assert.Equal(string.Empty, buffer.Text);
            // Clear on an already empty buffer returns false, yet IsKeyboardCommand still counts
            // ClearKey as a keyboard command when its flag is true.
            Assert.False(buffer.ProcessCommand(Key(OpsCommandType.ClearKey)));
            Assert.True(buffer.IsKeyboardCommand(Key(OpsCommandType.ClearKey), true));
        }

        [Fact]
        public void AFormatInsertsItsLiteralsAndSkipsCharactersThatDoNotFit()
        {
            var buffer = new KeyboardBuffer();
            buffer.DisplayedFormat = "999-9999";

            // The digits fill the 9 slots and the '-' literal is inserted between them; 'x' fits
            // no slot and is skipped.
            buffer.Add("555x1234");

            Assert.Equal("555-1234", buffer.Text);
        }

        [Fact]
        public void TheLengthLimitCountsBytesSoAWideCharacterDoesNotSplitAtTheEnd()
        {
            var buffer = new KeyboardBuffer();
            buffer.KeyboardMaxCount = 4;
            // 'é' takes more than one byte, so "123é" would exceed the 4-byte limit; the whole
            // character is dropped rather than split.
            buffer.Add("123\u00e9");
            Assert.Equal("123", buffer.Text);

            // Only one byte is left, so "4" is kept and "5" is dropped.
            buffer.Add("45");
            Assert.Equal("1234", buffer.Text);
        }
    }
}
