/*
 * A custom request for choosing a kitchen theme, registered as "SelectKitchenTheme" with the other
 * base arguments null. It keeps the translation source and the language id.
 */
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops
{
	public class OpsKitchenThemeRequest : OpsCustomRequest
	{
		private TranslatedText _TranslatedText;
		private int _LangId;
		public OpsKitchenThemeRequest(TranslatedText tt, int langId) : base("SelectKitchenTheme", null, null, null, null)
		{
			this.RequestType = OpsRequestType.KitchenTheme;
			this.TemplateName = "Request.KitchenTheme";
			_TranslatedText = tt;
			_LangId = langId;
		}
	}
}
