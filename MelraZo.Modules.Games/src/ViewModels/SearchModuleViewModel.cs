/*
 * Registers the search card logic as its own non-shared export under ISearchModule. It adds only a
 * constructor that passes the games service to SearchCardViewModel.
 */
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Toolkit.Interactivity;
using System.ComponentModel.Composition;

namespace MelraZo.Modules.Games.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SearchModuleViewModel : SearchCardViewModel, ISearchModule
    {
        [ImportingConstructor]
        public SearchModuleViewModel(IGamesService gamesService)
            : base(gamesService)
        { }
    }
}
