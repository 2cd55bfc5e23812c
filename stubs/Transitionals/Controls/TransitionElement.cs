// Stand-in for Transitionals.Controls.TransitionElement (see Transition.cs).
using System.Windows;
using System.Windows.Controls;

namespace Transitionals.Controls
{
    /// <summary>
    /// Content host that plays Transition each time Content changes.
    /// </summary>
    public class TransitionElement : ContentControl
    {
        public static readonly DependencyProperty TransitionProperty =
            DependencyProperty.Register("Transition", typeof(Transition), typeof(TransitionElement), new PropertyMetadata(null));

        /// <summary>
        /// Transition played on a content change; null shows the new content at once.
        /// </summary>
        public Transition Transition
        {
            get { return (Transition)GetValue(TransitionProperty); }
            set { SetValue(TransitionProperty, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            UIElement element = newContent as UIElement;
            if (Transition != null && element != null)
            {
                Transition.Begin(element);
            }
        }
    }
}
