/*
 * Supplies a title and text to show, and an upload action.
 */
namespace Elmetor.Ops.PMC.Support.Generic
{
	internal interface TextBoxModel
	{
		string GetTitle();
		string GetText();
		void Upload();
	}
}
