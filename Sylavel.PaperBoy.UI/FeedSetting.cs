using System;
using System.Windows.Controls;

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// What the window keeps for one feed path: the reading mode and zoom of the reader, and
    /// whether the folder is expanded in the tree.
    /// </summary>
    [Serializable]
    public class FeedSetting
    {
        private FlowDocumentReaderViewingMode _viewingMode = FlowDocumentReaderViewingMode.Page;
        private double _zoom = 100.0;
        private bool _isExpanded;

        public FlowDocumentReaderViewingMode ViewingMode
        {
            get { return _viewingMode; }
            set { _viewingMode = value; }
        }

        public double Zoom
        {
            get { return _zoom; }
            set { _zoom = value; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; }
        }
    }
}
