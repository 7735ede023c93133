/*
 * Operation page that shows a check's detail with the Operations.ViewCheckDetail template under a
 * fixed title. Its handler closes the page on Close, ignores every other command including
 * DialogOk, and returns success.
 */
using Elmetor.Portability.Independent;
using Elmetor.Ops.Operations.Check;

namespace Elmetor.Ops.Operations.Check
{
    internal class DisplayCheckDetail : BaseOperations
    {
        public DisplayCheckDetail(OpsProcessor OP)
            : base()
        {
            // The processor is set through the base property, since the base constructor here
            // takes no arguments.
            OpsProcessor = OP;
        }

        public override void Init()
        {
            base.Init();
        }

        public override string Title
        {
            get
            {
                return "Check Detail Screen";
            }
        }

        public override string SystemTemplate
        {
            get
            {
                return "Operations.ViewCheckDetail";
            }
        }

        public override CommandResult HandleCommand(OpsCommand command)
        {
            OpsCommandType cmd = command.Command;
            // DialogOk falls through with no action, so only Close changes the page.
            switch (cmd)
            {
                case OpsCommandType.DialogOk:
                    break;
                case OpsCommandType.Close:
                    ClosePage();
                    break;
                default:
                    break;
            }
            return CommandResult.Success;
        }
    }
}
