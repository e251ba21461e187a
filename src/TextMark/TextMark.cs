/*
 * Underlines the source lines that hold claims in the active editor view and lets the user act on
 * them. On every layout change the adornments are cleared, claims of the active document are read
 * from MyDataBase.FileNameToClaims into LineToClaims, and each visible line whose 1-based number
 * has a claim gets a green underline image. The image's tooltip lists those claims.
 * Double-clicking the image sends each claim to verification, and the shared context menu shows
 * their error traces. LineToClaims is rebuilt on each layout change and read by the tooltip and
 * both click handlers, so they act on the file seen at the last relayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Adornments;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Text;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.VisualStudio.Text.Formatting;
using System.Windows;
using ZalnoRia.CPROVER_Plugin;

namespace TextMark
{
    /// <summary>
    /// An image that carries the 1-based editor line it underlines, so the click handlers can find
    /// that line's claims in LineToClaims.
    /// </summary>
    public class MyImage : Image
    {
        public int line_num = 0;
    }

    /// <summary>
    /// Underlines the source lines that hold claims in the editor window
    /// </summary>
    public class TextMark
    {
        #region Private Members

        /// <summary>
        /// One menu is attached to every underline image. WhenShowErrorTrace tells which image it
        /// was opened on through PlacementTarget.
        /// </summary>
        ContextMenu MyContextMenu1 = new ContextMenu();

        /// <summary>
        /// Claims of the current file indexed by their line
        /// </summary>
        Dictionary<int, HashSet<Claim>> LineToClaims = new Dictionary<int ,HashSet<Claim> >();

        /// <summary>
        /// Rebuilds LineToClaims from scratch for the given file. Clearing first keeps lines of a
        /// previously shown file from surviving a switch. A file with no entry in the database
        /// leaves the map empty, so nothing is drawn or clickable.
        /// </summary>
        void AssociateClaimsWithLines(string current_file)
        {
           LineToClaims.Clear();
            if (MyDataBase.FileNameToClaims.ContainsKey(current_file))
            {
                HashSet<Claim> st = new HashSet<Claim>();
                // The indexer returns the database's own set, so the map's entries refer to the
                // same Claim objects.
                st = MyDataBase.FileNameToClaims[current_file];
                foreach (Claim i in st)
	            {
                    // Claims sharing a line go into one set. A claim equal to one already there is
                    // not stored twice.
                    if (LineToClaims.ContainsKey( i.Line))
                        LineToClaims[i.Line].Add(i);
                    else
                    {
                        LineToClaims[i.Line] = new HashSet<Claim>();
                        LineToClaims[i.Line].Add(i);
                    }
	            }
            }
        }

        /// <summary>
        /// Joins the claims of a line as "Category: Statement", one per line, for the tooltip. For
        /// example, two claims give "A: x\nB: y". A line with no claims gives the empty string. The
        /// order follows the set's enumeration.
        /// </summary>
        private string GetDescriptionsOfClaimsAtLine(int line)
        {
            string descriptions = "";
            if (!LineToClaims.ContainsKey(line))
                return descriptions;
            foreach (Claim claim in LineToClaims[line])
            {
                // The separator goes only between entries, so the text has no leading or trailing
                // line break.
                if (descriptions != "")
                    descriptions += "\n";
                descriptions = descriptions + claim.Category + ": " + claim.Statement;
            }
            return descriptions;
        }

        /// <summary>
        /// The layer that the underlines are added to
        /// </summary>
        private IAdornmentLayer _layer;

        /// <summary>
        /// Text view where the adornment is created
        /// </summary>
        private IWpfTextView _view;

        /// <summary>
        /// Transparent fill and a green 0.5-wide pen, used for the visible underline.
        /// </summary>
        private Brush _brush;
        private Pen _pen;

        /// <summary>
        /// A fully transparent fill and pen for the rectangle around the text. It enlarges the
        /// drawing's bounds to the whole text area, so the image covers the text and not only the
        /// underline.
        /// </summary>
        private Brush _brush2;
        private Pen _pen2;

        #endregion

        #region Constructor

        /// <summary>
        /// Prepares the context menu, brushes and pens, and attaches an event handler to the layout changed
        /// event that marks the claim lines of the TextView via the adornment layer
        /// </summary>
        /// <param name="view">The <see cref="IWpfTextView"/> upon which the adornment should be placed</param>
        public TextMark(IWpfTextView view)
        {
            _view = view;
            // The adornment layer is looked up by name, so it must match a layer defined with that
            // name.
            _layer = view.GetAdornmentLayer("TextMark");

            {
                MenuItem mi1 = new MenuItem();
                mi1.Header = "Show error trace";
                mi1.Click += new RoutedEventHandler(WhenShowErrorTrace);
                MyContextMenu1.Items.Add(mi1);
            }

            // Each relayout redraws all marks, which also covers scrolling and edits.
            _view.LayoutChanged += OnLayoutChanged;

            SolidColorBrush brush = new SolidColorBrush(Colors.Transparent);
            // Freezing makes the brushes and pens immutable, so one instance can be shared by
            // every drawing built later.
            brush.Freeze();

            SolidColorBrush penBrush = new SolidColorBrush(Colors.Green);
            penBrush.Freeze();
            Pen pen = new Pen(penBrush, 0.5);
            pen.Freeze();
            _brush = brush;
            _pen = pen;

            SolidColorBrush brush2 = new SolidColorBrush(Colors.Transparent);
            brush2.Freeze();

            SolidColorBrush penBrush2 = new SolidColorBrush(Colors.Transparent);
            penBrush2.Freeze();
            Pen pen2 = new Pen(penBrush2, 0.5);
            pen2.Freeze();
            _brush2 = brush2;
            _pen2 = pen2;
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Event handler for layout change.  For every line in the view that holds a claim, add an adornment
        /// </summary>
        /// <param name="sender">Object that sends the event</param>
        /// <param name="e">TextViewLayoutChangedEvent</param>
        private void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
        {
            // Old marks are removed first so redraws do not pile up duplicates.
            _layer.RemoveAllAdornments();

            // When there is no active document name, the loop returns on its first line, leaving
            // the view with no marks.
            string current_file = InterfaceToVS.GetActiveDocumentName();
            AssociateClaimsWithLines(current_file);


            foreach (IWpfTextViewLine line in _view.TextViewLines.WpfTextViewLines)
            {
                int line_number = _view.TextSnapshot.GetLineNumberFromPosition( line.Start);

                if (current_file == "")
                    return;
                // Collects the claim lines of the file. When the file has no entry, the set is
                // empty and the line is skipped.
                SortedSet<int> lines = new SortedSet<int>();
                if (MyDataBase.FileNameToClaims.ContainsKey(current_file))
                {
                    HashSet<Claim> st = new HashSet<Claim>();
                    st = MyDataBase.FileNameToClaims[current_file];
                    foreach (Claim i in st)
                    {
                        lines.Add(i.Line);
                    }
                }
                if (!lines.Contains(line_number + 1))
                    continue;


                // Passes the 1-based number, which the image stores for lookups in LineToClaims.
                CreateVisuals(line, line_number + 1);
                
            }
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// For each line that appears in the actual view window (not scrolled offscreen etc.), add the adornment
        /// </summary>
        /// <param name="line">The line being examined</param>
        private void CreateVisuals(IWpfTextViewLine line, int line_num)
        {
            // Starts the underline at the first character that is not a space or tab. For "    x =
            // 1;" start moves forward 4 positions. On an all-blank line start stays at the line
            // start.
            IWpfTextViewLineCollection textViewLines = _view.TextViewLines;

            int start = (int)line.Start;
            int end = (int)line.End;
            for (int k = start; k < end; k++)
            {
                if (_view.TextSnapshot[k] != ' ' && _view.TextSnapshot[k] != '\t')
                {
                    start = k;
                    break;
                }
            }

            var span = new SnapshotSpan(_view.TextSnapshot, Span.FromBounds(start, end));
            
            // When no marker geometry can be built for the span, nothing is drawn for this line.
            var geometry = textViewLines.GetMarkerGeometry(span);


            if (geometry != null)
            {
                var geometry1 = new LineGeometry();
                var geometry2 = new LineGeometry();
                double h = textViewLines.GetMarkerGeometry(span).Bounds.Height;
                geometry1.StartPoint = geometry.Bounds.TopRight;
                geometry1.EndPoint = geometry.Bounds.TopLeft;
                // The bottom edge of the text bounds, drawn from right to left, forms the
                // underline.
                geometry2.StartPoint = geometry.Bounds.BottomRight;
                geometry2.EndPoint = geometry.Bounds.BottomLeft;
                var drawing = new GeometryDrawing(_brush, _pen, geometry2);
                drawing.Freeze();

                // The transparent rectangle over the text that gives the image its full size.
                var drawing2 = new GeometryDrawing(_brush2, _pen2, geometry);
                drawing2.Freeze();

                var group = new DrawingGroup();
                group.Children.Add(drawing);
                group.Children.Add(drawing2);

                var drawingImage = new DrawingImage(group);
                drawingImage.Freeze();

                // The image is the clickable mark. It stores the line, shows the claims as a
                // tooltip, uses a hand cursor, and shares the single context menu.
                var image = new MyImage();
                image.line_num = line_num;
                image.Source = drawingImage;
                image.ToolTip = this.GetDescriptionsOfClaimsAtLine(line_num);
                image.Cursor = System.Windows.Input.Cursors.Hand;
                image.ContextMenu = MyContextMenu1;
                image.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(WhenMouseDown);

                // Align the image with the top of the bounds of the text geometry
                Canvas.SetLeft(image, geometry.Bounds.Left);
                Canvas.SetTop(image, geometry.Bounds.Top);

                // Text-relative positioning ties the image to the span's text, so the editor moves
                // it with that text.
                _layer.AddAdornment(AdornmentPositioningBehavior.TextRelative, span, null, image, null);
            }
        }

       


        /// <summary>
        /// Only a left-button double-click (ClickCount 2) acts. Each claim on the image's line is
        /// passed to verification under a key of Statement, Line and File concatenated. For
        /// example, "x&gt;0", 12, "a.c" gives "x&gt;012a.c". WhenShowErrorTrace builds the same
        /// key.
        /// </summary>
        private void WhenMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MyImage source = (MyImage)sender;

            if (source == null)
                return;
            if (!LineToClaims.ContainsKey(source.line_num))
                return;

            HashSet<Claim> claims_at_line = LineToClaims[source.line_num];
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left && e.ClickCount == 2)
            {

                foreach (var li in claims_at_line)
                {
                    string full_claim = li.Statement + li.Line + li.File;
                    VerificationSession.VerifyThisClaim(full_claim);
                }
            }
        }

        /// <summary>
        /// "Show error trace" shows the stored trace of every claim on the line of the underline
        /// that the menu was opened on.
        /// </summary>
        private void WhenShowErrorTrace(object sender, RoutedEventArgs e)
        {
            // PlacementTarget is the element the menu was opened on. The as-cast yields null when
            // it is not one of the underline images.
            MyImage source = MyContextMenu1.PlacementTarget as MyImage;

            if (source == null)
                return;
            if (!LineToClaims.ContainsKey(source.line_num))
                return;

            foreach (var li in LineToClaims[source.line_num])
            {
                // Same key format as in WhenMouseDown, so both lookups name a claim the same way.
                string full_claim = li.Statement + li.Line + li.File;
                InterfaceToVS.DisplayOneClaimErrorTraceInOneTraceViewer(full_claim);
            }
        }
        #endregion
    }
}
