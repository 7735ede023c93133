/*
 * Dialog request that shows a list of held item strings and records whether the user confirmed or
 * cancelled. Title, SendInLable and ItemsOnHold are set from outside before the dialog is shown.
 * Entries gives the view a new list copied from ItemsOnHold on every read, so changes to that
 * returned list do not reach ItemsOnHold. ProcessCommand sets IsCanceled on OK or Cancel and
 * closes the request. It returns Success for every command.
 */
using System.Collections.Generic;

namespace Elmetor.Ops
{
    public class OpsHoldAndFireFinalTenderRequest : OpsRequest, ICommandProcessor
    {
        #region Properties
            public string Title { get; set; }
            public string SendInLable { get; set; }
            /// <summary>
            /// Must be set before Entries is read, because the foreach in Entries throws on a null
            /// list.
            /// </summary>
            public IList<string> ItemsOnHold{ get; set; }
            public bool IsCanceled { get; set; }

            /// <summary>
            /// Builds a fresh copy on every read, keeping the original order. An empty ItemsOnHold
            /// gives an empty list.
            /// </summary>
            public IList<string> Entries {
                get 
                {
                    List<string> retVal = new List<string>();

                    foreach (string preparations in ItemsOnHold)
	                {
                        retVal.Add(preparations);
	                }

                    return retVal;
                }            
            }
        #endregion
        #region Constructor and where it is all instantiated
            public OpsHoldAndFireFinalTenderRequest()
            {
                RequestType = OpsRequestType.HoldAndFireFinalTenderRequest;

                ResourceName = "HoldAndFireFinalTenderDialog";
                TemplateName = "Request.HoldAndFireFinalTenderRequest";
            }
            #endregion
        #region ICommandProcessor Members

        void ICommandProcessor.Initialize()
        {
            // Not used.
        }

        void ICommandProcessor.Shutdown()
        {
            // Not used.
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            CommandResult result = CommandResult.Success;

            // Commands other than OK and Cancel match no case, so they change nothing and still
            // return Success.
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                    IsCanceled = false;
                    OpsContext.CloseCurrentRequest();
                    break;
                case OpsCommandType.DialogCancel:
                    // IsCanceled is written only here and on OK. Before either command it keeps
                    // its default or whatever was assigned from outside.
                    IsCanceled = true;
                    OpsContext.CloseCurrentRequest();
                    break;    
            }

            return result;
        }

        #endregion
    }
}
