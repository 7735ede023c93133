/*
 * Extends the base void record with a public field that carries an ops void reason.
 */
using System;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.Void
	{
	class VoidData : Elmetor.PosCore.DataStore.DbRecords.VoidDataBase
	{
		public OpsVoidReason OpsVoidReason;

		public VoidData() : base()
		{
		}
	}
}
