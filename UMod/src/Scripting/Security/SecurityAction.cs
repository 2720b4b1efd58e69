/*
 * Declares an empty internal class in the security namespace.
 */
namespace UMod.Scripting.Security
{
    class SecurityAction
    {
    }
}
