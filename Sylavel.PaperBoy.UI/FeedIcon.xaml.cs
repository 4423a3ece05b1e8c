/*
 * Canvas-based feed icon whose IsRefreshing dependency property starts and stops the "animation"
 * storyboard found in its resources. The static constructor registers the property with a change
 * callback, so every assignment, from code or from a binding, drives the animation.
 */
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

        protected static void OnIsRefreshingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FeedIcon icon = (FeedIcon) d;
            Storyboard story = (Storyboard) icon.FindResource("animation");
            if (story != null)
            {
                // Begin with isControllable true makes the storyboard controllable for this icon,
                // which Stop(icon) needs in order to halt it later.
                if (icon.IsRefreshing)
                    story.Begin(icon, true);
                else
                    story.Stop(icon);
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
