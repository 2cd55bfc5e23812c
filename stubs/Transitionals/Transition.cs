// Stand-in for the Transitionals library (WPF content transitions), which no package registry
// here serves. It keeps only what the app uses: TransitionElement (a content host) and
// VerticalWipeTransition. New content shows at once and, with a transition set, is wiped in from
// top to bottom; the old content is not kept on screen during the wipe, and no other
// transitions exist.
using System;
using System.Windows;

namespace Transitionals
{
    /// <summary>
    /// Base of the transitions that TransitionElement plays when its content changes.
    /// </summary>
    public abstract class Transition : DependencyObject
    {
        /// <summary>
        /// Length of the transition.
        /// </summary>
        public TimeSpan Duration { get; set; } = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Plays the transition on the content just shown.
        /// </summary>
        protected internal abstract void Begin(UIElement newContent);
    }
}
