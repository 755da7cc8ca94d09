/*
 * Lets the user zoom one child element with the mouse wheel, pan it by dragging with the left
 * button, and restore the unzoomed view with a right click. Setting Child installs a new
 * scale-then-translate transform group on the element and hooks the mouse handlers to the border
 * itself. The handlers then find those two transforms by type inside the child's RenderTransform.
 * Zooming keeps the point under the cursor fixed and clamps the offset so the scaled child still
 * covers its own layout rectangle. A left press records the cursor and offset that each later move
 * measures from, while the child holds mouse capture.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DeltaViewer.View
{
    /// <summary>
    /// Frame which allows drastic zoom and movement of one object
    /// </summary>
    public class ZoomableBorder : Border
    { 
        /// <summary>
        /// Element the handlers transform; Initialize stores it, and the Child setter calls
        /// Initialize for each new non-null value.
        /// </summary>
        private UIElement child = null;
        /// <summary>
        /// Translate offset at the moment the left button went down; each drag move adds the cursor
        /// movement to it.
        /// </summary>
        private Point origin;
        /// <summary>
        /// Cursor position relative to the border at left button down, the reference point for
        /// every drag delta.
        /// </summary>
        private Point start;

        /// <summary>
        /// The casts throw if RenderTransform is not a TransformGroup, and First throws if the
        /// group has no TranslateTransform, so this relies on the group Initialize installs.
        /// </summary>
        private TranslateTransform GetTranslateTransform(UIElement element)
        {
            return (TranslateTransform)((TransformGroup)element.RenderTransform)
              .Children.First(tr => tr is TranslateTransform);
        }

        /// <summary>
        /// Same lookup as above for the ScaleTransform, with the same requirement on the group
        /// Initialize installs.
        /// </summary>
        private ScaleTransform GetScaleTransform(UIElement element)
        {
            return (ScaleTransform)((TransformGroup)element.RenderTransform)
              .Children.First(tr => tr is ScaleTransform);
        }

        public override UIElement Child
        {
            get 
            { 
                return base.Child;
            }
            set
            {
                // Reassigning the element already shown skips Initialize, so its current zoom and
                // pan are kept; a new element is set up before base.Child receives it.
                if (value != null && value != this.Child)
                {
                    this.Initialize(value);
                }
                base.Child = value;
            }
        }

        /// <summary>
        /// The mouse handlers are taken off before they are subscribed, so however many children
        /// the border is given, each runs once per event.
        /// </summary>
        public void Initialize(UIElement element)
        {
            child = element;
            if (child != null)
            {
                // The scale is added before the translate, so the child is scaled first and then
                // shifted by the offset in screen pixels; the wheel and drag arithmetic depends on
                // this order.
                TransformGroup group = new TransformGroup();
                ScaleTransform st = new ScaleTransform();
                group.Children.Add(st);
                TranslateTransform tt = new TranslateTransform();
                group.Children.Add(tt);
                child.RenderTransform = group;
                // Scaling about the top-left corner is what the clamp bounds 0 and (1 - scale) *
                // size assume.
                child.RenderTransformOrigin = new Point(0.0, 0.0);
                this.MouseWheel -= child_MouseWheel;
                this.MouseWheel += child_MouseWheel;
                this.MouseLeftButtonDown -= child_MouseLeftButtonDown;
                this.MouseLeftButtonDown += child_MouseLeftButtonDown;
                this.MouseLeftButtonUp -= child_MouseLeftButtonUp;
                this.MouseLeftButtonUp += child_MouseLeftButtonUp;
                this.MouseMove -= child_MouseMove;
                this.MouseMove += child_MouseMove;
                // The Preview (tunneling) event reaches the border before the child sees the right
                // button press.
                this.PreviewMouseRightButtonDown -= child_PreviewMouseRightButtonDown;
                this.PreviewMouseRightButtonDown += child_PreviewMouseRightButtonDown;
            }
        }

        /// <summary>
        /// Returns to scale 1 and offset 0; does nothing before a child has been set up.
        /// </summary>
        public void Reset()
        {
            if (child != null)
            {
                // reset zoom
                var st = GetScaleTransform(child);
                st.ScaleX = 1.0;
                st.ScaleY = 1.0;

                // reset pan
                var tt = GetTranslateTransform(child);
                tt.X = 0.0;
                tt.Y = 0.0;
            }
        }

        private void child_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only a FrameworkElement has ActualWidth and ActualHeight for the clamp, so other
            // children are not zoomed.
            var imageView = (child as FrameworkElement);
            if (child == null || imageView == null)
            {
                return;
            }
            var st = GetScaleTransform(child);
            var tt = GetTranslateTransform(child);

            // Each wheel event changes the scale by 10% of its current value, whatever the size of
            // Delta.
            double zoom = e.Delta > 0 ? .1 : -.1;
            double scale = 1 + zoom;
            // The position is in the child's own unscaled coordinates p; keeping it under the
            // cursor needs the offset to move by -p * oldScale * zoom. For example, at scale 2
            // with p.X = 100 and zooming in, tt.X moves by -20, while the new scale 2.2 pushes
            // that point 20 pixels right, so its screen position is unchanged.
            Point relative = e.GetPosition(child);
            relative.X *= -st.ScaleX * zoom;
            relative.Y *= -st.ScaleY * zoom;

            st.ScaleX *= scale;
            st.ScaleY *= scale;

            tt.X += relative.X;
            tt.Y += relative.Y;

            var w = imageView.ActualWidth;
            var h = imageView.ActualHeight;

            // The left and top edges may not move past 0, and the right and bottom edges may not
            // come inside the layout size. For example, at scale 2 and width 300, tt.X stays
            // between -300 and 0.
            tt.X = Math.Min(tt.X, 0.0);
            tt.X = Math.Max(tt.X, (1.0 - st.ScaleX) * w);
            tt.Y = Math.Min(tt.Y, 0.0);
            tt.Y = Math.Max(tt.Y, (1.0 - st.ScaleY) * h);

            // Zooming out to scale 1 or below snaps back to the identity, so the child is never
            // shown smaller than its layout size.
            if (st.ScaleX <= 1.0 || st.ScaleY <= 1.0)
            {
                st.ScaleX = st.ScaleY = 1.0;
                tt.X = tt.Y = 0.0;
                return;
            }
        }

        private void child_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (child != null)
            {
            var tt = GetTranslateTransform(child);
            // Positions are taken relative to the border, not the child, so they do not shift as
            // the child is transformed.
            start = e.GetPosition(this);
			origin = new Point(tt.X, tt.Y);
                this.Cursor = Cursors.Hand;
                // Capture keeps move events arriving while the cursor is outside, and
                // IsMouseCaptured is the flag MouseMove checks to know a drag is in progress.
                child.CaptureMouse();
            }
        }

        private void child_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (child != null)
            {
            // Releasing capture ends the drag, since MouseMove pans only while the child holds
            // capture.
            child.ReleaseMouseCapture();
            this.Cursor = Cursors.Arrow;
            }
        }

        private void child_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Reset();
        }

        private void child_MouseMove(object sender, MouseEventArgs e)
        {
            var imageView = (child as FrameworkElement);
            if (child == null || imageView == null)
            {
                return;
            }

            if (child.IsMouseCaptured)
            {
                var st = GetScaleTransform(child);
                var tt = GetTranslateTransform(child);
                // Proposed offset is the offset at press plus the cursor movement since press.
                Vector v = e.GetPosition(this) - start;
                Point position = origin + v;

                var w = imageView.ActualWidth;
                var h = imageView.ActualHeight;

                // An axis is updated only if moving right still leaves the offset below 0, or
                // moving left still leaves it above (1 - scale) * width. A move that would cross a
                // bound leaves that axis at its last accepted value. For example, with width 300
                // at scale 2 and origin.X -100, dragging right by 150 proposes 50, which is
                // rejected. At scale 1 both bounds are 0, so nothing pans.
                if ((v.X > 0.0 && position.X < 0) || (v.X < 0.0 && position.X > (1.0-st.ScaleX) * w))
                {
                    tt.X = position.X;
                }
                if ((v.Y > 0.0 && position.Y < 0) || (v.Y < 0.0 && position.Y > (1.0 - st.ScaleY) * h))
                {
                tt.Y = position.Y;
            }
        }
        }
    }
}
