// Stand-in for Ixtelin.Toolkit.Controls.Icon / IIconProvider of the maker's Ixtelin.Toolkit library:
// images looked up by a numeric icon id through registered providers.
using System.Collections.Generic;
using System.Windows.Media;

namespace Ixtelin.Toolkit.Controls
{
    /// <summary>
    /// Gives the image of an icon id, or null when it has none.
    /// </summary>
    public interface IIconProvider
    {
        ImageSource GetIcon(int id);
    }

    public static class Icon
    {
        private static readonly List<IIconProvider> _providers = new List<IIconProvider>();

        public static void RegisterIconProvider(IIconProvider provider)
        {
            lock (_providers)
            {
                if (!_providers.Contains(provider))
                {
                    _providers.Add(provider);
                }
            }
        }

        /// <summary>
        /// The image of the first provider (latest registered first) that has the id; null when
        /// none has it.
        /// </summary>
        public static ImageSource GetIcon(int id)
        {
            lock (_providers)
            {
                for (int i = _providers.Count - 1; i >= 0; i--)
                {
                    var image = _providers[i].GetIcon(id);
                    if (image != null)
                    {
                        return image;
                    }
                }
            }
            return null;
        }
    }
}
