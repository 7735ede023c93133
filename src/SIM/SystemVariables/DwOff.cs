using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	class DwOff : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				// A single control character, 0x12, that turns the mode off.
				return new value_type(char.ToString('\u0012'));
			}
		}
	}

	class DwOn : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				// A single control character, 0x11, that turns the mode on.
				return new value_type(char.ToString('\u0011'));
			}
		}
	}
}
