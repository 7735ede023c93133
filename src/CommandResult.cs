/*
 * Represents the outcome of an Ops command, either as a plain result type or as an error id with
 * optional data, and turns it into display text. Ready-made results come from static properties,
 * error results from the EErrorIds constructors, and store-call results wrap a PosCoreResult.
 * Format picks its text source in a fixed order and looks up id-based text through the shared
 * TransText.
 */
using System;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;
using Elmetor.LES.EGateway;

namespace Elmetor.Ops
{
    using PosCore.DataStore;

    public class CommandResult : ResultBase
    {
        public EErrorIds Id = EErrorIds.NoMessage;
        public object Data;
        public DataStoreResult DsResult;

        /// <summary>
        /// Used by the outcome properties below; Id stays NoMessage.
        /// </summary>
        private CommandResult( ResultType type )
        {
            ResultType = type;
        }

        /// <summary>
        /// Each read returns a new instance, so changing Data or Id on it affects no other caller.
        /// </summary>
        public static CommandResult Success
        {
            get { return new CommandResult( ResultType.OK ); }
        }
        public static CommandResult Cancelled
        {
            get { return new CommandResult( ResultType.Cancel ); }
        }
        public static CommandResult NoMessage
        {
            get { return new CommandResult( ResultType.NoMessage ); }
        }
        public static CommandResult Next
        {
            get { return new CommandResult( ResultType.Next ); }
        }
        public static CommandResult Previous
        {
            get { return new CommandResult( ResultType.Back ); }
        }
        public static CommandResult Failure
        {
            get { return new CommandResult( EErrorIds.Failure ); }
        }
        public static CommandResult Temp
        {
            get { return new CommandResult(EErrorIds.Temp); }
        }
        public static CommandResult NotImplemented
        {
            get { return new CommandResult(EErrorIds.NotImplemented); }
        }
        public static CommandResult OperationNotAllowedForThisPlatform
        {
            get { return new CommandResult(EErrorIds.OperationNotAllowedForThisPlatform); }
        }


        public CommandResult( EErrorIds id )
        {
            Id = id;
        }

        public CommandResult( EErrorIds id, object data )
        {
            Id = id;
            Data = data;
        }

        /// <summary>
        /// With two or more data values, Data holds an object[], which Format passes to the
        /// formatter as separate arguments.
        /// </summary>
        public CommandResult( EErrorIds id, params object[] data )
        {
            Id = id;
            Data = data;
        }

        public CommandResult( EErrorIds id, object data, PosCoreResult posCoreRslt )
        {
            Id = id;
            Data = data;
            InnerResult = posCoreRslt;
        }

        /// <summary>
        /// Copies the wrapped result's type; a NotOK result gets FailedStoreCallAndPrint, so Format
        /// hands the text to the wrapped result.
        /// </summary>
        public CommandResult( PosCoreResult posCoreRslt )
        {
            InnerResult = posCoreRslt;
            ResultType = posCoreRslt.ResultType;
            if ( ResultType == ResultType.NotOK )
            {
                Id = EErrorIds.FailedStoreCallAndPrint;
            }
        }

        public override Enum IdEnum { get { return Id; } }

        /// <summary>
        /// Gives the result type name, or the error id name when the result is NotOK.
        /// </summary>
        public string ToAutoTestString()
        {
            return ResultType != ResultType.NotOK ? ResultType.ToString() : Id.ToString();
        }

        public string ToLogString()
        {
            return ResultType != ResultType.NotOK ? ResultType.ToString() : Id.ToString();
        }

        /// <summary>
        /// Static, so one translation table serves every CommandResult; Format reads it whenever it
        /// falls back to id-based text.
        /// </summary>
        public static TranslatedText TransText
        {
            get;
            set;
        }

        public override ITranslatableString Format()
        {

            // Any result other than NotOK prints its type name between stars, for example OK gives
            // *OK*, and Id and Data are ignored.
            if (ResultType != ResultType.NotOK)
            {
                return new FixedString( "*" + ResultType.ToString() + "*" );
            }
            if (Id == EErrorIds.Text)
            {
                // Text results show a string Data verbatim; any other Data falls back to the
                // NoMessage text.
                var txt = Data as string;
                if (txt != null)
                {
                	return new FixedString(txt);
                }
            	return new TransTextString(EErrorIds.NoMessage, TransText);
            }
            // When InnerResult is null this case falls through to the data checks below.
            if ( Id == EErrorIds.FailedStoreCallAndPrint && InnerResult != null)
            {
                return InnerResult.Format();
            }
            // A single scalar or translatable value becomes the one argument of the translated id
            // text.
            if ( ( Data is ITranslatableString || Data is string || Data is int || Data is long || Data is short ) )
            {
                return new TranslatableFormatter( new TransTextString( Id, TransText ), Data );
            }
            if ( Data is Object[] )
            {
                return new TranslatableFormatter( new TransTextString( Id, TransText ), Data as Object[] );
            }
            // Data of any other type is not shown.
            return new TransTextString( Id, TransText );
        }
    }
}
