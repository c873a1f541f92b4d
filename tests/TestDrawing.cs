/*
 * Every helper converts model coordinates to form pixels with ModelToFormPoint at the moment it is
 * called, so the pixels it sends depend on the Drawing's current view and size.
 */
using System.Drawing;
using System.Windows.Forms;
using Bamboo;

namespace Cherry.Tests
{
    /// <summary>
    /// A Drawing driven through its own mouse and key handlers, in model coordinates.
    /// </summary>
    class TestDrawing : Drawing
    {
        public TestDrawing()
        {
            Size = new Size(400, 300);
        }
        MouseEventArgs Args(double x, double y, MouseButtons b = MouseButtons.None, int clicks = 1, int delta = 0)
        {
            Point p = ModelToFormPoint(new Point2D(x, y));
            return new MouseEventArgs(b, clicks, p.X, p.Y, delta);
        }
        public void Move(double x, double y)
        {
            OnMouseMove(Args(x, y));
        }
        public void Click(double x, double y, MouseButtons b = MouseButtons.Left)
        {
            // The pointer is moved first, so the press arrives where the Drawing already sees the
            // mouse.
            Move(x, y);
            OnMouseDown(Args(x, y, b));
            OnMouseUp(Args(x, y, b));
        }
        public void RightClick()
        {
            // MousePoint is the last pointer position the Drawing recorded, so the right click
            // lands where the previous Move or Click left it.
            Click(MousePoint.X, MousePoint.Y, MouseButtons.Right);
        }
        public void DoubleClick(double x, double y)
        {
            Click(x, y);
            // One full click is sent before the double-click event, and the double-click carries a
            // count of 2.
            OnMouseDoubleClick(Args(x, y, MouseButtons.Left, 2));
        }
        public void Wheel(double x, double y, int delta)
        {
            OnMouseWheel(Args(x, y, MouseButtons.None, 0, delta));
        }
        public void Type(string s)
        {
            // The trailing "\r" ends the typed entry the way the Enter key would.
            foreach (char c in s + "\r")
                OnKeyPress(new KeyPressEventArgs(c));
        }
        /// <summary>
        /// The entity under a model point, left unselected.
        /// </summary>
        public Entity At(double x, double y)
        {
            Point p = ModelToFormPoint(new Point2D(x, y));
            Entity e = AloneSelect(p.X, p.Y, false, false);
            Selections = null;
            return e;
        }
    }
}
