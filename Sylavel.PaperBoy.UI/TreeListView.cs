using System.Windows;
using System.Windows.Controls;

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// Tree whose rows are laid out in the columns of a grid view, under a header row whose clicks
    /// bubble as ButtonBase.Click. Its template is in Themes/Generic.xaml.
    /// </summary>
    public class TreeListView : TreeView
    {
        private readonly GridViewColumnCollection _columns = new GridViewColumnCollection();

        static TreeListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView), new FrameworkPropertyMetadata(typeof(TreeListView)));
        }

        public GridViewColumnCollection Columns
        {
            get { return _columns; }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }
    }
}
