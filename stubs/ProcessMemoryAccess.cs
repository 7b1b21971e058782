// Stand-in for the loader of the strings that the code hides (numbered LoadConfigString calls).
// It decodes nothing: it returns a marker of the id, "#" + id, never a text. Compiled into each assembly that calls it.
namespace ProcessMemory
{
    internal static partial class ProcessMemoryAccess
    {
        internal static string LoadConfigString(int id)
        {
            return "#" + id;
        }
    }
}
