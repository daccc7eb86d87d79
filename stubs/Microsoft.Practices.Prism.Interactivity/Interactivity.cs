// Stands in for Prism 5 Microsoft.Practices.Prism.Interactivity (the namespace the parts import); written from its callers.
namespace Microsoft.Practices.Prism.Interactivity
{
    /// <summary>
    /// The parts import this namespace without using a type from it; Prism's popup trigger actions
    /// live here and need System.Windows.Interactivity, which is not served, so nothing else is kept.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
