// Stand-in for the LiveCharts chart library core (not served): chart values, and the mapping of a
// model type to x/y values that the FPS chart registers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LiveCharts.Configurations;

namespace LiveCharts
{
    /// <summary>
    /// Values of one series; the chart redraws when it changes.
    /// </summary>
    public class ChartValues<T> : ObservableCollection<T>
    {
    }

    /// <summary>
    /// Global registry of the mapper used for each model type.
    /// </summary>
    public static class Charting
    {
        private static readonly Dictionary<Type, IPointMapper> mappers = new Dictionary<Type, IPointMapper>();

        public static void For<T>(CartesianMapper<T> mapper)
        {
            lock (mappers)
            {
                mappers[typeof(T)] = mapper;
            }
        }

        public static IPointMapper GetMapper(Type modelType)
        {
            lock (mappers)
            {
                IPointMapper mapper;
                return mappers.TryGetValue(modelType, out mapper) ? mapper : null;
            }
        }
    }
}

namespace LiveCharts.Configurations
{
    public interface IPointMapper
    {
        double GetX(object model, int index);
        double GetY(object model, int index);
    }

    public class CartesianMapper<T> : IPointMapper
    {
        private Func<T, double> x;
        private Func<T, double> y;

        public CartesianMapper<T> X(Func<T, double> x)
        {
            this.x = x;
            return this;
        }

        public CartesianMapper<T> Y(Func<T, double> y)
        {
            this.y = y;
            return this;
        }

        public double GetX(object model, int index)
        {
            return this.x == null ? index : this.x((T)model);
        }

        public double GetY(object model, int index)
        {
            return this.y == null ? Convert.ToDouble(model) : this.y((T)model);
        }
    }

    public static class Mappers
    {
        public static CartesianMapper<T> Xy<T>()
        {
            return new CartesianMapper<T>();
        }
    }
}
