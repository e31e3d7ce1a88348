// Stand-in for the Stores namespace (imported by MapSelect and MenuScene; nothing in it is used).
namespace Stores
{
    internal static class StoresMarker { }
}
