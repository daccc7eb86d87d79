/*
 * Exposes the same search card behaviour under ISearchModule as a separate MEF export, only
 * passing the deals service to the base constructor.
 */
using System.ComponentModel.Composition;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.Modules.Deals.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SearchModuleViewModel : SearchCardViewModel, ISearchModule
    {
        [ImportingConstructor]
        public SearchModuleViewModel(IDealsService dealsService)
            : base(dealsService)
        {
        }
    }
}
