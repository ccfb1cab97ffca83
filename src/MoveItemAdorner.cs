/*
 * Draws a drag outline over a tree view item: a rectangle the size of the item, with small circles
 * at its four corners. The constructor records the mouse position relative to the tree view as the
 * start point. SetOffset turns later positions into a shift from that start and asks the adorner
 * layer to redraw, so the outline follows the pointer.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

namespace SellaVia.Data.WPF
{
    internal class MoveItemAdorner : Adorner
    {
        private double mouseLeft;
        private double mouseTop;

        private double offsetX = 0;
        private double offsetY = 0;

        private TreeView treeView;

        public MoveItemAdorner(TreeView treeView, TreeViewItem adornedElement)
            : base(adornedElement)
        {
            // Start point in tree view coordinates; SetOffset's arguments must be in the same
            // space for the difference to mean movement.
            Point p = MouseUtilities.GetMousePosition(treeView);
            mouseLeft = p.X;
            mouseTop = p.Y;
            this.treeView = treeView;
        }

        public void SetOffset(double left, double top)
        {
            // Example: a start at (40,10) followed by SetOffset(55,30) draws the outline shifted
            // by (15,20).
            this.offsetX = left - this.mouseLeft;
            this.offsetY = top - this.mouseTop;
            this.UpdateLocation();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The rect starts at the adorned element's own origin with its desired size, so the
            // offset moves it relative to where the item sits.
            Rect rect = new Rect(this.AdornedElement.DesiredSize);
            rect.X += offsetX;
            rect.Y += offsetY;

            SolidColorBrush solidColorBrush = new SolidColorBrush(Colors.Transparent);

            Pen pen = new Pen(new SolidColorBrush(Colors.Black), 1);            

            double radius = 3.0;

            drawingContext.DrawEllipse(solidColorBrush, pen, rect.TopLeft, radius, radius);
            drawingContext.DrawEllipse(solidColorBrush, pen, rect.TopRight, radius, radius);
            drawingContext.DrawEllipse(solidColorBrush, pen, rect.BottomLeft, radius, radius);
            drawingContext.DrawEllipse(solidColorBrush, pen, rect.BottomRight, radius, radius);
            drawingContext.DrawRectangle(solidColorBrush, pen, rect);
        }

        //调用该方法使得数据项（数据项被控制库继承）在指定的范围内更新
        private void UpdateLocation()
        {
            // Until the adorner sits in a layer, Parent is not an AdornerLayer and the update is
            // skipped.
            AdornerLayer adornerLayer = this.Parent as AdornerLayer;
            if (adornerLayer != null)
                adornerLayer.Update(this.AdornedElement);            
        }
    }
}
