/*
 * Draws a combined bar and line chart on a canvas view. For each data item it draws a stacked bar
 * of correct and incorrect counts against the left axis, plus a score point joined to the previous
 * item's point against a percentage axis on the right. Draw rebuilds the whole element list from
 * the bindable properties and hands it to the base view. It runs when XAxisValues is replaced or
 * its contents change, and when StartScoreValue or DayStartCount is set. Each element gets a
 * DrawingArea function instead of a fixed rectangle, so positions follow Width and Height when
 * laid out, while label text, colors and maxScore are fixed when Draw runs.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class BarDiagramView : XamarinCanvasView
    {
        /// <summary>
        /// YAxisMaxValue and YAxisSteps have no change callback, so setting them alone does not
        /// redraw; the grid spacing reads them at layout, but axis label text keeps the values from
        /// the last Draw.
        /// </summary>
        public static readonly BindableProperty YAxisMaxValueProperty = BindableProperty.Create("YAxisMaxValue", typeof(int), typeof(BarDiagramView), 0);
        public static readonly BindableProperty YAxisStepsProperty = BindableProperty.Create("YAxisSteps", typeof(int), typeof(BarDiagramView), 0);
        public static readonly BindableProperty XAxisValuesProperty = BindableProperty.Create("XAxisValues", typeof(ObservableCollection<BarDiagramData>), typeof(BarDiagramView), new ObservableCollection<BarDiagramData>(), propertyChanged: XAxisValuesProperty_Changed);
        public static readonly BindableProperty StartScoreValueProperty = BindableProperty.Create("StartScoreValue", typeof(double), typeof(BarDiagramView), 0.0, propertyChanged: StartScoreValueProperty_Changed);
        public static readonly BindableProperty DayStartCountProperty = BindableProperty.Create("DayStartCount", typeof(int), typeof(BarDiagramView), 0, propertyChanged: DayStartCountProperty_Changed);

        public int YAxisMaxValue
        {
            get => (int)GetValue(YAxisMaxValueProperty);
            set => SetValue(YAxisMaxValueProperty, value);
        }

        public int YAxisSteps
        {
            get => (int)GetValue(YAxisStepsProperty); 
            set => SetValue(YAxisStepsProperty, value);
        }

        /// <summary>
        /// Detaches from the replaced collection before attaching to the new one, so the view stops
        /// listening to a collection it no longer shows.
        /// </summary>
        private static void XAxisValuesProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            BarDiagramView barDiagramView = (BarDiagramView)bindable;

            if(oldValue != null)
                ((ObservableCollection<BarDiagramData>)oldValue).CollectionChanged -= barDiagramView.BarDiagramView_CollectionChanged;

            // Setting null only detaches; nothing is redrawn, so the previously built elements
            // stay in place.
            if (newValue == null)
                return;

            ((BarDiagramView)bindable).Draw();

            ((ObservableCollection<BarDiagramData>)newValue).CollectionChanged += barDiagramView.BarDiagramView_CollectionChanged;
        }

        /// <summary>
        /// Any add, remove, replace or reset rebuilds every element; property changes on existing
        /// items do not raise this event.
        /// </summary>
        private void BarDiagramView_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Draw();
        }

        public ObservableCollection<BarDiagramData> XAxisValues
        {
            get => (ObservableCollection<BarDiagramData>)GetValue(XAxisValuesProperty); 
            set => SetValue(XAxisValuesProperty, value);
        }

        private static void StartScoreValueProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((BarDiagramView)bindable).Draw();
        }

        public double StartScoreValue
        {
            get => (double)GetValue(StartScoreValueProperty); 
            set => SetValue(StartScoreValueProperty, value);
        }

        private static void DayStartCountProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((BarDiagramView)bindable).Draw();
        }

        public int DayStartCount
        {
            get => (int)GetValue(DayStartCountProperty); 
            set => SetValue(DayStartCountProperty, value);
        }

        private void Draw()
        {
            // Redraw is held off while the list is rebuilt and re-enabled just before the single
            // redraw event at the end.
            AllowRedraw = false;

            ObservableCollection<CanvasElement> canvasElements = new ObservableCollection<CanvasElement>();

            Color colorBlack = Color.Black;
            Color colorAreaCorrect = BueffelnHelper.GetStyle().Correct;
            Color colorAreaFalse = BueffelnHelper.GetStyle().False;
            Color colorSchein = BueffelnHelper.GetStyle().LernstandInProzent;

            int spaceTop = 17;
            int spaceBottom = 60;
            int spaceLeft = 50;
            int spaceRight = 50;

            // Pixel height of one grid row, with YAxisMaxValue / YAxisSteps in integer division,
            // so YAxisSteps must be nonzero when an element is laid out. Example: Height 377, max
            // 50, steps 10 gives 300 / 5 = 60 px.
            System.Func<float> yAxisSpaces = () => (float)(Height - spaceTop - spaceBottom) / (YAxisMaxValue / YAxisSteps);

            // Items occupy slots 1..Count and the edge lines slots 0 and Count+1, hence Count + 1
            // gaps. Example: Width 500 with 7 items gives 400 / 8 = 50 px per slot.
            System.Func<float> xAxisSpaces = () => (float)(Width - spaceLeft - spaceRight) / (XAxisValues.Count + 1);

            // Highest score, or 0 for an empty collection.
            double maxScore = XAxisValues.Select(a => a.Score).OrderByDescending(a => a).FirstOrDefault();

            // Rounds the top of the score axis up to 0.1, 0.25, 0.5, 0.75 or 1; a maximum of 1 or
            // more is kept. Example: 0.3 becomes 0.5, giving right labels 50, 40, 30, 20, 10, 0.
            if (maxScore < 0.1)
                maxScore = 0.1;
            else if (maxScore < 0.25)
                maxScore = 0.25;
            else if (maxScore < 0.5)
                maxScore = 0.5;
            else if (maxScore < 0.75)
                maxScore = 0.75;
            else if (maxScore < 1)
                maxScore = 1;

            LineElement bottomLine = null;

            //   Y-Axis-Line-Lines and texts
            for (int ia = 0; ia <= 5; ia++)
            {
                // Always six labelled rows; row 5 meets the plot bottom only when YAxisMaxValue /
                // YAxisSteps is 5. Lambdas read the row back from the element's Index because the
                // for-loop variable is shared across iterations.
                System.Func<int, float> getY = (index) => spaceTop + (yAxisSpaces() * index);

                // Row 0 gets no line, rows 1 to 4 thin grid lines, row 5 the thicker baseline.
                float strich = ia == 5 ? 1 : 0.2f;

                if (ia > 0)
                {
                    var line = new LineElement(this) { StrokeColor = colorBlack, StrokeThickness = strich, Index = ia };

                    // Zero height makes a horizontal line across the plot width.
                    line.DrawingArea = new System.Func<Rectangle>(() => new Rectangle(spaceLeft, (int)getY(line.Index), (int)Width - spaceLeft - spaceRight, 0));

                    if (ia == 5)
                    {
                        bottomLine = line;
                    }
                    else
                    {
                        canvasElements.Add(line);
                    }

                }

                // Left labels count down from YAxisMaxValue by YAxisSteps, right-aligned in the 45
                // px margin just below each row.
                var textLeft = new TextElement(this) { FontSize = () => Fonts.DefaultFontSize, Text = (YAxisMaxValue - (ia * YAxisSteps)).ToString(), TextAlignment = TextAlignment.End, StrokeColor = colorBlack, Index = ia };

                textLeft.DrawingArea = () => new Rectangle(0, (int)getY(textLeft.Index) + 5, 45, 50);

                canvasElements.Add(textLeft);

                var textRight = new TextElement(this) { FontSize = () => Fonts.DefaultFontSize, Text = ((maxScore - (maxScore * ia / 5)) * 100).ToString(), TextAlignment = TextAlignment.Start, StrokeColor = colorSchein, Index = ia };

                textRight.DrawingArea = () => new Rectangle((int)Width - 45, (int)getY(textRight.Index) + 5, 45, 50);

                canvasElements.Add(textRight);
            }

            //   X-Axis-Lines and texts
            for (int ix = 0; ix < XAxisValues.Count + 2; ix++)
            {
                System.Func<int, float> getX = (index) => spaceLeft + (xAxisSpaces() * index);

                // Slots 0 and Count+1 are the vertical axis lines, the right one in the score
                // color; slots between carry the two labels of item ix - 1.
                if (ix == 0 || ix == XAxisValues.Count + 1)
                {
                    var thickness = ix == 0 || ix == XAxisValues.Count + 1 ? 1 : 0.2f;

                    var stroke = ix >= XAxisValues.Count + 1 ? colorSchein : colorBlack;

                    var line = new LineElement(this) { StrokeColor = stroke, StrokeThickness = thickness, Index = ix };

                    line.DrawingArea = () => new Rectangle((int)getX(line.Index), spaceTop, 0, (int)Height - spaceTop - spaceBottom);

                    canvasElements.Add(line);
                }
                else
                {
                    // Labels are placed by list position, bars and points by Nr, so they align
                    // only when each Nr equals its 1-based position.
                    var text = new TextElement(this) { FontSize = () => Fonts.TinyFontSize, Text = XAxisValues[ix - 1].Label1, TextAlignment = TextAlignment.Center, StrokeColor = colorBlack, Index = ix };

                    // 50 px box centred on the slot; Label1 sits 35 px and Label2 20 px above the
                    // bottom edge.
                    text.DrawingArea = () => new Rectangle((int)getX(text.Index) - 25, (int)Height - 35, 50, 50);

                    canvasElements.Add(text);

                    var text2 = new TextElement(this) { FontSize = () => Fonts.TinyFontSize, Text = XAxisValues[ix - 1].Label2, TextAlignment = TextAlignment.Center, StrokeColor = colorBlack, Index = ix };

                    text2.DrawingArea = () => new Rectangle((int)getX(text2.Index) - 25, (int)Height - 20, 50, 50);

                    canvasElements.Add(text2);
                }
            }

            double scoreBefore = StartScoreValue;

            //   Bars
            foreach (var item in XAxisValues.OrderBy(a => a.Nr))
            {
                // Overwrites ScoreBefore on the bound item with the previous item's Score in Nr
                // order, the first taking StartScoreValue.
                item.ScoreBefore = scoreBefore;

                System.Func<float> getX = () => spaceLeft + (xAxisSpaces() * item.Nr);

                // Items with no answers get no bar or count label but still get a score point.
                if (item.Correct + item.Incorrect > 0)
                {
                    System.Func<float> point4 = () => (float)Height - spaceBottom;

                    // One count unit is yAxisSpaces / YAxisSteps pixels. Example: 60 px rows with
                    // steps of 10 give 6 px per unit, so 8 correct rise 48 px and 3 incorrect
                    // stack 18 px above.
                    System.Func<float> point3 = () => point4() - (item.Correct * yAxisSpaces() / YAxisSteps);

                    System.Func<float> point2 = () => point3() - (item.Incorrect * yAxisSpaces() / YAxisSteps);

                    var text = new TextElement(this) { FontSize = () => Fonts.SmallFontSize, Text = (item.Correct + item.Incorrect).ToString(), TextAlignment = TextAlignment.Center, StrokeColor = colorBlack, Index = item.Nr };

                    // The total count sits 6 px above the top of the stack.
                    text.DrawingArea = () => new Rectangle((int)getX(), (int)point2() - 6, 0, 10);

                    canvasElements.Add(text);


                    // Zero width and a negative height draw a 30 px wide stroke upward from point4
                    // to point3.
                    var bar1 = new LineElement(this) { StrokeColor = colorAreaCorrect, StrokeThickness = 30 };

                    bar1.DrawingArea = () => new Rectangle((int)getX(), (int)point4(), 0, (int)point3() - point4());

                    canvasElements.Add(bar1);

                    var bar2 = new LineElement(this) { StrokeColor = colorAreaFalse, StrokeThickness = 30 };

                    bar2.DrawingArea = () => new Rectangle((int)getX(), (int)point3(), 0, (int)point2() - point3());

                    canvasElements.Add(bar2);
                }

                // Nr 1 has no predecessor to connect to.
                if (item.Nr != 1)
                {
                    var lineSchein = new LineElement(this) { StrokeColor = colorSchein, StrokeThickness = 2 };

                    // Starts at this item's point; the width 50 + xAxisSpaces*(Nr-1) - getX() is
                    // minus one slot because spaceLeft is also 50, and the height reaches the
                    // previous score. Example: plot height 300, maxScore 0.5, Score 0.3 after 0.2
                    // runs from 180 px back to 120 px above the baseline.
                    lineSchein.DrawingArea = () => new Rectangle((int)getX(), (int)(Height - spaceBottom - (item.Score / maxScore * (Height - spaceBottom - spaceTop))), (int)(50 + (xAxisSpaces() * (item.Nr - 1)) - getX()), (int)(((item.Score - item.ScoreBefore) / maxScore) * (Height - spaceBottom - spaceTop)));

                    canvasElements.Add(lineSchein);
                }

                var circleSchein = new CircleElement(this) { FillColor = colorSchein, CanvasDrawMode = CanvasDrawMode.Fill };

                // 8 px dot centred on the same y as the line start.
                circleSchein.DrawingArea = () => new Rectangle((int)(getX() - 4), (int)(Height - spaceBottom - (item.Score / maxScore * (Height - spaceBottom - spaceTop)) - 4), 8, 8);

                canvasElements.Add(circleSchein);

                scoreBefore = item.Score;
            }


            //   bottom line is inserted at the end
            if (bottomLine != null)
            {
                canvasElements.Add(bottomLine);
            }

            // The new list replaces the old one; no previous element is reused.
            CanvasElements = canvasElements;

            AllowRedraw = true;

            ThrowRedrawEvent();
        }
    }
}
