/*
 * Reads and writes Global.PmsTxBuffer as a string. A read returns at most 8192 characters, so a
 * 9000-character buffer yields its first 8192. A write replaces the buffer with a new
 * StringBuilder.
 */
using System.Text;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
	internal class PmsBuffer : OpsSystemVariable
	{
		internal override value_type Value
		{
			get
			{
				int len = Global.PmsTxBuffer.ToString().Length;
				if (len >= 8192)
				{
					return new value_type(Global.PmsTxBuffer.ToString().Substring(0, 8192));
				}
				else
				{
					return new value_type(Global.PmsTxBuffer.ToString().Substring(0, len));
				}
			}
			set
			{
				Global.PmsTxBuffer = new StringBuilder(value.Str);
			}
		}
	}
}
