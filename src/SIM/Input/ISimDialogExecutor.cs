/*
 * Lets SIM input draw into a dialog: a text grid sized by rows and columns, text placed at a row
 * and column, and a touch screen of keys. It also declares a poll status delegate and the SIM
 * command types.
 */
using System.Collections.Generic;
using Elmetor.Ops.SIM.Commands;

namespace Elmetor.Ops.SIM.Input
{
    public delegate bool CheckPollStatus();

    public interface ISimDialogExecutor
    {
        void SetupGrid(int rows, int cols);
        void SetDisplayGridHeight(int rows);
        void PadHeightWidthOfDisplay(int totalRows, int totalColumns);
        void PutText(string st, int row, int col, bool replaceValue, bool inverse);
        void SetupTouchScreen(int rows, int cols, List<TouchScreenEntry> Keys);
    }

    public enum SimCommandType
    {
        WindowEdit,
        WindowEditWithSave,
        WindowInput,
        WindowInputWithSave,
        DisplayIslTs,
        PopUpIslTs,
        Input,
        InputKey,
        WaitForClear,
        WaitForConfirm,
        WaitForEnter
    }
}
