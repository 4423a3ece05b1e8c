/*
 * Carries an element container and the data item it is being prepared for. Both are fixed at
 * construction in readonly fields and exposed read-only.
 */
using System;
using System.Windows;

namespace Sylavel.PaperBoy.UI
{
    public class PrepareContainerEventArgs : EventArgs
    {
        private readonly DependencyObject _element;
        private readonly object _item;

        public PrepareContainerEventArgs(DependencyObject element, object item)
        {
            _element = element;
            _item = item;
        }

        public DependencyObject Element
        {
            get { return _element; }
        }

        public object Item
        {
            get { return _item; }
        }
    }
}
