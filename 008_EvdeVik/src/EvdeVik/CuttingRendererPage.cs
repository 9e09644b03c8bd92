/*
 * Draws cut geometry as black outlines on a canvas and lets the mouse wheel zoom it. The
 * constructor walks objects, then polygons, then sub-polygons, turning each sub-polygon into one
 * closed Path. Zoom works on the ScaleTransform placed in the canvas's TransformGroup at the end
 * of the constructor, which the wheel handler later replaces.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Color = System.Windows.Media.Color;

namespace EvdeVik
{
    /// <summary>
    /// Interaction logic for CuttingRendererPage.xaml
    /// </summary>
    public partial class CuttingRendererPage : Page
    {
        public CuttingRendererPage(NativeCuttingNest.CutObjects cutObjects)
        {
            InitializeComponent();

            // Each sub-polygon becomes its own Path, so the canvas holds one child per sub-polygon
            // across all objects.
            foreach (NativeCuttingNest.CutObject cut_object in cutObjects)
            {
                foreach (NativeCuttingNest.CutPolygon cut_polygon in cut_object)
                {
                    foreach (NativeCuttingNest.CutSubPolygon cut_sub_polygon in cut_polygon)
                    {
                        System.Windows.Shapes.Path CutPath = new System.Windows.Shapes.Path();
                        CutPath.Stroke = Brushes.Black;
                        CutPath.StrokeThickness = 1;

                        StreamGeometry _geometry = new StreamGeometry();
                        _geometry.FillRule = FillRule.EvenOdd;

                            using (StreamGeometryContext ctx = _geometry.Open())
                            {
                                // Starts the figure at the first point, scaled by 10. For example,
                                // (2.5, 4) is drawn at (25, 40). The figure is closed, so the last
                                // point joins back to the first without repeating it.
                                ctx.BeginFigure(new System.Windows.Point(cut_sub_polygon[0].GetX() * 10, cut_sub_polygon[0].GetY() * 10), true, true);

                                for (int i = 1; i < cut_sub_polygon.Count; ++i)
                                {
                                    // Each remaining point adds a stroked straight segment with
                                    // the same factor of 10.
                                    ctx.LineTo(new System.Windows.Point(cut_sub_polygon[i].GetX() * 10, cut_sub_polygon[i].GetY() * 10), true, false);
                                }
                            }
                        // Freezing makes the geometry read-only once built, which WPF can then
                        // render without tracking changes.
                        _geometry.Freeze();
                        CutPath.Data = _geometry;

                        myCanvas.Children.Add(CutPath);
                    }
                }
            }

            myCanvas.MouseWheel += myCanvas_MouseWheel;

            // Starting scale of 1; the wheel handler looks for this ScaleTransform inside the
            // group.
            TransformGroup myTransformGroup = new TransformGroup();
            myTransformGroup.Children.Add(new ScaleTransform(1, 1));
            myCanvas.RenderTransform = myTransformGroup;
        }

        /// <summary>
        /// Replaces each ScaleTransform in the group with a new one: wheel up doubles both axes and
        /// wheel down halves them. Trace: 1 goes to 2 then 4 going up, and 4 goes back to 2 going
        /// down. A Delta of 0 counts as down. The scale centre stays at the canvas origin.
        /// </summary>
        void myCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            TransformGroup t = myCanvas.RenderTransform as TransformGroup;
            for(int i=0;i<t.Children.Count;i++)
            {
                Transform tr = t.Children [ i ];
                if(  tr is ScaleTransform )
                {
                    ScaleTransform scale = (ScaleTransform)tr;

                    if (e.Delta > 0)
                    {
                        scale = new ScaleTransform(scale.ScaleX * 2, scale.ScaleY * 2);
                    }
                    else
                    {
                        scale = new ScaleTransform(scale.ScaleX / 2, scale.ScaleY / 2);
                    }
                    t.Children[i] = scale;
                }
            }
        }
    }
}
