// Stand-in for DOTween (DG.Tweening), written for this project: six scripts name the namespace in a `using`
// but call none of its types or extension methods, and a namespace exists only while it holds a type.
namespace DG.Tweening
{
    internal static class NamespaceMarker { }
}
