// Stand-in for the POS core common library: the outcome of an operation (result base, result type, POS core result).
using System;
using System.Collections.Generic;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.PosCore.Text;

namespace Elmetor.PosCore.Common
{
    public enum ResultType
    {
        NotOK,
        OK,
        Cancel,
        NoMessage,
        Next,
        Back,
        Success = OK,
        Cancelled = Cancel
    }

    /// <summary>
    /// The outcome of an operation: its type, the id of its message and the result it came from.
    /// A result is a failure until its type is set; a cancelled or no-message result is a failure too
    /// (Next and Back are paging signals). Two results of the same type and id are equal.
    /// </summary>
    public abstract class ResultBase : global::Elmetor.PosCore.DataStore.DbRecords.ExecutionResult
    {
        private ResultType mResultType = ResultType.NotOK;

        public ResultType ResultType
        {
            get { return mResultType; }
            set { mResultType = value; }
        }

        public PosCoreResult InnerResult { get; set; }

        public abstract Enum IdEnum { get; }

        public abstract ITranslatableString Format();

        public bool HasId
        {
            get { return IdEnum != null; }
        }

        public override bool IsSuccess
        {
            get { return mResultType == ResultType.OK; }
        }

        public bool IsFailed
        {
            get { return mResultType == ResultType.NotOK || mResultType == ResultType.Cancel || mResultType == ResultType.NoMessage; }
        }

        public bool IsCancelled
        {
            get { return mResultType == ResultType.Cancel; }
        }

        public bool IsNext
        {
            get { return mResultType == ResultType.Next; }
        }

        public bool IsNoMessage
        {
            get { return mResultType == ResultType.NoMessage; }
        }

        public override bool Equals(object obj)
        {
            ResultBase other = obj as ResultBase;
            return !ReferenceEquals(other, null) && other.GetType() == GetType() && other.mResultType == mResultType && Equals(other.IdEnum, IdEnum);
        }

        public override int GetHashCode()
        {
            return (int)mResultType ^ (IdEnum == null ? 0 : IdEnum.GetHashCode());
        }

        public static bool operator ==(ResultBase a, ResultBase b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(ResultBase a, ResultBase b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// The id of a POS core result: any text id, compared by value.
    /// </summary>
    public struct PosCoreResultId : IEquatable<PosCoreResultId>
    {
        private readonly Enum mId;

        public PosCoreResultId(Enum id)
        {
            mId = id;
        }

        public Enum Value
        {
            get { return mId; }
        }

        public static implicit operator PosCoreResultId(Enum id)
        {
            return new PosCoreResultId(id);
        }

        public static explicit operator int(PosCoreResultId id)
        {
            return id.mId == null ? 0 : Convert.ToInt32(id.mId);
        }

        public static explicit operator long(PosCoreResultId id)
        {
            return id.mId == null ? 0 : Convert.ToInt64(id.mId);
        }

        public static bool operator ==(PosCoreResultId a, Enum b)
        {
            return Equals(a.mId, b);
        }

        public static bool operator !=(PosCoreResultId a, Enum b)
        {
            return !Equals(a.mId, b);
        }

        public static bool operator ==(PosCoreResultId a, PosCoreResultId b)
        {
            return Equals(a.mId, b.mId);
        }

        public static bool operator !=(PosCoreResultId a, PosCoreResultId b)
        {
            return !Equals(a.mId, b.mId);
        }

        public bool Equals(PosCoreResultId other)
        {
            return Equals(mId, other.mId);
        }

        public override bool Equals(object obj)
        {
            if (obj is PosCoreResultId)
            {
                return Equals((PosCoreResultId)obj);
            }
            return Equals(mId, obj);
        }

        public override int GetHashCode()
        {
            return mId == null ? 0 : mId.GetHashCode();
        }

        public override string ToString()
        {
            return mId == null ? string.Empty : mId.ToString();
        }
    }

    /// <summary>
    /// The result of a POS core call: its type, the text id of its message and any data it returns.
    /// The message is the id looked up in the POS core text table.
    /// </summary>
    public class PosCoreResult : ResultBase
    {
        // Names of ids that mean the other end could not be reached.
        private static readonly HashSet<string> sCommunicationErrors = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NO_HOST", "COMM_ERR", "LINK_DOWN", "EGATEWAY_CONNECTION_FAILED", "ConnectionTimeoutExceeded"
        };

        private PosCoreResult(ResultType type)
        {
            ResultType = type;
        }

        /// <summary>
        /// A result with a message id; an id named success is a success, any other a failure.
        /// </summary>
        public PosCoreResult(Enum id)
        {
            Id = id;
            ResultType = id != null && string.Equals(id.ToString(), "SUCCESS", StringComparison.OrdinalIgnoreCase) ? ResultType.OK : ResultType.NotOK;
        }

        public PosCoreResultId Id { get; set; }

        public object Data { get; set; }

        public override Enum IdEnum
        {
            get { return Id.Value; }
        }

        public static PosCoreResult Success
        {
            get { return new PosCoreResult(ResultType.OK); }
        }

        public static PosCoreResult Failed
        {
            get { return new PosCoreResult(ResultType.NotOK); }
        }

        public static PosCoreResult Cancelled
        {
            get { return new PosCoreResult(ResultType.Cancel); }
        }

        public static PosCoreResult NoMessage
        {
            get { return new PosCoreResult(ResultType.NoMessage); }
        }

        /// <summary>
        /// A gateway return code as a result: success is a success, any other code a failure with the code as its id.
        /// </summary>
        public static PosCoreResult ErcToResult(global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC rc)
        {
            if (rc == global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC.EGATEWAY_SUCCESS || rc == global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC.EGATEWAY_RC_SUCCESS || rc == global::Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC.EGATEWAY_RC_NO_ERROR)
            {
                return Success;
            }
            return new PosCoreResult(ResultType.NotOK) { Id = new PosCoreResultId((global::EGatewayDefs.EGatewayRC)rc) };
        }

        /// <summary>
        /// A gateway handler error code as a result: no error is a success, any other code a failure with the code as its id.
        /// </summary>
        public static PosCoreResult GwErrorToResult(CGwErrorCode code)
        {
            if (Convert.ToInt64(code) == 0)
            {
                return Success;
            }
            return new PosCoreResult(ResultType.NotOK) { Id = code };
        }

        public static bool IsCommuncationError(PosCoreResult result)
        {
            return result != null && result.IsFailed && result.HasId && sCommunicationErrors.Contains(result.Id.ToString());
        }

        public override ITranslatableString Format()
        {
            if (!HasId)
            {
                return new FixedString("*" + ResultType.ToString() + "*");
            }
            return new TransTextString(Id.Value, PosCoreTransText.Text);
        }

        public override string ToString()
        {
            return HasId ? ResultType.ToString() + " " + Id.ToString() : ResultType.ToString();
        }
    }
}
