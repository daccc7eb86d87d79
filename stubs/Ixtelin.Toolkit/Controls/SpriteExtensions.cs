// Stand-in for the Sprite() extension of the maker's Ixtelin.Toolkit library: one running
// storyboard per element, a new one stopping the one before.
using System.Windows;
using System.Windows.Media.Animation;

namespace Ixtelin.Toolkit.Controls
{
    public class Sprite
    {
        private readonly FrameworkElement _element;
        private Storyboard _current;

        internal Sprite(FrameworkElement element)
        {
            _element = element;
        }

        /// <summary>
        /// Stops the storyboard started before on the element and begins this one.
        /// </summary>
        public void Start(Storyboard storyboard)
        {
            if (_current != null)
            {
                _current.Stop(_element);
            }
            _current = storyboard;
            storyboard.Begin(_element, true);
        }
    }

    public static class SpriteExtensions
    {
        private static readonly DependencyProperty SpriteProperty = DependencyProperty.RegisterAttached(
            "Sprite", typeof(Sprite), typeof(SpriteExtensions), new PropertyMetadata(null));

        public static Sprite Sprite(this FrameworkElement element)
        {
            var sprite = (Sprite)element.GetValue(SpriteProperty);
            if (sprite == null)
            {
                sprite = new Sprite(element);
                element.SetValue(SpriteProperty, sprite);
            }
            return sprite;
        }
    }
}
