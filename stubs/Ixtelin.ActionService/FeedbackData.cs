// Stand-in for the maker's Ixtelin.ActionService library: the feedback form data handed to the centre host.
using System.Collections.Generic;

namespace Ixtelin.ActionService
{
    public class FeedbackData
    {
        public int Category { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool IncludeLogs { get; set; }
        public string SupplementalData { get; set; }
        public List<string> SupplementalFiles { get; set; }
    }
}
