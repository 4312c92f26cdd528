using System.Windows;
using System.Windows.Controls;

namespace STUIViews
{
    public static class AnimationHelper
    {
        /// <summary>
        /// Puts the view into the container (the transition is not animated).
        /// </summary>
        public static void ChangeView(ContentControl container, FrameworkElement view, bool animate = false, TransitionChoose transition = TransitionChoose.Left)
        {
            container.Content = view;
        }

        public enum TransitionChoose
        {
            Left,
            BackRight,
            BreakIn,
        }
    }
}
