/*
 * Resizes the Control held in the DataContext on a Canvas, and the thumb's own alignment decides
 * which edge it drags. Top and Left thumbs shift the Canvas position and shrink the size by the
 * same amount, so the opposite edge stays in place. Bottom and Right thumbs change only the size.
 * Centered or stretched alignments leave that axis unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace XMPPMessenger.CustomControls
{
    public class ResizeThumb : Thumb
    {
        public ResizeThumb()
        {
            this.DragDelta += new DragDeltaEventHandler(this.ResizeThumb_DragDelta);
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Control ctrl = this.DataContext as Control;

            if (ctrl != null)
            {
                double deltaVertical, deltaHorizontal;

                switch (VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        // Clamping to ActualHeight minus MinHeight stops the control shrinking
                        // below MinHeight. For example, with height 100 and minimum 40, a downward
                        // drag of 80 moves only 60.
                        deltaVertical = Math.Min(e.VerticalChange, ctrl.ActualHeight - ctrl.MinHeight);
                        Canvas.SetTop(ctrl, Canvas.GetTop(ctrl) + deltaVertical);
                        ctrl.Height -= deltaVertical;
                        break;
                    case VerticalAlignment.Bottom:
                        // Dragging the bottom edge down gives a positive VerticalChange. Negating
                        // it means the subtraction below grows the height.
                        deltaVertical = Math.Min(-e.VerticalChange, ctrl.ActualHeight - ctrl.MinHeight);
                        ctrl.Height -= deltaVertical;
                        break;
                    default:
                        break;
                }

                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        deltaHorizontal = Math.Min(e.HorizontalChange, ctrl.ActualWidth - ctrl.MinWidth);
                        Canvas.SetLeft(ctrl, Canvas.GetLeft(ctrl) + deltaHorizontal);
                        ctrl.Width -= deltaHorizontal;
                        break;
                    case HorizontalAlignment.Right:
                        deltaHorizontal = Math.Min(-e.HorizontalChange, ctrl.ActualWidth - ctrl.MinWidth);
                        ctrl.Width -= deltaHorizontal;
                        break;
                    default:
                        break;
                }
            }
            // The drag is marked handled even when the DataContext is not a Control.
            e.Handled = true;
        }
    }
}
