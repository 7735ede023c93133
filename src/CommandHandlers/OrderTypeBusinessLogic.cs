/*
 * Performs an order type change in a fixed order. It validates the definition, checks the employee
 * privilege, then calls back into IOrderTypeGlobals to change the type, set the no-cancel-subtotal
 * flag when configured, and recalculate totals. Each step signals failure by throwing
 * CommandResultException, and RunOrderType turns that into its return value.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using Elmetor.Ops.OpsText;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;

    internal class OrderTypeBusinessLogic
    {
        RvcOrderType OrderTypeDef;
        IOrderTypeGlobals IGlobals;

        public OrderTypeBusinessLogic(RvcOrderType ot, IOrderTypeGlobals globals)
        {
            this.OrderTypeDef = ot;
            this.IGlobals = globals;
        }

        public CommandResult RunOrderType()
        {
            CommandResult result = CommandResult.Success;

            // A throwing step stops the remaining ones; exceptions of other types are not caught
            // here.
            try
            {
                this.OrderTypeValid();
                
                this.ValidateEmployeePrivledge();
                
                this.IGlobals.ChangeOrderType(this.OrderTypeDef);

                if (this.IGlobals.DontDisplaySubTotalIfOrderTypeInActive)
                {
                    this.IGlobals.TF_NO_CNCL_STTL = true;
                }

                this.IGlobals.CalculateTotalsSetLastAction();
            }
            catch (CommandResultException ex)
            {
                result = ex.CmdResult;
            }
            
            return result;
        }

        internal void ValidateEmployeePrivledge()
        {
            if (!this.IGlobals.CheckEmployeeTransAuth(TransactionPrivileges.ORDER_ENT, EAuthorizationIds.OrderTypeAccess))
            {
                throw new CommandResultException(CommandResult.Cancelled);
            }
        }

        internal void OrderTypeValid()
        {
            // A null definition comes from an unconfigured index. Both it and an inactive type
            // give OrderTypeInvalid.
            if (this.OrderTypeDef == null || !this.OrderTypeDef.IsActive)
            {
                throw new CommandResultException(new CommandResult(EErrorIds.OrderTypeInvalid));
            }
        }
    }
}
