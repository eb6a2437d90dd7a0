// Stands in for the UnityEngine.Rendering namespace, which FadeEffect imports but does not use.
namespace UnityEngine.Rendering
{
    static class NamespaceMarker
    {
    }
}
