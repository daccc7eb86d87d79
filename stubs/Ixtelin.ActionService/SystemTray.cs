// Stand-in for the maker's Ixtelin.ActionService library: the tray menu that the centre host shows for an app.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Ixtelin.ActionService
{
    public enum SystrayMessageIcon
    {
        None,
        Info,
        Warning,
        Error,
    }

    public class SystemTrayItem
    {
        public enum SpecialType
        {
            CommandItem,
        }

        public SystemTrayItem(string text, string tag)
        {
            Id = Guid.NewGuid();
            Text = text;
        }

        public Guid Id { get; private set; }
        public string Text { get; set; }
        public SpecialType Type { get; set; }
        public bool Checked { get; set; }
        public bool IsCheckable { get; set; }
        public Bitmap DisplayImage { get; set; }

        public event EventHandler Clicked;
    }

    public class SystemTrayRoot
    {
        private readonly List<SystemTrayItem> _items = new List<SystemTrayItem>();

        public SystemTrayRoot(IxtelinApps application)
        {
            Application = application;
        }

        public IxtelinApps Application { get; private set; }
        public string LaunchPath { get; set; }
        public string LaunchArguments { get; set; }

        internal IList<SystemTrayItem> Items
        {
            get
            {
                lock (_items)
                {
                    return _items.ToArray();
                }
            }
        }

        public void AddItem(SystemTrayItem item)
        {
            lock (_items)
            {
                _items.Add(item);
            }
        }

        public void RemoveItem(Guid id)
        {
            lock (_items)
            {
                _items.RemoveAll(i => i.Id == id);
            }
        }
    }
}
