namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// The element that shows a search card's view.
    /// </summary>
    public interface ISearchCardHost
    {
        ISearchCard SearchCard { get; }
    }
}
