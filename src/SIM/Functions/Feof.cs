/*
 * Implements script functions that work on open script files, on packed key values and on check
 * images. Each function returns a value_type. Most take their evaluated arguments from the list,
 * but DefKey and GetValue report WillProcessArguments and read their own tokens from EC. feof and
 * FTell turn the script file number into a slot in OpsSimGlobal.FileIoOpenFilesTable, then either
 * ask a local SimFile directly or send a request to the SIM file access service. Key, DefKey,
 * KeyType, KeyNumber and GetValue pack fields into a SimKey and unpack them through
 * EC.assign_keys_to_value and EC.assign_value_to_keys.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Text;
using Elmetor.Ops.SIM.Commands;

using Elmetor.Ops.SIM;
using Elmetor.Ops.PosCoreText;

namespace Elmetor.Ops.SIM.Functions
{
    /// <summary>
    /// Base for script functions: by default a function takes one argument, may run only inside an
    /// event, and leaves argument parsing to the caller; subclasses override these properties.
    /// </summary>
    internal abstract class OpsSimfunction : OpsBaseEnvironment
    {
        public virtual int NumberOfArguments
        {
            get {return 1;}
        }

        public virtual bool AllowedOutsideEvent
        {
            get {return false;}
        }

        public virtual bool WillProcessArguments
        {
            get {return false;}
        }

        public abstract value_type Execute(List<value_type> arguments);

        /// <summary>
        /// Callers reduce the script's file number by one, so valid indexes run from 0 to 9 and
        /// must hold an open file. The range test runs first, so an out-of-range number throws
        /// BadFileNumber without indexing the table. For example, script file 11 becomes 10 and
        /// throws.
        /// </summary>
        internal void VerifyFileNumber(int fileNumber)
        {
            if (fileNumber >= 10 || fileNumber < 0 || OpsSimGlobal.FileIoOpenFilesTable[fileNumber] == null)
            {
                throw new SimLineException(SimLineExceptionType.BadFileNumber , EC);
            }
        }
    }

    class feof : OpsSimfunction
    {
        public override bool AllowedOutsideEvent
        {
            get {  return true;  }
        }
       
        public override int NumberOfArguments
        {
            get {return 1;}
        }
    
        public override value_type Execute(List<value_type> arguments)
        {
            EC.convert_value_to_integer(arguments[0]);
            // The remote branch returns this starting value only when no usable reply comes back,
            // and the normalisation below turns it into 0.
            int lastErr = -11;

            int fileNumber = arguments[0].Int;
            // The script passes a 1-based file number; the table uses 0-based indexes, and the
            // remote request goes back to 1-based.
            fileNumber--;
            VerifyFileNumber(fileNumber);
            SimFile thisFile = OpsSimGlobal.FileIoOpenFilesTable[fileNumber];
            if (thisFile.LocalFlag == true)
            {
                // Local files answer directly: 1 at end of file, otherwise 0.
                lastErr = ((thisFile.FEof()==true)?1:0);
            }
            else
            {
                CSimFEofReq feofReq = new CSimFEofReq();
                CSimFEofRsp feofRsp = new CSimFEofRsp();

                feofReq.mFileId = (uint) (fileNumber + 1);

                PosCoreResult prReturnResult = null;
                bool urlFailover = false;

                // The remote result is read only when the call reports success and a common
                // response came back. Any positive result counts as end of file, so feof returns 0
                // or 1 on both paths.
                OP.PostingInterface.SendEGatewayRequestToService(this.OpsSimGlobal.SimFileAccessServiceURL, 15006, feofReq, feofRsp, out prReturnResult, out urlFailover);
                if (prReturnResult != null && prReturnResult.IsSuccess == true)
                {
                    if (feofRsp.mCommonRsp != null)
                    {
                        lastErr = (int)feofRsp.mCommonRsp.mResult;
                    }
                }

                if (lastErr > 0)
                    lastErr = 1;
                else
                    lastErr = 0;
             }

            return new value_type(lastErr);
        }
        
    }

    class FTell : OpsSimfunction
    {
        public override bool AllowedOutsideEvent
        {
            get {  return true;  }
        }
        
        public override int NumberOfArguments
        {
            get {return 1;}
        }       
       
        /// <summary>
        /// Returns the current position of an open script file: the local SimFile's FTell, or the
        /// mResult of the remote service's reply. If the remote call returns no result object or no
        /// common response, -11 is returned unchanged.
        /// </summary>
        public override value_type Execute(List<value_type> arguments)
        {
            EC.convert_value_to_integer(arguments[0]);

            int lastErr = -11;

            int fileNumber = arguments[0].Int;
            fileNumber--;

            VerifyFileNumber(fileNumber);
            SimFile thisFile = OpsSimGlobal.FileIoOpenFilesTable[fileNumber];

            if (thisFile.LocalFlag == true)
            {
                lastErr = thisFile.FTell();
            }
            else
            {
                CSimFTellReq ftellReq = new CSimFTellReq();
                CSimFTellRsp ftellRsp = new CSimFTellRsp();

                ftellReq.mFileId = (uint) (fileNumber + 1);

                PosCoreResult prReturnResult = null;
                bool urlFailover = false;

                OP.PostingInterface.SendEGatewayRequestToService(this.OpsSimGlobal.SimFileAccessServiceURL, 15005, ftellReq, ftellRsp, out prReturnResult, out urlFailover);
                if (prReturnResult != null)
                {
                    if (ftellRsp.mCommonRsp != null)
                    {
                        lastErr = (int)ftellRsp.mCommonRsp.mResult;
                    }
                }
            }

            return new value_type(lastErr);
        }

    }



    /// <summary>
    /// Packs a key type and a key number, both converted to integers, into a SimKey and returns it
    /// as a script value.
    /// </summary>
    class Key : OpsSimfunction
    {
        public override bool AllowedOutsideEvent
        {
            get {  return true;  }
        }
      
        public override int NumberOfArguments
        {
            get {return 2;}
        }
   
        public override value_type Execute(List<value_type> arguments)
        {
            SimKey newKey = new SimKey();

            EC.convert_value_to_integer(arguments[0]);
            EC.convert_value_to_integer(arguments[1]);

            newKey.KeyType   = arguments[0].Int;
            newKey.KeyNumber = arguments[1].Int;
 
            return EC.assign_keys_to_value(newKey);
        }
    }

    /// <summary>
    /// Unpacks a key value and returns its KeyNumber field.
    /// </summary>
    class KeyNumber : OpsSimfunction
    {
        public override bool AllowedOutsideEvent
        {
            get {  return true;  }
        }
      
        public override int NumberOfArguments
        {
            get {return 1;}
        }
       
        public override value_type Execute(List<value_type> arguments)
        {
            SimKey thisKey = new SimKey();
            value_type returnValue;
            thisKey = EC.assign_value_to_keys(arguments[0]);
            returnValue = new value_type(thisKey.KeyNumber);

            return returnValue;
        }
    }

    /// <summary>
    /// Unpacks a key value and returns its KeyType field.
    /// </summary>
    class KeyType : OpsSimfunction
    {
        public override bool AllowedOutsideEvent
        {
            get {  return true;  }
        }
     
        public override int NumberOfArguments
        {
            get {return 1;}
        }
 
        public override value_type Execute(List<value_type> arguments)
        {
            SimKey thisKey =new SimKey();
            value_type returnValue;
            thisKey = EC.assign_value_to_keys(arguments[0]);
            returnValue = new value_type(thisKey.KeyType);

            return returnValue;
        }
     }

    class DefKey : OpsSimfunction
    {
        public override bool AllowedOutsideEvent
        {
            get {  return true;  }
        }
     
        public override bool WillProcessArguments
        {
          get{return true;}
        }
     
        /// <summary>
        /// Parses its own arguments: a string naming a valid OPS command, then optional name =
        /// expression pairs separated by commas. The result goes into SimKey.Command as the tool
        /// name followed by one 'name:value' entry per pair, each closed by the field separator.
        /// For example, tool T with A = 5 gives 'T', separator, 'A:5', separator.
        /// </summary>
        public override value_type Execute(List<value_type> arguments)
        {
            SimKey thisKey = new SimKey();
            value_type argValue;
            StringBuilder combinedString = new StringBuilder();

            SimToken thisToken = EC.Token;
            if (EC.AtEOL)
            {
                throw new SimLineException(SimLineExceptionType.Done, EC);
            }
            argValue = EC.evaluate_expression();
            if (!argValue.IsString)
            {
                throw new SimTokenException(SimTokenExceptionType.TypeMismatch, EC, EC.Token);
            }

            string toolName = argValue.Str;
            // A blank or unknown tool name throws BadToolName with the trimmed name, while an
            // accepted name is stored untrimmed.
            if (toolName == null || toolName.Trim().Length == 0 || !OpsCommandManager.IsValidOpsCommand(toolName.Trim()))
            {
                SimToken argToken = new SimToken(toolName.Trim(),SimTokenType.LiteralString, 0);
                throw new SimTokenException(SimTokenExceptionType.BadToolName, EC, argToken);
            }
            combinedString.Append(toolName);
            combinedString.Append('\u001C');

            // If anything follows the tool name, the token after it is skipped before the pairs
            // are read.
            if (EC.Token.TokenType != SimTokenType.EndOfLine)
            {
                EC.NextToken();
                while (!EC.AtEOL)
                {
                    if (!EC.Token.is_valid_arg())
                    {
                        throw new SimExpectedEncounteredException(EC, "[N/A/I/T/D]", EC.Token);
                    }

                    combinedString.Append(EC.Token.Text);
                    EC.NextToken();

                    // Each key name must be followed by the '=' operator, and the value expression
                    // is converted to a string before it is appended.
                    EC.VerifyCurrentTokenType(SimTokenType.PrimitiveOperator, PosCoreTransText.Text.GetString((Enum)EExtensibilityErrorsIds.errInvalidArgNoEqualsSign));
                    argValue = EC.evaluate_expression();
                    EC.convert_value_to_string(argValue);

                    combinedString.Append(":");
                    combinedString.Append(argValue.Str);
                    combinedString.Append('\u001C');

                    if (EC.AtEOL == true)
                    {
                        throw new SimLineException(SimLineExceptionType.Done, Engine.EC);
                    }

                    // After each value the line must end or go on with a comma; anything else is a
                    // syntax error.
                    if (EC.Token.TokenType == SimTokenType.EndOfLine)
                    {
                        break;
                    }
                    else if (EC.Token.TokenType != SimTokenType.Comma)
                    {
                        throw new SimTokenException(SimTokenExceptionType.Sntx, EC);
                    }

                    EC.NextToken();
                }
            }

            EC.NextToken();

            thisKey.Command = combinedString.ToString();
 
            return EC.assign_keys_to_value(thisKey);
        }
    }

    class GetValue : OpsSimfunction
    {
        public override bool AllowedOutsideEvent
        {
            get {  return true;  }
        }

        public override bool WillProcessArguments
        {
            get {  return true; }
        }

       /// <summary>
       /// Parses 'key, name' itself: the key expression is unpacked into a SimKey, then a comma and
       /// a single valid argument token must follow, with nothing after them. The trimmed token
       /// text is passed to SimKey.GetValue, and its result is returned.
       /// </summary>
       public override value_type Execute(List<value_type> arguments)
        {
            SimKey thisKey = new SimKey();
            value_type argValue;
            string strArg;

            if (EC.AtEOL)
            {
                throw new SimLineException(SimLineExceptionType.Done, EC);
            }
            argValue = EC.evaluate_expression();
            thisKey = EC.assign_value_to_keys(argValue);

            EC.VerifyCurrentTokenType(SimTokenType.Comma, PosCoreTransText.Text.GetString((Enum)EExtensibilityErrorsIds.errInvalidArgNoComma));

            if (EC.AtEOL)
            {
                throw new SimLineException(SimLineExceptionType.Done, EC);
            }

            if (!EC.Token.is_valid_arg())
            {
                throw new SimExpectedEncounteredException(EC, "[N/A/I/T/D]", EC.Token);
            }

            strArg = EC.Token.Text;
            EC.NextToken();

            EC.VerifyCurrentTokenType(SimTokenType.EndOfLine, PosCoreTransText.Text.GetString((Enum)EExtensibilityErrorsIds.errEOLExpected));

            return new value_type(thisKey.GetValue(strArg.Trim()));
        }
    }

    class FormatCheckData : OpsSimfunction
    {
        public override bool AllowedOutsideEvent
        {
            get { return true; }
        }

        public override int NumberOfArguments
        {
            get { return 1; }
        }

        /// <summary>
        /// Returns the default check image for the location given as the argument, or an empty
        /// string when there is no check session.
        /// </summary>
        public override value_type Execute(List<value_type> arguments)
        {
            int loc = arguments[0].Int;

            return new value_type(OP.CheckSession == null ? string.Empty : OP.GetDefaultCheckImage(loc));
        }
    }
}
