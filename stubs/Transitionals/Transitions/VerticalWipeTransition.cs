// Stand-in for Transitionals.Transitions.VerticalWipeTransition (see Transition.cs).
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Transitionals.Transitions
{
    /// <summary>
    /// Wipes the new content in from top to bottom: an opacity mask whose edge moves down.
    /// </summary>
    public class VerticalWipeTransition : Transition
    {
        protected internal override void Begin(UIElement newContent)
        {
            // Two stops at the same offset make a hard edge: visible above, transparent below.
            GradientStop shown = new GradientStop(Colors.Black, 0);
            GradientStop hidden = new GradientStop(Colors.Transparent, 0);
            LinearGradientBrush mask = new LinearGradientBrush(new GradientStopCollection { shown, hidden }, new Point(0, 0), new Point(0, 1));
            newContent.OpacityMask = mask;

            DoubleAnimation wipe = new DoubleAnimation(0, 1, new Duration(Duration));
            wipe.Completed += (s, e) => newContent.OpacityMask = null;
            shown.BeginAnimation(GradientStop.OffsetProperty, wipe);
            hidden.BeginAnimation(GradientStop.OffsetProperty, wipe);
        }
    }
}
