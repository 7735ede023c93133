// Stand-in for a site's extension application that puts a configurable prompt on the check: run from a key
// (RunExtensibilityApp 0 type=dll;appname=Events;filename=Stubs.dll;function=CheckPromptApp;arg=AddPrompt), it adds a
// line of extensibility data holding a "List" prompt as XML, which EditPromptDetails answers. It reaches the check
// through the context it runs in (the "State" entry Ops gives its applications), as an application does.
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility
{
    public class CheckPromptApp
    {
        public void AddPrompt()
        {
            ConfigurablePrompt prompt = new ConfigurablePrompt
            {
                dialogType = "List",
                title = "Seating",
                promptText = "Where is the guest seated?",
                returnValue = "Inside",
                List = new ConfigurablePromptList { Items = { "Inside", "Patio", "Bar" } }
            };
            dynamic state = ((System.Collections.IDictionary)ExecutionContext.CurrentExecutionContext)["State"];
            state.Check.AddExtensibilityData(new ExtensibilityDataInfo { DisplayName = prompt.returnValue, ExtensibilityDataName = "Seating", StringData = prompt.WriteToXmlString(prompt) });
        }
    }
}
