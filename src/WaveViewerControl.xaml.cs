/*
 * Draws signals as waveforms into two WPF grids. Each signal gets one row in the wave grid,
 * holding a green step path, and a matching row in the names grid, holding its label. SignalDraw
 * keeps the target grids, the marker position and the slot width in static fields, so the
 * control's click handler moves a red time marker across the grids of the most recently built
 * SignalDraw. A caller builds SignalDraw with the signal table and both grids, then calls Draw.
 * Draw clears both grids and adds rows in the signal dictionary's enumeration order, and DrawBar
 * then uses the wave grid's row count.
 */
namespace ZalnoRia.CPROVER_Plugin {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Collections.Generic;

    /// <summary>
    /// Interaction logic for WaveViewerControl.xaml
    /// </summary>
    public partial class WaveViewerControl : UserControl {

        public WaveViewerControl() {
            InitializeComponent();

        }

        /// <summary>
        /// Moves the marker 30 pixels to the right on each click and redraws it on every row of the
        /// wave grid; start is static, so the shift accumulates across clicks.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e) {
            SignalDraw.start += 30;
            SignalDraw.DrawBar(ref SignalDraw.my_grid, SignalDraw.start);
        }

        /// <summary>
        /// Keeps the name column aligned with the waves by making the name scroller follow the
        /// signal scroller's vertical offset, which lines up because both grids use 80-pixel rows
        /// in the same order.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            SignalNameScroll.ScrollToVerticalOffset(ScrollSignal.VerticalOffset);
           
        }

    }


    class SignalDraw {
        public static Grid my_grid = new Grid();
        public static Grid SignalNames = new Grid();

        private static System.Windows.Shapes.Path bar = null;

        public static int start = 30;

        Dictionary<String, Signal> signals;
        /// <summary>
        /// Static, so it holds the value set by the latest init and is shared by all instances.
        /// </summary>
        public static int time_slot_width; //number of pixel between 2 time slots
        int draw_area_width;
        int draw_area_height;
        int start_point_x;
        int start_point_y;
        int nb_time_slots;
        int margin_x = 10;
        int margin_y = 10;
        int wave_height = 20;
                
        int signal_counter = 0;
        HashSet<string> expended = new HashSet<string>();



        /// <summary>
        /// Overwrites the static grids with the given ones, so DrawBar and the control's click
        /// handler act on the grids of the most recently constructed instance.
        /// </summary>
        public SignalDraw(Dictionary<String, Signal> lsig, ref Grid grid, ref Grid SigNames, int nb_time_sl) {
            signals = lsig;
            my_grid = grid;
            SignalNames = SigNames;
            nb_time_slots = nb_time_sl;
            signal_counter = 0;
        }

        private void init() {
            SignalNames.Children.Clear();
            SignalNames.RowDefinitions.Clear() ;

            my_grid.Children.Clear();
            my_grid.RowDefinitions.Clear();
            signal_counter = 0;
            start_point_x = margin_x;
            start_point_y = margin_y;
            // The usable width excludes margin_x on both sides, e.g. a 620-pixel grid gives 600.
            draw_area_width = (int)(my_grid.Width - 2 * margin_x);
            draw_area_height = (int)(my_grid.Height - 2 * margin_y);

            // Zero slots gives a zero slot width instead of dividing by zero, so every point then
            // lands at x = 0.
            if (nb_time_slots == 0)
                time_slot_width = 0;
            else
            {
                // Integer division truncates: 600 pixels over 7 slots gives 85, leaving 5 pixels
                // unused at the right.
                time_slot_width = draw_area_width / nb_time_slots;
            }
        }

        /// <summary>
        /// Builds a step trace: for each entry it first adds a point at the new x and the previous
        /// level (the vertical edge), then a point at the new level. Value 1 maps to y 0 and value
        /// 0 to y 20, plus offset. E.g. values {0:0, 3:1}, last_value 1, 5 slots of 10 px and
        /// offset 40 give (0,60), (30,60), (30,40), (50,40), (50,40). Points follow the
        /// dictionary's enumeration order, not sorted keys.
        /// </summary>
        private List<Point> GenerateSignalPath(String signal, int offset) {
            Signal sig = signals[signal];
            Dictionary<int, int> waveValue = sig.values;
            // This writes into the signal's own values dictionary, so the extra entry stays there
            // after drawing.
            waveValue[nb_time_slots] = sig.last_value; // add a last time slot for horizontal line at the end

            int tempvalue = -1;
            int x;
            int y;
            List<Point> points = new List<Point>();
            foreach (KeyValuePair<int, int> z in waveValue) {

                x = z.Key * time_slot_width;
                if (tempvalue != -1) {
                    points.Add(new Point(x, tempvalue + offset));
                }
                y = (1 - z.Value) * wave_height; //Y
                tempvalue = y;
                points.Add(new Point(x, y + offset));
            }
            return points;
        }

        /// <summary>
        /// Adds the path to the wave grid and the name label to the names grid, each in a new
        /// 80-pixel row at index signal_counter, then advances the counter so the next signal takes
        /// the next row in both grids.
        /// </summary>
        private void Draw(String signal_id, int offset) {

            List<Point> pts = GenerateSignalPath(signal_id, offset);

            // A signal with no points gets no row in either grid, so the two grids' rows still
            // match.
            if (pts.Count == 0)
                return;

            PathFigure figure = new PathFigure();
            figure.StartPoint = pts[0];
            // The first point is already the figure's start point, so it is dropped before the
            // remaining points are added as line segments.
            pts.Remove(pts[0]);
            foreach (Point p in pts) {
                figure.Segments.Add(new LineSegment(p, true)); 
            } //for the rest of the point																   
            PathGeometry geo = new PathGeometry(); 
            geo.Figures.Add(figure);

            Path myPath = new Path();
            myPath.Stroke = Brushes.LimeGreen;
            myPath.StrokeThickness = 1;
            myPath.Data = geo;
            myPath.ToolTip = signal_id;



            Label Name_of_the_signal = new Label();

            TextBlock block = new TextBlock();
            block.Text = signal_id;
            Name_of_the_signal.Content = block;

            block.Foreground = new SolidColorBrush(Colors.LimeGreen);
            
            Name_of_the_signal.Height = 40;

            RowDefinition SignalrowDef = new RowDefinition();

            SignalrowDef.Height = new System.Windows.GridLength(80);

            SignalNames.RowDefinitions.Add(SignalrowDef);

            SignalNames.Children.Add(Name_of_the_signal);
            Grid.SetColumn(Name_of_the_signal, 0);
            Grid.SetRow(Name_of_the_signal, signal_counter);

            

            RowDefinition rowDef = new RowDefinition();

            rowDef.Height = new System.Windows.GridLength(80);

            my_grid.RowDefinitions.Add(rowDef);


            Image image = PathToImage(geo);

            my_grid.Children.Add(myPath);
            

            Grid.SetColumn(myPath, 0);
            Grid.SetRow(myPath, signal_counter);
            
            signal_counter++;
        }

        /// <summary>
        /// Renders the geometry as a DrawingImage with a transparent fill and a 0.5-pixel LimeGreen
        /// outline; freezing makes the brushes, pen and drawing immutable.
        /// </summary>
        public static Image PathToImage(PathGeometry PG)
        {
            SolidColorBrush myBlueBrush = new SolidColorBrush(Colors.Transparent);
            myBlueBrush.Freeze();

            SolidColorBrush myBlackBrush = new SolidColorBrush(Colors.LimeGreen);
            myBlackBrush.Freeze();
            // Create a Pen that uses the black brush
            Pen myBlackPen = new Pen(myBlackBrush, 0.5);
            myBlackPen.Freeze();
            GeometryDrawing _geometryDrawing
             = new GeometryDrawing(myBlueBrush, myBlackPen, PG);
            _geometryDrawing.Freeze();
            DrawingImage _drawingImage = 
              new DrawingImage(_geometryDrawing);
            _drawingImage.Freeze();
            Image img = new Image();
            img.Source = _drawingImage;
            return img;
        }

        /// <summary>
        /// Draws one red vertical line at x over the grid height and removes the line kept in bar
        /// from the previous call, so only the latest line from this method stays on the grid.
        /// </summary>
        public static void DrawBar2(ref Grid g, int x) {

            PathFigure figure = new PathFigure();
            Point start_pt = new Point(x, 0);
            Point end_pt = new Point(x, g.Height);

            figure.StartPoint = start_pt;
            figure.Segments.Add(new LineSegment(end_pt, true));

            var geo = new PathGeometry();
            geo.Figures.Add(figure);

            Path myPath = new Path();
            myPath.Stroke = Brushes.Red;
            myPath.StrokeThickness = 1;
            myPath.Data = geo;

            if (bar != null) {
                g.Children.Remove(bar);
            }

            bar = myPath;
            g.Children.Add(myPath);

        }

        /// <summary>
        /// Tracks the marker lines added by DrawBar so the next call can remove them from the grid.
        /// </summary>
        static HashSet<Path> Bar = new HashSet<Path>();

        /// <summary>
        /// Removes the previous call's marker lines, then adds one red vertical line at x in each
        /// row so the marker crosses all signal rows; a grid with no rows ends up with no marker.
        /// </summary>
        public static void DrawBar(ref Grid g, int x) {


            if (g == null)
                return;

            foreach (var p in Bar)
                g.Children.Remove(p);

            Bar.Clear();

            int nb_rows = g.RowDefinitions.Count;

            for (int i = 0; i < nb_rows; i++)
            {
                PathFigure figure = new PathFigure();
                Point start_pt = new Point(x, 0);
                Point end_pt = new Point(x, g.Height);

                figure.StartPoint = start_pt;
                figure.Segments.Add(new LineSegment(end_pt, true));

                var geo = new PathGeometry();
                geo.Figures.Add(figure);

                Path myPath = new Path();
                myPath.Stroke = Brushes.Red;
                myPath.StrokeThickness = 1;
                myPath.Data = geo;

                Bar.Add(myPath);
                g.Children.Add(myPath);
                Grid.SetColumn(myPath, 0);
                Grid.SetRow(myPath, i);
            }




        }

        /// <summary>
        /// Runs init first, so repeated calls redraw from scratch. Every signal uses the same
        /// offset of 40 because each one sits in its own row.
        /// </summary>
        public void Draw() {

            init();
            int offset = 40;
            foreach (KeyValuePair<String, Signal> sig in signals) {
                Draw(sig.Key, offset);
            }

        }
    }


}
