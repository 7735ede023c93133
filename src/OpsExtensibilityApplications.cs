namespace Elmetor.Ops
{
    using System;
    using System.Collections.Generic;

    using Elmetor.PosCore.Extensibility;

    /// <summary>
    /// Definition of an application using the extensibility framework
    /// </summary>
    class OpsExtensibilityApplications
    {
        /// <summary>
        /// ExecutionEnvironments stays null until assigned. DisabledApplications starts as an empty
        /// list, so it is never null after construction.
        /// </summary>
        public OpsExtensibilityApplications(){}

       /// <summary>
       /// Executionn environments needed for the OpsExtensibilityApplication
       /// </summary>
       internal IList<ExecutionEnvironment> ExecutionEnvironments;
       /// <summary>
       /// Disabled extensibility  application
       /// </summary>
       internal List<String> DisabledApplications = new List<String>();

    }



}
