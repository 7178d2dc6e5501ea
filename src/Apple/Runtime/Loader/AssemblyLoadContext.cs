/*
 * Declares an empty AssemblyLoadContext class that has no members or behavior.
 */
namespace Apple.Runtime.Loader
{
    public class AssemblyLoadContext
    {
    }
}
