/*
 * Exposes the shared OpsSimGlobal.FileIoError state. File_ErrNo reads the error number and can
 * also set it; File_ErrStr reads the error string.
 */
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	class File_ErrNo : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				return new value_type(OpsSimGlobal.FileIoError.GetErrorNumber());
			}
			set
			{
				// Writing a number stores it together with an empty message.
				OpsSimGlobal.FileIoError.Set(value.Int, "");
			}
		}
	}

	class File_ErrStr : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				return new value_type(OpsSimGlobal.FileIoError.GetErrorString());
			}
		}
	}
}
