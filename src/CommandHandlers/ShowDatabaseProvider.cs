/*
 * Asks the local database and the cash management database for their provider, using the same
 * request and response objects, and shows both answers in one message. Each send fills the shared
 * response in turn, so each AddProvider call reads the result of the send just before it.
 */
using System.Text;

using Elmetor.LES.EGateway;
using Elmetor.PosCore.Common;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Shows the database provider of the local and the cash management database
    /// </summary>
    class ShowDatabaseProvider : CommandHandlerBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            CGwGetDatatbaseProviderReq providerReq = new CGwGetDatatbaseProviderReq();
            CGwGetDatatbaseProviderRsp providerRsp = new CGwGetDatatbaseProviderRsp();
            StringBuilder message = new StringBuilder("Local Db: ");

            // The response's return code field is passed by reference so the send can fill it in.
            PosCoreResult result = OP.PostingInterface.SendLocally(EMsgTypes.GetDatabaseProvider, providerReq, providerRsp, ref providerRsp.mReturnCode);
            AddProvider(providerRsp, result, message);

            message.Append("CAPS Db: ");
            result = OP.PostingInterface.SendToCashManagementService(EMsgTypes.GetDatabaseProvider, providerReq, providerRsp, null, ref providerRsp.mReturnCode);
            AddProvider(providerRsp, result, message);

            OP.ShowMessage(message.ToString());
            return CommandResult.Success;
        }

        /// <summary>
        /// Appends the provider of the response, or an error text
        /// </summary>
        private static void AddProvider(CGwGetDatatbaseProviderRsp resp, PosCoreResult pcr, StringBuilder sb)
        {
            // A failed send appends 'Error Fetching; '. A success appends the provider and, when
            // nonzero, its numeric type, giving for example 'Local Db: X; ProviderType 2;  CAPS
            // Db: Error Fetching; '.
            if (pcr.IsSuccess)
            {
                sb.Append(string.Format("{0}; ", resp.mProvider));
                if (resp.mProviderTypeAsInt != 0)
                {
                    sb.Append(string.Format("ProviderType {0};  ", resp.mProviderTypeAsInt));
                }
            }
            else
            {
                sb.Append("Error Fetching; ");
            }
        }
    }
}
