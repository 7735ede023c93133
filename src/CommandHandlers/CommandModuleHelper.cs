using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

using Elmetor.EGatewayHandlerCommon;
using Elmetor.Ops;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Printing;
using Elmetor.PosCore.Printing;

using EgwCmd = Elmetor.CommandModule.CommandModuleData;
using EgwFields = Elmetor.CommandModule.Fields;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// All common helper methods that are used in other classes
    /// </summary>
    internal class CommandModuleCommonHelper
    {
        /// <summary>
        /// Logs a debug message if the isLoggingEnabled is set to true
        /// </summary>
        /// <param name="methodName">method name where log should be written</param>
        /// <param name="info">log message</param>
        /// <param name="isLoggingEnabled">isLoggingEnabled</param>
        internal static void LogDebug(String methodName, String info, bool isLoggingEnabled)
        {
            if (isLoggingEnabled)
            {
                String logMessage = String.Format("{0}: {1}",
                                                    methodName,
                                                    info);

                // Debug output goes to the USER1 level, so it appears only where that level is
                // collected. ERR_NONE is passed because this is not an error.
                LogUtils.Log(Elmetor.LES.EGateway.ELogLevel.ELL_USER1,
                                logMessage,
                                Elmetor.LES.EGateway.ErrorCode.ERR_NONE);
            }
        }

        /// <summary>
        /// Logs an error message if the isLoggingEnabled is set to true
        /// </summary>
        /// <param name="methodName">method name where log should be written</param>
        /// <param name="errorReason">error reason</param>
        /// <param name="isLoggingEnabled">isLoggingEnabled</param>
        internal static void LogError(String methodName, String errorReason, bool isLoggingEnabled)
        {
            if (isLoggingEnabled)
            {
                String logMessage = String.Format("{0}: {1}",
                                                    methodName,
                                                    errorReason);

                // Errors are logged with ERR_NONE as the code, because the message text carries
                // the reason.
                LogUtils.Log(Elmetor.LES.EGateway.ELogLevel.ELL_ERROR,
                                logMessage,
                                Elmetor.LES.EGateway.ErrorCode.ERR_NONE);
            }
        }

        /// <summary>
        /// Sets CommandHandlerProcessingError in the case of occurred exception
        /// </summary>
        /// <param name="methodName">method name where log should be written</param>
        /// <param name="reason">log message</param>
        /// <param name="isLoggingEnabled">isLoggingEnabled</param>
        internal static void SetCommandHandlerProcessingError(String methodName, String reason, bool isLoggingEnabled)
        {
            // Nothing is logged when the method name or reason is empty, even with logging
            // enabled.
            if (!String.IsNullOrEmpty(methodName) && !String.IsNullOrEmpty(reason))
            {
                LogError(methodName, reason, isLoggingEnabled);
            }
        }

        /// <summary>
        /// Sets DriverProcessingError in the case of occurred exception
        /// </summary>
        /// <param name="methodName">method name where log should be written</param>
        /// <param name="reason">log message</param>
        /// <param name="isLoggingEnabled">isLoggingEnabled</param> 
        internal static void SetDriverProcessingError(String methodName, String reason, bool isLoggingEnabled)
        {
            // Nothing is logged when the method name or reason is empty, even with logging
            // enabled.
            if (!String.IsNullOrEmpty(methodName) && !String.IsNullOrEmpty(reason))
            {
                LogError(methodName, reason, isLoggingEnabled);
            }
        }

        /// <summary>
        /// Used for driver calls to check if the driver returned success
        /// </summary>
        /// <param name="data">driver returned object</param>
        /// <param name="isLoggingEnabled">isLoggingEnabled</param>
        /// <returns>True if the driver result code is ResultCode.Success. Otherwise it returns false.</returns>
        internal static bool IsDriverOperationSuccessful(EgwCmd data, bool isLoggingEnabled)
        {
            String methodName = "IsDriverOperationSuccessful";
            bool result = false;

            // A null driver reply is logged and counted as not successful, never as an exception.
            if (data == null)
            {
                SetDriverProcessingError(methodName, "The driver returned a null data object.", isLoggingEnabled);
            }
            else 
            { 
                if (data.ResultCode == (int)Elmetor.CommandModule.ResultCode.Success)
                {
                    result = true;
                }
            }

            return result;
        }


        /// <summary>
        /// Used for driver calls to check if the driver result code is ResultCode.UserCanceled.
        /// This means the operation was cancelled by the user.
        /// </summary>
        /// <param name="data">driver returned object</param>
        /// <param name="isLoggingEnabled">isLoggingEnabled</param>
        /// <returns>True if the driver result code is ResultCode.UserCanceled (which means the operation was cancelled by the user).</returns>
        internal static bool IsDriverOperationUserCanceled(EgwCmd data, bool isLoggingEnabled)
        {                
            String methodName = "IsDriverOperationUserCanceled";
            bool result = false;

            // A null reply is logged and treated as not cancelled, so callers can check success
            // and cancellation independently.
            if (data == null)
            {
                SetDriverProcessingError(methodName, "The driver returned a null data object.", isLoggingEnabled);
            }
            else 
            { 
                if (data.ResultCode == (int)Elmetor.CommandModule.ResultCode.UserCanceled)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Sets PermissionDeniedError
        /// </summary>
        /// <param name="methodName">method name where log should be written</param>
        /// <param name="data">driver returned object containing permission denied error</param>
        /// <param name="isLoggingEnabled">isLoggingEnabled</param>
        /// <param name="permissionDeniedError">permission denied error</param>
        internal static void SetPermissionDeniedError(String methodName, EgwCmd data, bool isLoggingEnabled, String permissionDeniedError)
        {
            // Unlike the other error setters, this logs without checking for empty strings.
            LogError(methodName, permissionDeniedError, isLoggingEnabled);
        } 

        /// <summary>
        /// CommandResult returned by Host could be a combined value
        /// If the CommandResult is failed, transform
        /// it into NoMessage value.
        /// </summary>
        /// <param name="commandResult">command result returned by Host</param>
        /// <returns>Transformed command result</returns>
        internal static CommandResult InterpretCommandResult(CommandResult commandResult)
        {
            CommandResult transformedCommandResult = CommandResult.Failure; 
    
            // Any failed result, combined or not, collapses to NoMessage. Successful results pass
            // through unchanged.
            if (commandResult.IsFailed)
            {
                transformedCommandResult = CommandResult.NoMessage; 
            }
            else 
            {
                transformedCommandResult = commandResult;
            }

            return transformedCommandResult; 
        }

        /// <summary>
        /// Looks for existing extensibility data detail with 
        /// provided extensibilityDataName
        /// </summary>
        /// <param name="parentCheckDetailItem">check detail item where extensibility data should be found</param>
        /// <param name="extensibilityDataName">extensibility data name</param>
        /// <param name="opsProc">ops processor</param>
        /// <returns>Command module extensibility data item</returns>
        internal static DbExtensibilityDataDetail RetrieveExtensibilityDataDetail(CheckDetailItem parentCheckDetailItem, String extensibilityDataName, OpsProcessor opsProc)
        {
            // Exactly one extensibility entry is accepted. Zero entries and two or more entries
            // both throw the same "only one per parent" message, and a single entry whose name
            // does not match throws "not found".
            if (parentCheckDetailItem.ExtensibilityData.Count == 1)
            {               
                if (IsCommandModuleData(parentCheckDetailItem.ExtensibilityData[0], extensibilityDataName))
                {
                    return parentCheckDetailItem.ExtensibilityData[0];
                }
                else
                {
                    throw new Exception(opsProc.Text.GetString(OpsText.ECommandErrorsIds.ECMD_ID_EXTENSIBILITY_DATA_NOT_FOUND));
                }
            }
            else
            {
                throw new Exception(opsProc.Text.GetString(OpsText.ECommandErrorsIds.ECMD_ID_ONLY_ONE_EXTENSIBILTY_DATA_PER_PARENT));
            }
        }

        /// <summary>
        /// Compares provided extensibilityDataName with the existing ones
        /// </summary>
        /// <param name="extensibilityDataDetail">extensibility data detail</param>
        /// <param name="extensibilityDataName">extensibility data name</param>
        /// <returns>True if the data could be found. Otherwise false.</returns>
        internal static bool IsCommandModuleData(DbExtensibilityDataDetail extensibilityDataDetail, String extensibilityDataName)
        {
            try
            {
                // The match is by prefix, so a stored name that extends the requested name also
                // counts. A null name on either side throws here and is reported as no match.
                return extensibilityDataDetail.ExtensibilityDataName.StartsWith(extensibilityDataName);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        internal static void SetOpsProcessingError(String methodName, String reason, bool isLoggingEnabled)
        {
            // Nothing is logged when the method name or reason is empty, even with logging
            // enabled.
            if (!String.IsNullOrEmpty(methodName) && !String.IsNullOrEmpty(reason))
            {
                LogError(methodName, reason, isLoggingEnabled);
            }
        }

        #region printing logic
        /// <summary>
        /// Parses raw print line
        /// </summary>
        /// <param name="rawPrintLine">raw print line to be parsed</param>
        /// <returns>Print line without codes (like %DWON%) and parsed codes</returns>
        protected static String ParsePrintLineCodes(String rawPrintLine, out ParsedPrintLineCodes codes)
        {
            // Make sure we don't modify the underlying object
            codes = new ParsedPrintLineCodes();

            // The parsing works on a copy of the input line, and the codes object is always
            // filled, with Normal or Left for any code that is absent.
            String parsedString = (String)rawPrintLine.Clone();

            // Parse Character Size
            if (parsedString.Contains("%DWON%"))
            {
                codes.TextSize = PosPrinterData.TextSize.Double;
                parsedString = parsedString.Replace("%DWON%", String.Empty);
            }
            else
            {
                codes.TextSize = PosPrinterData.TextSize.Normal;
            }

            // Parse Character Attributes
            if (parsedString.Contains("%RON%"))
            {
                codes.TextAttribute = PosPrinterData.TextAttribute.Reversed;
                parsedString = parsedString.Replace("%RON%", String.Empty);
            }
            else
            {
                codes.TextAttribute = PosPrinterData.TextAttribute.Normal;
            }

            // Parse String Alignment
            if (parsedString.Contains("%C%"))
            {
                codes.TextAlignment = PosPrinterData.TextAlignment.Center;
                parsedString = parsedString.Replace("%C%", String.Empty);
            }
            else
            {
                // hardcoding left as printed receipts are left justified by default
                codes.TextAlignment = PosPrinterData.TextAlignment.Left;
            }

            // The OFF markers are only removed so they do not print. They do not end the style
            // mid-line, because a line carries exactly one setting of each kind.
            parsedString = parsedString.Replace("%DWOFF%", String.Empty);
            parsedString = parsedString.Replace("%ROFF%", String.Empty);

            return parsedString;
        }

        /// <summary>
        /// Wrap out the given line based on the returned print width.  Only break lines on white space.
        /// </summary>
        /// <param name="printLine">print line to be parsed</param>
        /// <param name="width">The max width of the wrapped lines</param>
        protected static String[] GetWrappedPrintLines(string printLine, int width)
        {
            // Break the line where we find a white space character
            string[] charactersToWrapOn = SplitPrintLine(printLine);

            int position = 0;
            StringBuilder sb = new StringBuilder();
            // Tokens come from SplitPrintLine in their original order, and joining them gives back
            // the input. Only the inserted breaks and hyphens change the text.
            for (int ii = 0; ii < charactersToWrapOn.Length; ii++)
            {
                string entry = charactersToWrapOn[ii];
                // Tokens are placed until the next one would run past the width. Position counts
                // the characters already on the current output line, so a token that fits exactly
                // (position + length == width) stays on that line.
                if (position + entry.Length > width)
                {
                    //New Line
                    if (position > 0) { sb.Append("\n"); position = 0; }
                    while(entry.Length > width){
                        // A word longer than the full width is cut into pieces of width - 1
                        // characters plus a hyphen, so each piece fills exactly one line. With
                        // width 10, "ABCDEFGHIJKLMN" becomes "ABCDEFGHI-" and then "JKLMN".
                        sb.Append(entry.Substring(0, width - 1) + "-"); entry = entry.Substring(width - 1);
                        sb.Append("\n");//New newline
                    }
                    // When a space or tab token is what forced the break, this trim empties it, so
                    // a wrapped line never starts with blank padding. Position then grows by zero.
                    entry = entry.TrimStart(); //Trim any spaces at the starts of the lines.
                }
                sb.Append(entry); position += entry.Length;

            }

            // Breaks are collected as '\n' inside one builder and split at the end, so each array
            // element is one printed line. An empty input yields a single empty line.
            return sb.ToString().Split(new char[] { '\n' });
        }

        /// <summary>
        /// Splits print line by space, tab, dash
        /// </summary>
        /// <param name="printLine">print line to be split</param>
        /// <returns>Split print line</returns>
        protected static String[] SplitPrintLine(String printLine)
        {
            char[] whitespaceCharacters = new char[] { ' ', '-', '\t' };

            List<String> wrappedText = new List<String>();
            int startIndex = 0;
            while (true)
            {
                // Find the next occurrence of a whitespace character
                int indexOfNextDelimiter = printLine.IndexOfAny(whitespaceCharacters, startIndex);

                // If no whitepsace found, return what we got.
                if (indexOfNextDelimiter == -1)
                {
                    // This adds the text after the last delimiter. It is an empty string when the
                    // line ends in a delimiter or is itself empty, so the result always holds at
                    // least one element.
                    wrappedText.Add(printLine.Substring(startIndex));
                    return wrappedText.ToArray();
                }
                
                // Get the next word to display
                string nextWordFromLine = printLine.Substring(startIndex, indexOfNextDelimiter - startIndex);

                // Get the character we found to break the line on
                char delimiter = printLine.Substring(indexOfNextDelimiter, 1)[0];

                // If the whitespace character is a space, we need to allow it to be printed
                if (Char.IsWhiteSpace(delimiter))
                {
                    // Spaces and tabs become tokens of their own, so the wrapper can drop them at
                    // a line start. A dash stays attached to the word before it, so "Fish-and
                    // chips" splits into "Fish-", "and", " ", "chips".
                    wrappedText.Add(nextWordFromLine);
                    wrappedText.Add(delimiter.ToString());
                }
                else
                {
                    wrappedText.Add(nextWordFromLine + delimiter.ToString());
                }

                // Start searching AFTER the break point, since we now have it
                startIndex = indexOfNextDelimiter + 1;
            }
        }

        /// <summary>
        /// Sends provided list of strings to be printed
        /// Each string will be printed on a new line
        /// </summary>
        /// <param name="printTexts">collection of strings that should be printed</param>
        /// <param name="commandHandler">command handler</param>
        /// <param name="isLoggingEnabled">isLoggingEnabled</param>
        internal static void SubmitPrintJob(List<String> printTexts, CommandHandlerBase commandHandler, bool isLoggingEnabled)
        {
            try
            {
                DbPrinter opsReceiptPrinter = commandHandler.OP.DataStore.ReadPrinterByNumber(commandHandler.OP.OpsContext.ReceiptPrinterNum);
                DbPrinter opsBackupPrinter = commandHandler.OP.DataStore.ReadPrinterByNumber(commandHandler.OP.OpsContext.BackupPrinterNum);

                PrintGeneric print = new PrintGeneric(commandHandler.OP.DataStore, opsReceiptPrinter, opsBackupPrinter, commandHandler.OP.UwsDef, 
                    commandHandler.OP.CurrentLangId, String.Empty);

                foreach (String rText in printTexts)
                {
                    // Parse codes out of the string and apply them where available

                    ParsedPrintLineCodes parsedCodes;
                    // Codes are stripped before wrapping so the markers do not count toward the
                    // printer width. Each source line gets a single size, attribute and alignment
                    // for all of its wrapped lines.
                    String[] wrappedText = GetWrappedPrintLines(ParsePrintLineCodes(rText, out parsedCodes), print.Width);
                    print.Add(wrappedText, parsedCodes.TextAttribute, parsedCodes.TextAlignment, parsedCodes.TextSize);

                }

                // The paper is cut once, after every line has been added, so the whole list prints
                // as one slip.
                print.BAddFullCut = true;
                PrintManager.SubmitUnsupervisedJob(print, false);
            }
            catch(Exception ex)
            {
                // Printing failures are logged and swallowed, so callers are never told whether
                // the job was submitted.
                LogError("SubmitPrintJob", String.Format("Print failure occurred: {0}", ex.Message), isLoggingEnabled); 
            }
        }

        /// <summary>
        ///  Converts decimal amount of money to string that is properly formatted for the receipts.  
        /// </summary>
        /// <param name="amount">The value which to turn into a currency string</param>
        /// <param name="commandHandler">Command handler</param>
        /// <param name="isLoggingEnabled">isLoggingEnabled</param>
        /// <returns>A string representation of the decimal amount given which should be placed onto the receipts.</returns>
        internal static String CurrencyToString(decimal amount, CommandHandlerBase commandHandler, bool isLoggingEnabled)
        {
            try
            {
                String valueString = commandHandler.OpsProcessor.CurrencyToString(amount);
                String symbol = commandHandler.OP.OpsContext.CheckCurrencySymbol;
                bool symbolOnRight = commandHandler.OP.OpsContext.CurrencySymbolOnRight;

                StringBuilder stringBuild = new StringBuilder();

                // The symbol is separated from the amount by two spaces on whichever side it sits.
                // A "$" symbol on the left with "12.50" gives "$  12.50", and an empty symbol
                // gives the bare value.
                if (symbol.Length > 0 && !symbolOnRight)
                {
                    stringBuild.Append(symbol);
                    stringBuild.Append("  ");
                }

                stringBuild.Append(valueString);

                if (symbol.Length > 0 & symbolOnRight)
                {
                    stringBuild.Append("  ");
                    stringBuild.Append(symbol);
                }

                return stringBuild.ToString();
            }
            catch (Exception ex)
            {
                LogError("CurrencyToString", String.Format("An error occurred while attempting to localize the currency amount: {0}", ex.Message), isLoggingEnabled); 
            }

            // Reached only after an exception, so callers must handle a null result.
            return null;
        }


        #endregion printing logic

        #region command handler specific methods
        /// <summary>
        /// Looks for existing CommandModule item on the provided item (can be a CmdResult or an Item)
        /// </summary>
        /// <param name="parentCheckDetailItem">check detail item</param>
        /// <param name="extensibilityDataName">extensibility data name</param>
        /// <returns>True if the CommandModule could be found. Otherwise returns false.</returns>
        internal static bool ContainsCommandModuleData(CheckDetailItem parentCheckDetailItem, String extensibilityDataName)
        {
            try
            {
                // Unlike RetrieveExtensibilityDataDetail, any number of entries is allowed here,
                // and the first prefix match is enough.
                foreach (DbExtensibilityDataDetail detail in parentCheckDetailItem.ExtensibilityData)
                {                    
                    if (IsCommandModuleData(detail, extensibilityDataName))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while enumerating, such as a null item or collection, is reported as
                // not found rather than thrown.
                return false;
            }

            return false;
        }
        #endregion command handler specific methods
    }

    // Util class to encapsulate the parsed print code into a single return object
    internal class ParsedPrintLineCodes
    {
        public PosPrinterData.TextAlignment TextAlignment { get; set; }

        public PosPrinterData.TextAttribute TextAttribute { get; set; }

        public PosPrinterData.TextSize TextSize { get; set; }
    }
}
