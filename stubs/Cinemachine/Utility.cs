// Stand-in for Cinemachine: the scripts name the namespace Cinemachine.Utility and take nothing from it, so it
// holds one empty marker type so that its name exists.
namespace Cinemachine.Utility
{
    internal static class Marker { }
}
