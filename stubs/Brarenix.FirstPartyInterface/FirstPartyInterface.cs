// Stand-in for the maker's launch/licence check Brarenix.FirstPartyInterface (not served). The real check is
// not to be had, so this one always refuses: FileShuffler then shuts down as its App.xaml.cs says.
namespace Brarenix
{
    public static class FirstPartyInterface
    {
        /// <summary>Whether the program with this GUID may run with this launch token: never, here.</summary>
        public static bool CanRun(string guid, string token)
        {
            return false;
        }
    }
}
