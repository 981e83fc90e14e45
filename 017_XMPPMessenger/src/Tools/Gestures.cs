using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace XMPPMessenger.Tools
{
    public static class Gestures
    {
        /// <summary>
        /// True when the element is held pressed (touch or mouse) for the duration; false when it
        /// is released or left before.
        /// </summary>
        public static Task<bool> TouchHold(FrameworkElement element, TimeSpan duration)
        {
            var result = new TaskCompletionSource<bool>();
            var timer = new DispatcherTimer { Interval = duration };

            void Released(object sender, EventArgs e) => Finish(false);
            void Finish(bool held)
            {
                timer.Stop();
                element.PreviewMouseUp -= Released;
                element.PreviewTouchUp -= Released;
                element.MouseLeave -= Released;
                result.TrySetResult(held);
            }

            element.PreviewMouseUp += Released;
            element.PreviewTouchUp += Released;
            element.MouseLeave += Released;
            timer.Tick += (s, e) => Finish(true);
            timer.Start();
            return result.Task;
        }
    }

    /// <summary>
    /// Shows the wait cursor until disposed.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor previous;

        public WaitCursor()
        {
            previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = previous;
        }
    }
}
