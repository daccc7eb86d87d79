// Stand-in for the maker's updater library. Its update server and its own update window cannot be
// had: the client keeps the registered product and modules, knows of no update, and a check
// finds none (UpdatesAvailable is not raised).
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ixtelin.Updater
{
    public class ProductDetails
    {
        public ProductDetails(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public Version CurrentVersion { get; set; }
        public string StorageLocation { get; set; }
        public string IconPath { get; set; }
    }

    public class UpdateItem
    {
        public string Name { get; set; }
        public Version CurrentVersion { get; set; }
        public Version NewVersion { get; set; }
        public long Size { get; set; }
        public string Description { get; set; }
    }

    public class UpdatesAvailableEventArgs : EventArgs
    {
        public List<UpdateItem> Updates { get; set; }
    }

    public class UpdateClient
    {
        private readonly List<UpdateItem> _updates = new List<UpdateItem>();
        private readonly Dictionary<string, Version> _modules = new Dictionary<string, Version>();
        private ProductDetails _product;

        public event EventHandler<UpdatesAvailableEventArgs> UpdatesAvailable;

        public void RegisterForUpdates(ProductDetails product)
        {
            _product = product;
        }

        public void AddModule(string id, string name, Version version, object parameters)
        {
            _modules[id] = version;
        }

        public void CheckForUpdates()
        {
            if (_product == null)
            {
                throw new InvalidOperationException("No product registered.");
            }
            Trace.WriteLine(string.Format("[updater stand-in] no update server: no update for {0} {1}", _product.Name, _product.CurrentVersion));
            if (_updates.Count > 0)
            {
                UpdatesAvailable?.Invoke(this, new UpdatesAvailableEventArgs { Updates = new List<UpdateItem>(_updates) });
            }
        }

        public List<UpdateItem> GetUpdates()
        {
            return new List<UpdateItem>(_updates);
        }

        public void ShowUpdates()
        {
            Trace.WriteLine("[updater stand-in] no updater window: nothing shown");
        }
    }
}
