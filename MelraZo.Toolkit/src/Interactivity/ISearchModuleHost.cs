namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// The element that shows a search module's view.
    /// </summary>
    public interface ISearchModuleHost
    {
        ISearchModule SearchModule { get; }
    }
}
