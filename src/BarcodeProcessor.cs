/*
 * Turns a scanned barcode string into a numeric code and, on the handler path, into an ordered
 * menu item. ValidateBarcodeString first cuts the string with the workstation's barcode format set
 * in AdjustBarcode, after letters are dropped. It then checks the result with MathUtils using
 * revenue-center options and parses it to a long. RunCommand looks up barcode definitions for that
 * code, prefers one from the current revenue center's hierarchy and passes it to
 * MenuItemOrderer.OrderByBarcode. ValidateBarcodeData runs only the validation for callers holding
 * a CheckSession and DataStoreClient, catches exceptions and packs the outcome into
 * BarcodeValidationData.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.Ops.Operations;
using System.Text.RegularExpressions;

namespace Elmetor.Ops
{
    class BarcodeProcessor
    {
        /// <summary>
        /// Set only by the handler constructor; RunCommand dereferences it at its first log call,
        /// so RunCommand needs an instance built that way.
        /// </summary>
        private CommandHandlerBase m_Handler;
        /// <summary>
        /// Either passed in by the second constructor or copied from the handler at the start of
        /// ValidateBarcodeString; AdjustBarcode and the validation options read it.
        /// </summary>
        private CheckSession CS;
        private DataStoreClient DS;
        /// <summary>
        /// Written through the out parameter in RunCommand; it holds 0 after a failed validation.
        /// </summary>
        private long barcode;

        public BarcodeProcessor( CommandHandlerBase handler ) { m_Handler = handler; }
        public BarcodeProcessor( CheckSession CS, DataStoreClient DS ) { this.CS = CS; this.DS = DS; }

        public CommandResult RunCommand( ScannerReaderData scannerData )
        {
            string barcodeString;
            barcodeString = scannerData.BarcodeString;
            MenuItemOrderer.Log( m_Handler.OP, "Scanner received {0}", barcodeString );
            CommandResult validateRc = ValidateBarcodeString( scannerData, out barcode );
            if( validateRc.IsFailed ) { return validateRc; }
            MenuItemOrderer.Log( m_Handler.OP, "Scanner adjusted string >{0}<  barcode={1}", barcodeString, barcode );
            // Definitions with the same code can exist at several hierarchy levels; sorting by
            // ObjectNumber fixes the scan order, so the lowest-numbered match wins.
            List<DbBarcode> Barcodes = m_Handler.DS.ReadBarcodesByCode( (int)m_Handler.OP.CurrentWsRvcId, barcode );
            Barcodes.Sort( SortBarCodeDefinitions );
            DbBarcode barcodeDef = null;

            long currentRevCtrHierStrucID = m_Handler.DS.RevCtrID_To_HierStrucID( (int)m_Handler.OP.CurrentWsRvcId );
            foreach( DbBarcode thisCode in Barcodes )
            {
                // An exact match on the current revenue center's hierarchy ends the search at
                // once.
                if( thisCode.HierStrucID == currentRevCtrHierStrucID )
                {
                    barcodeDef = thisCode;
                    break;   //  found this revCtr in the list of barcodes
                }
                DbBarcode thisUniqueCode = null;
                // Otherwise the definition is read again by object number for the workstation's
                // revenue center; when that read lands in a different hierarchy but still carries
                // the scanned code, the listed definition is accepted.
                thisUniqueCode = m_Handler.DS.ReadBarcodeByNum( (int)m_Handler.OP.CurrentWsRvcId, thisCode.ObjectNumber );
                if( thisUniqueCode.HierStrucID != currentRevCtrHierStrucID && thisUniqueCode.Code == barcode )
                {
                    barcodeDef = thisCode;
                    break;
                }
            }
            if (barcodeDef == null)
            {
                // Reached when the list is empty or no entry passes either test; the data store's
                // last result is attached to the error.
                return new CommandResult( EErrorIds.ItemNotFound, m_Handler.DS.LastDataStoreResult );
            }
            return MenuItemOrderer.OrderByBarcode( m_Handler, m_Handler.InitiatingCommand, barcodeDef );
        }
        /// <summary>
        /// Null entries sort first, then ascending ObjectNumber; e.g. numbers 30, null, 10 become
        /// null, 10, 30.
        /// </summary>
        private int SortBarCodeDefinitions( DbBarcode x, DbBarcode y )
        {
            if( (object)x == null )
            {
                if( (object)y == null ) { return 0; } else {	return -1; }
            }
            if( (object)y == null )	{	return 1; }
            int rc = x.ObjectNumber.CompareTo( y.ObjectNumber );
            if( rc != 0 ) {	return rc; }
            return 0;
        }
        //--Validate the barcode 
        public CommandResult ValidateBarcodeString( ScannerReaderData scannerData, out long validatedBarcode )
        {
            // With the handler constructor, CS and DS are refreshed from the handler on each call,
            // so they follow the handler's current session.
            if( m_Handler != null )
            {
                CS = m_Handler.CS;
                DS = m_Handler.DS;
            }
            string barcodeString = scannerData.BarcodeString;
            validatedBarcode = 0;
            string barcodeStringTmp;
            // On any failure validatedBarcode stays 0 and the error from the format step is
            // returned unchanged.
            CommandResult rc = AdjustBarcode( barcodeString, out barcodeStringTmp, CS );
            if( rc.IsFailed ) {	return rc; }

            string barcodeStringFinal;
            // Check-digit and UPC-E expansion options come from the revenue-center parameters; 14
            // is passed as the final argument.
            bool rcBool = MathUtils.ValidateBarcodeEntry( barcodeStringTmp, out barcodeStringFinal, CS.RvcParm.General.EnableEan, false, CS.RvcParm.General.UpcCheckDigit, CS.RvcParm.General.UpceToUpca, 14 );

            if( !rcBool )
                return new CommandResult( EErrorIds.InvalidBarcode );

            long barCode;
            if( !CF.TryParse( barcodeStringFinal, out barCode ) )
                return new CommandResult( EErrorIds.InvalidBarcode );
            // Special case for 12-digit codes starting with '2' when UPC check digits are on. E.g.
            // "212345012345": the digits at positions 7–10 ("1234") must parse as an integer, and
            // the barcode becomes the five digits after the leading 2 ("12345"), so 12345 is
            // returned instead of the full number.
            if( CS.RvcParm.General.UpcCheckDigit 
                && ( barcodeStringFinal[0] == '2' )
                && ( barcodeStringFinal.Length == 12 ) )
            {
                int iAmt;
                if( !CF.TryParse( barcodeStringFinal.Substring( 7, 4 ), out iAmt ) )
                    return new CommandResult( EErrorIds.InvalidBarcode );
                // Scaled by the smallest unit for the base currency's decimal places.
                decimal decAmt = MathUtils.GetCurrencyUnit( CS.BaseCurrencyDp ) * iAmt;
                barcodeStringFinal = barcodeStringFinal.Substring( 1, 5 );
                if( !CF.TryParse( barcodeStringFinal, out barCode ) )
                    return new CommandResult( EErrorIds.InvalidBarcode );
            }
            validatedBarcode = barCode;
            return CommandResult.Success;
        }
        
        private CommandResult AdjustBarcode( string barcodeStringIn, out string barcodeStringOut, CheckSession CS )
        {
            barcodeStringOut = string.Empty;
            // Zero means the workstation has no format set assigned; this is checked before any
            // data store read.
            if( CS.TransState.UwsDef.BarcodeFormatSetObjNum == 0 )
            {
                return new CommandResult( EErrorIds.NoBarCodeFormatSet );
            }
            DbBarcodeFormatSet barcodeFormatDef = DS.ReadBarcodeFormatSetByNum( CS.TransState.UwsDef.BarcodeFormatSetObjNum );
            if( barcodeFormatDef == null )
            {
                return new CommandResult( EErrorIds.ReaderNoBarcodeFormatSet );
            }
            
            //--Check and remove the alphabetical characters from scanned bar code
            if( CheckForAlphaCharacters( barcodeStringIn ) )
            {
                // Letters are dropped before the length comparison, so a format's Length counts
                // only the remaining characters.
                barcodeStringIn = RemoveAlphaCharacters( barcodeStringIn );
            }

            // The first format whose Length equals the string length is used; later formats of the
            // same length are never reached.
            foreach( DbBarcodeFormat thisFormat in barcodeFormatDef.BarcodeFormats )
            {
                if( thisFormat.Length == barcodeStringIn.Length )
                {
                    // StartPosition is 1-based. E.g. Length 13, StartPosition 2, ReturnedLength 12
                    // gives startPos 1 and returns characters 2–13; ReturnedLength 13 would give
                    // 14 > 13 and return BarCodeFormatSubstring with the set's object number.
                    int startPos = thisFormat.StartPosition - 1;
                    if( ( startPos + thisFormat.ReturnedLength ) > thisFormat.Length )
                    {
                        return new CommandResult( EErrorIds.BarCodeFormatSubstring, new object[] { barcodeFormatDef.ObjectNumber } );
                    }
                    barcodeStringOut = barcodeStringIn.Substring( startPos, thisFormat.ReturnedLength );   
                    return CommandResult.Success;
                }
            }
            // No format matched; the error carries the length after letter removal.
            return new CommandResult( EErrorIds.BarCodeFormatLength, barcodeStringIn.Length );
        }

        //--Barcode validation and associated methods 
        public static BarcodeValidationData ValidateBarcodeData( ScannerReaderData scannerData, CheckSession checkSession, DataStoreClient dataStoreClient )
        {
            // The defaults describe a failure, so an exception leaves Failure, -1 and an empty
            // string.
            BarcodeValidationData barcodeValidationData = new BarcodeValidationData();
            barcodeValidationData.ValidationResult = CommandResult.Failure;
            barcodeValidationData.ValidatedBarcodeNumber = -1;
            barcodeValidationData.ValidatedBarcodeString = string.Empty;

            long validatedBarcode = 0;
            
            try
            {
                BarcodeProcessor barcodeProcessor = new BarcodeProcessor( checkSession, dataStoreClient );
                barcodeValidationData.ValidationResult = barcodeProcessor.ValidateBarcodeString( scannerData, out validatedBarcode );
            }
            catch( Exception ex )
            {
                // Exceptions are logged and swallowed; the caller sees only the Failure result.
                LogUtils.Log( ELogLevel.ERROR, string.Format( "BarcodeProcessor.ValidateBarcodeData: Barcode validation failed: {0}", ex.Message ) );
            }
            finally
            {
                // Runs after the catch as well; on success the string stored is the raw scanner
                // string, not the adjusted one.
                if( barcodeValidationData.ValidationResult.IsSuccess )
                {
                    barcodeValidationData.ValidatedBarcodeNumber = validatedBarcode;
                    barcodeValidationData.ValidatedBarcodeString = scannerData.BarcodeString;
                }
            }

            return barcodeValidationData;
        }

        //--This method checks for the alphabetical characters present in input barcode 
        private bool CheckForAlphaCharacters( String inputBarCode )
        {
            // Char.IsLetter accepts letters from any script, not only A–Z.
            return inputBarCode.Any( x => Char.IsLetter( x ) );
        }

        //--This method removes the alphabetical characters from the input barcode
        private string RemoveAlphaCharacters( String inputBarCode )
        {
            // The pattern removes only ASCII letters; every other character stays in place.
            return Regex.Replace( inputBarCode, "[a-zA-Z]+", string.Empty );
        } 
    }
    //--Barcode validation data for bar code scanner
    public class BarcodeValidationData
    {
        /// <summary>
        /// -1 unless validation succeeded.
        /// </summary>
        public long ValidatedBarcodeNumber { get; set; }
        public string ValidatedBarcodeString { get; set; }
        public CommandResult ValidationResult { get; set; }
    }
}
