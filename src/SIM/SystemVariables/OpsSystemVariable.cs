/*
 * Forms the base for script system variables: scalar variables override Value, array variables
 * override the indexer and set IsArray, and any access a subclass does not override throws a
 * SimTokenException naming the subclass.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal abstract class OpsSystemVariable : OpsBaseEnvironment
    {
        internal virtual bool IsArray
        {
            get { return false; }
        }

        internal virtual value_type Value
        {
            get
            {
                throw new SimTokenException(SimTokenExceptionType.Invalid_2D_Array_Access, EC, MyToken());
            }
            set {
                throw new SimTokenException(SimTokenExceptionType.Invalid_System_Var_Access, EC, MyToken());
            }
        }

        internal virtual value_type this[int index]
        {
            get
            {
                throw new SimTokenException(SimTokenExceptionType.Invalid_2D_Array_Access, EC, MyToken());
            }
            set {
                throw new SimTokenException(SimTokenExceptionType.Invalid_System_Var_Access, EC, MyToken());
            }
        }

        /// <summary>
        /// Builds the error token from the runtime class name, so the errors of each subclass name
        /// that class.
        /// </summary>
        protected SimToken MyToken()
        {
            return SimToken.WordFromText(GetType().Name);
        }

        /// <summary>
        /// Bounds are inclusive: with 1 and 12, indexes 1 through 12 pass, while 0 and 13 throw an
        /// invalid argument error.
        /// </summary>
        protected void CheckSystemVariableTokenIndex(int index, int minIndex, int maxIndex)
        {
            if (index < minIndex || index > maxIndex)
            {
                throw new SimTokenException(SimTokenExceptionType.Invalid_Argument_Value, EC, MyToken());
            }
        }
    }
}
