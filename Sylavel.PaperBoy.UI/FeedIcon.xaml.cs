using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace Sylavel.PaperBoy.UI
{
    /// <summary>
    /// Summary description for FeedIcon.
    /// </summary>
    public partial class FeedIcon : Canvas
    {
        #region IsRefreshing

        public static DependencyProperty IsRefreshingProperty;

        static FeedIcon()
        {
            IsRefreshingProperty = DependencyProperty.Register("IsRefreshing", typeof(bool), typeof(FeedIcon), new PropertyMetadata(new PropertyChangedCallback(OnIsRefreshingChanged)));
        }

        /// <summary>
        /// Starts the storyboard as controllable so that Stop can halt it. FindResource throws if
        /// "animation" is missing, so the null check is never reached in that case.
        /// </summary>
        protected static void OnIsRefreshingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FeedIcon thiz = (FeedIcon) d;
            Storyboard story = (Storyboard) thiz.FindResource("animation");
            if (story != null)
            {
                if (thiz.IsRefreshing)
                    story.Begin(thiz, true);
                else
                    story.Stop(thiz);
            }
        }

        public bool IsRefreshing
        {
            get { return (bool) GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        } 

        #endregion

        #region Constructors

        public FeedIcon()
        {
            this.InitializeComponent();
        } 

        #endregion
    }
}
