using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace PelneTia
{
    /// <summary>
    /// ObservableCollection bound to a dispatcher: Add and Clear made on another thread are posted to
    /// the dispatcher with BeginInvoke, in call order, so bound views only change on their own thread.
    /// </summary>
    public class BeginInvokeOC<T> : ObservableCollection<T>
    {
        private readonly Dispatcher _dispatcher;

        public BeginInvokeOC(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        private void Run(Action change)
        {
            if (_dispatcher.CheckAccess())
                change();
            else
                _dispatcher.BeginInvoke(change);
        }

        protected override void InsertItem(int index, T item)
        {
            // An Add (index == Count) stays an append when it runs after earlier posted changes.
            bool append = index == Count;
            Run(() => base.InsertItem(append ? Count : index, item));
        }

        protected override void ClearItems()
        {
            Run(() => base.ClearItems());
        }
    }
}
