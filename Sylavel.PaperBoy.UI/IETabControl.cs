#region Using directives

using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Documents;

#endregion

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// Controllo di tabulazioni per poter navigare tra i tab. Utilizzato per interrogare se il tab è gia aperto per simpostare i
    /// collegamenti come degli IETabItem
    /// </summary>
    public class IETabControl : TabControl
    {
        public const string BlankTarget = "_blank";

        static IETabControl()
        {
            EventManager.RegisterClassHandler(typeof(IETabControl), Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(OnIETabControlRequestNavigate));
        }

        /// <summary>
        /// Climbs the logical parents of the hyperlink up to the nearest IETabControl; the link
        /// stays unhandled if none is found.
        /// </summary>
        private static void OnIETabControlRequestNavigate(object s, RequestNavigateEventArgs e)
        {
            // Ricerco il TabControl
            Hyperlink link = (Hyperlink)e.Source;
            DependencyObject parent = link;
            while (parent != null)
            {
                if (parent is FrameworkContentElement)
                    parent = ((FrameworkContentElement)parent).Parent;
                else if (parent is FrameworkElement)
                    parent = ((FrameworkElement)parent).Parent;
                else
                    parent = null;
                // The test follows the step up, so the link itself is never tested.
                if (parent is IETabControl)
                {
                    ((IETabControl)parent).Navigate(e.Uri, e.Target);
                    return;
                }
            }
        }

        // Naviga
        public void Navigate(Uri uri, string target)
        {
            IETabItem item = null;
            // With one tab or none, or on "_blank", a new tab is always opened.
            if (Items.Count <= 1 || target == BlankTarget)
                // Non ci sono tab ancora o è richiesto un nuovo tab, lo creo
                item = CreateNewItem(target);
            else
            {
                // Ricerco se c'è già
                foreach (TabItem itemTmp in Items)
                {
                   // Ordinal match on target name reuses the tab with that target; the first match
                   // wins.
                   if (itemTmp is IETabItem && string.CompareOrdinal(((IETabItem)itemTmp).Target, target) == 0)
                   {
                       item = (IETabItem)itemTmp;
                       break;
                   }
                }
                if (item == null)
                    item = CreateNewItem(target);
            }

            // Navigo sul frame
            item.Navigate(uri);
        }

        private IETabItem CreateNewItem(string target)
        {
            // The new tab selects itself in its constructor.
            IETabItem item = new IETabItem(target);
            item.BeginInit();
            item.EndInit();
            Items.Add(item);
            return item;
        }
    }
}
