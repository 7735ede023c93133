using System.Collections;
using Elmetor.Ops;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Extensibility.DataStore;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// What an extension application is given to work with: the property bags, the data store,
    /// the loggers, the Ops context and the caches. They are the entries of the execution
    /// environment Ops builds for its applications (OpsProcessor.BuildExtensibilityAppExecutionEnvironment),
    /// read once when the application is created. An entry the context does not hold reads as
    /// null; each application gets its own event cache when the context brings none.
    /// </summary>
    public class OpsExtensibilityEnvironment
    {
        private readonly IExecutionContext mContext;
        private readonly SafeDictionary<string, BindableValue<string>> mStringPropertyBag;
        private readonly SafeDictionary<string, BindableValue<object>> mObjectPropertyBag;
        private readonly DataStoreClient mDataStore;
        private readonly ExtensibilityAppLogger mLogger;
        private readonly RemoteLogger mRemoteLogger;
        private readonly OpsContext mOpsContext;
        private readonly Hashtable mEventCache;
        private readonly Hashtable mGlobalApplicationCache;

        public OpsExtensibilityEnvironment(IExecutionContext context)
        {
            mContext = context;
            IDictionary env = context as IDictionary;
            if (env == null)
            {
                env = new Hashtable();
            }

            mStringPropertyBag = env["PropertyBag"] as SafeDictionary<string, BindableValue<string>>;
            mObjectPropertyBag = env["ObjectPropertyBag"] as SafeDictionary<string, BindableValue<object>>;
            mDataStore = env["DataStore"] as DataStoreClient;
            object logger = env["Logger"];
            if (logger is ExtensibilityAppLogger)
            {
                mLogger = (ExtensibilityAppLogger)logger;
            }
            mRemoteLogger = env["RemoteLogger"] as RemoteLogger;
            mOpsContext = env["Context"] as OpsContext;
            mEventCache = env["EventContext"] as Hashtable;
            if (mEventCache == null)
            {
                mEventCache = new Hashtable();
            }
            mGlobalApplicationCache = env["GlobalApplicationCache"] as Hashtable;
        }

        public IExecutionContext Context
        {
            get { return mContext; }
        }

        public SafeDictionary<string, BindableValue<string>> StringPropertyBag
        {
            get { return mStringPropertyBag; }
        }

        public SafeDictionary<string, BindableValue<object>> ObjectPropertyBag
        {
            get { return mObjectPropertyBag; }
        }

        public DataStoreClient DataStore
        {
            get { return mDataStore; }
        }

        public ExtensibilityAppLogger Logger
        {
            get { return mLogger; }
        }

        public RemoteLogger RemoteLogger
        {
            get { return mRemoteLogger; }
        }

        public OpsContext OpsContext
        {
            get { return mOpsContext; }
        }

        public Hashtable EventCache
        {
            get { return mEventCache; }
        }

        public Hashtable GlobalApplicationCache
        {
            get { return mGlobalApplicationCache; }
        }
    }
}
