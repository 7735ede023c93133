/*
 * Names the two sign-in events, a preview and the sign-in itself, for extensibility.
 */
namespace Elmetor.Ops.Extensibility
{
    public enum OpsExtensibilityEventType
    {
        SignInPreview,
        SignIn
    }
}
