/*
 * Opens the Engage hub page for a signed-in employee. After the Engage initialisation check, it
 * resolves the hub page number from the default Engage page, or else from the revenue center's
 * page assignment. In simulated mode it shows the page locally. Otherwise it posts a
 * ShowHubMessage to the Engage client carrying device, property, location, gateway URL,
 * organization, culture, theme and a signed POS token. Failures while building or posting are
 * logged rather than returned, and the engage state is marked as displayed either way.
 */
using System;
using System.Globalization;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Text;

using EMC.Data;
using Elmetor.Engage.Hosting.Messages;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;

using Elmetor.Ops.State;
using System.Security.Cryptography;
using System.Web;
using EMC.Data.Constants;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// 
    /// </summary>
    class Hub : CommandHandlerBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return false;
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
        /// Display the Hub Page
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            OP.CheckToInitializeEngage();

            if (OP.EngageConfigured)
            {
                try
                {
                    int hubPageObjectNum = OP.FindDefaultPage(StateType.Engage);

                    // A page number of 0 means no default page was found, so the revenue center
                    // assignment is the fallback. If that is missing or also 0, the command is
                    // cancelled with an error.
                    if (0 == hubPageObjectNum)
                    {
                        // Get the page assignment class
                        DbPageAssignment assignment = OP.DataStore.ReadPageAssignment(OP.OpsContext.RvcID);
                        if (assignment != null)
                        {
                            hubPageObjectNum = assignment.DefaultHubPageObjNum;
                        }

                        if (0 == hubPageObjectNum)
                        {
                            OP.ShowError(OpsText.ECommandErrorsIds.EngageDefaultHubPage);
                            return CommandResult.Cancelled;
                        }
                    }

                    // Simulated mode only switches the local container to the hub page and sends
                    // nothing to the client.
                    if (OP.EngageSimulated == true)
                    {
                        OP.ApplicationContext.SetEngagePage(OP.EngageContainer, "Hub");

                        OP.ApplicationContext.DisplayPageContainer("Engage");
                        OP.AddToPageTrail(0, String.Empty);
                    }
                    else
                    {
                        ShowHubMessage hubMsg = new ShowHubMessage();
                        String uriString = String.Empty;
                        // Without an OpsContext, the configuration data and theme are left unset
                        // and the gateway URL stays empty, so the token is built from an empty
                        // URL.
                        if (OP.OpsContext != null)
                        {
                            hubMsg.ConfigData = new ConfigData();
                            hubMsg.ConfigData.DeviceId = OP.OpsContext.WorkstationID.ToString();
                            hubMsg.ConfigData.PropertyId = OP.OpsContext.PropertyID.ToString();
                            hubMsg.ConfigData.LocationId = OP.OpsContext.LocationId.ToString();
                            hubMsg.ConfigData.ResolvedHubPage = hubPageObjectNum.ToString();

                            //Get the EgatewayURL
                            Uri egatewayUri = new Uri(OP.EGatewayURL);
                            //Checking if SSL is configured
                            if (OP.EGatewaySecurePort != 0)
                            {
                                // A nonzero secure port forces HTTPS on that port. Otherwise the
                                // scheme, host and port of the configured gateway URL are kept.
                                // Either way any path is dropped.
                                uriString = "https://" + egatewayUri.Host + ":" + OP.EGatewaySecurePort + "/";
                            }
                            else
                            {
                                uriString = egatewayUri.Scheme + "://" + egatewayUri.Host + ":" + egatewayUri.Port + "/";
                            }

                            //remove any default or port info
                            UriBuilder ub = new UriBuilder(uriString);
                            ub.Port = ub.Port == 443 || ub.Port == 80 ? -1 : ub.Port;
                            uriString = ub.ToString();

                            hubMsg.ConfigData.EgatewayUrl = uriString;

                            // A missing revenue center parameter record leaves the organization
                            // code and API URL empty.
                            DbRevenueCenterParameter rvcParm = DS.ReadRevenueCenterParameter(OP.OpsContext.RvcID);
                            hubMsg.ConfigData.OrganizationCode = (rvcParm != null) ? rvcParm.General.EngageOrgCode : string.Empty;
                            hubMsg.ConfigData.EngageAPIUrl = (rvcParm != null) ? rvcParm.General.EngageURL : string.Empty;

                            /*
                             - Read Language Preference for the employee 
                            and pass it as a string (culture) to the hub page.
                           */
                            string culture = OP.GetEngagementCulture().Name;

                            hubMsg.ConfigData.Culture = culture;


                            // update theme
                            if (OP.OpsContext.DefaultUserExpId <= (int)ExperienceType.Default)
                            {
                                // default user experience
                                hubMsg.Theme = "BlueMist";
                                // An experience id at or below the default gets the BlueMist theme
                                // with no palette. Higher ids get the Modern theme with a palette
                                // named after the experience, and an unlisted id falls back to
                                // Ocean.
                                hubMsg.Pallete = "";
                            }
                            else
                            {
                                // apply user experience selected
                                hubMsg.Theme = "Modern";
                                switch(OP.OpsContext.DefaultUserExpId)
                                {
                                    case (int)ExperienceType.Hornet:
                                        hubMsg.Pallete = "Hornet";
                                        break;
                                    case (int)ExperienceType.Leaf:
                                        hubMsg.Pallete = "Leaf";
                                        break;
                                    case (int)ExperienceType.Ocean:
                                        hubMsg.Pallete = "Ocean";
                                        break;
                                    case (int)ExperienceType.Rose:
                                        hubMsg.Pallete = "Rose";
                                        break;
                                    default:
                                        hubMsg.Pallete = "Ocean";
                                        break;
                                }
                            }
                        }

                        // The employee's object number goes into the token alongside the resolved
                        // gateway URL. With no employee, an empty string is used instead.
                        String empId = OP.EmplSession != null && OP.EmplSession.Employee != null ? OP.EmplSession.Employee.ObjectNumber.ToString() : string.Empty;
                        hubMsg.POSAuthToken = GeneratePOSToken(empId, uriString);

                        hubMsg.UserName = (OP.EmplSession != null && OP.EmplSession.Employee != null) ? OP.EmplSession.Employee.FullName : "";

                        // The hub flag is set and the Engage container shown only after the
                        // message is posted, so an exception while posting skips both.
                        OP.EngageClientApplication.PostMessage(hubMsg);
                        OP.IsHubPageDisplayed = true;
                        OP.ApplicationContext.DisplayPageContainer("Engage");
                        OP.AddToPageTrail(0, String.Empty);
                    }

                }
                catch (Exception excep)
                {
                    // The error is logged under the translated hub label, and the command still
                    // reports success.
                    OpsLogger.LogAlwaysError(OP.Text.GetString(OpsText.EEngageIds.EngageHub) + ": " + excep.Message);
                }
                // We've entered the engage state - regardless of whether the display succeeds or not. 
                OP.SetEngageDisplayed();
                return CommandResult.Success;
            }
            // Reached only when Engage is still not configured after the initialisation check.
            OP.ShowError(OpsText.EEngageIds.EngageHubDisabled);
            return CommandResult.Cancelled;
        }

        private System.Globalization.CultureInfo GetCultureInfo(string language)
        {
            System.Globalization.CultureInfo cultureInfo = null;
            try
            {
                cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(language);
            }
            catch
            {
            
            }

            return cultureInfo;
        }

        /// <summary>
        /// Builds the token as gatewayUrl,orgCode,empId followed by a comma and the hex form of
        /// WebEMCHelper.ComputeHash over that string. The hash call's second argument is the hex of
        /// the ASCII bytes of the employee's first and last names joined. With no employee, that
        /// name text is empty.
        /// </summary>
        private string GeneratePOSToken(string empId, string egatewayUri)
        {
            var loginPIN = string.Empty;

            if (OP.EmplSession != null && OP.EmplSession.Employee != null)
            {
                loginPIN = OP.EmplSession.Employee.FirstName + OP.EmplSession.Employee.LastName;
            }

            byte[] loginPINBytes = System.Text.Encoding.ASCII.GetBytes(loginPIN);
            
            string DELIM = ",";

            DbRevenueCenterParameter rvcParm = DS.ReadRevenueCenterParameter(OP.OpsContext.RvcID);
            String orgCode = rvcParm != null ? rvcParm.General.EngageOrgCode : string.Empty;

            String signedString = egatewayUri + DELIM + orgCode + DELIM + empId;

            var hexString1 = WebEMCHelper.ToHexString(WebEMCHelper.ComputeHash(signedString, WebEMCHelper.ToHexString(loginPINBytes)));
            return signedString + DELIM + hexString1;
        }
    }


}
