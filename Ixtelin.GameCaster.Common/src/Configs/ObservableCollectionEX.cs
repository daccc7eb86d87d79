/*
 * Extends the framework's observable collection with value-style equality. Two instances compare
 * equal when they hold the same number of items and every item of the left one is found in the
 * right one, regardless of order. The == and != operators handle the same-reference and null cases
 * first, then defer to Equals.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ixtelin.GameCaster.Common.Configs
{
    public class ObservableCollectionEX<T> : ObservableCollection<T>
    {
        public ObservableCollectionEX() : base() { }

        public ObservableCollectionEX(List<T> list) : base(list) { }

        public ObservableCollectionEX(IEnumerable<T> collection) : base(collection) { }

        public static bool operator ==(ObservableCollectionEX<T> m1, ObservableCollectionEX<T> m2)
        {
            if (ReferenceEquals(m1, m2))
            {
                return true;
            }
            // Casting to object makes these tests plain reference checks, so they do not re-enter
            // this overloaded operator. Two nulls already returned true above, so a null here
            // means exactly one side is null.
            if (((object)m1 == null) || ((object)m2 == null))
            {
                return false;
            }

            return m1.Equals(m2);
        }

        public static bool operator !=(ObservableCollectionEX<T> m1, ObservableCollectionEX<T> m2)
        {
            return !(m1 == m2);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ObservableCollectionEX<T>))
            {
                return false;
            }
            var m = (obj as ObservableCollectionEX<T>);

            // Comparing counts first rejects collections of different sizes without scanning their
            // items.
            if (this.Count != m.Count)
            {
                return false;
            }
            // Only membership is checked, not how often an item occurs. For example, [a, a, b] and
            // [a, b, b] both have count 3 and each item of the first is found in the second, so
            // they compare equal.
            foreach (var item in this)
            {
                if (!m.Contains(item))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
