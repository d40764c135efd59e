/*
 * Declares an empty class with no members in this namespace.
 */
namespace SolvaVex.Core.welnoTia
{
    public class Class1
    {
    }
}
