// Stand-in for the BestHTTP library, written for this project: a script names the namespace
// BestHTTP.SocketIO in a `using` but uses none of its types, and a namespace exists only while it holds a type.
namespace BestHTTP.SocketIO
{
    internal static class NamespaceMarker { }
}
