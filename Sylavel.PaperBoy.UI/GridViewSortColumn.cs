using System.Windows.Controls;

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// Column of the item list that names the property its header click sorts on.
    /// </summary>
    public class GridViewSortColumn : GridViewColumn
    {
        private string _sortPropertyName;

        public string SortPropertyName
        {
            get { return _sortPropertyName; }
            set { _sortPropertyName = value; }
        }
    }
}
