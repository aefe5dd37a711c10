// The game's own namespaces that files name in a `using` (UIAccountInformation, UIBuildSolo, UIBuildChoose, UIAreaRegister,
// PlayerBag) but take no type from; a namespace only exists with a type in it, so each holds this one marker.
namespace BundleFramework
{
    // Keeps `using BundleFramework;` valid; no file uses a type of it.
    internal static class BundleFrameworkNamespace
    {
    }
}

namespace ClientDebug
{
    // Keeps `using ClientDebug;` valid; no file uses a type of it.
    internal static class ClientDebugNamespace
    {
    }
}

namespace Valtero.Utility
{
    // Keeps `using Valtero.Utility;` valid; no file uses a type of it.
    internal static class ValteroUtilityNamespace
    {
    }
}
