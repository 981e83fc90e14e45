/*
 * Drags the Control held in the DataContext across a Canvas by adding each drag delta to its
 * Canvas.Left and Canvas.Top. Nothing moves when the DataContext is not a Control.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace XMPPMessenger.CustomControls
{
    public class MoveThumb : Thumb
    {
        public MoveThumb()
        {
            DragDelta += new DragDeltaEventHandler(this.MoveThumb_DragDelta);
        }

        // Handler zum Bewegen
        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Control ctrl = DataContext as Control;
            if (ctrl != null)
            {
                double left = Canvas.GetLeft(ctrl);
                double top = Canvas.GetTop(ctrl);
                Canvas.SetLeft(ctrl, left + e.HorizontalChange);
                Canvas.SetTop(ctrl, top + e.VerticalChange);
            }
        }
    }
}
