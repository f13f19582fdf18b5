// A plain stand-in for the chart control, whose Mono copy cannot run the form. It holds what the
// form puts into it and draws nothing; only the members the form and its Designer call.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType
    {
        Doughnut,
        StackedColumn100,
    }

    public enum ChartColorPalette
    {
        Pastel,
    }

    public enum LegendSeparatorStyle
    {
        ThickLine,
    }

    /// <summary>
    /// This control paints nothing and only keeps the values set on it, and BeginInit and EndInit
    /// do nothing.
    /// </summary>
    public class Chart : Control, ISupportInitialize
    {
        public ChartColorPalette Palette { get; set; }
        public Collection<ChartArea> ChartAreas { get; } = new Collection<ChartArea>();
        public SeriesCollection Series { get; } = new SeriesCollection();
        public Collection<Legend> Legends { get; } = new Collection<Legend>();
        public Collection<Title> Titles { get; } = new Collection<Title>();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class SeriesCollection : Collection<Series>
    {
        public Series this[string name] => this.First(series => series.Name == name);
    }

    public class ChartArea
    {
        public ChartArea3DStyle Area3DStyle { get; set; }
        public Axis AxisX { get; set; } = new Axis();
        public Axis AxisY { get; set; } = new Axis();
        public ElementPosition Position { get; set; }
        public Color BackColor { get; set; }
    }

    public class ChartArea3DStyle
    {
        public bool Enable3D { get; set; }
    }

    public class Axis
    {
        public double Interval { get; set; }
        public StringAlignment TitleAlignment { get; set; }
        public LabelStyle LabelStyle { get; set; } = new LabelStyle();
    }

    public class LabelStyle
    {
        public int Angle { get; set; }
        public Color ForeColor { get; set; }
    }

    public class ElementPosition
    {
        public bool Auto { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public class Series
    {
        public Series(string name)
        {
            this.Name = name;
        }

        public string Name { get; set; }
        public SeriesChartType ChartType { get; set; }
        public bool IsValueShownAsLabel { get; set; }
        public bool IsXValueIndexed { get; set; }
        public string CustomProperties { get; set; }
        public Color Color { get; set; }
        public string LegendText { get; set; }
        public Color LabelForeColor { get; set; }
        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        /// <summary>
        /// Adds one point. A string X value becomes the point's AxisLabel.
        /// </summary>
        public void AddXY(object xValue, params object[] yValue)
        {
            // Unlike the real AddXY, which returns the new point's index and keeps the X value,
            // this returns nothing and drops any X value that is not a string.
            this.Add(new DataPoint
            {
                AxisLabel = xValue as string ?? string.Empty,
                YValues = yValue.Select(y => Convert.ToDouble(y)).ToArray(),
            });
        }

        /// <summary>
        /// Replaces the points with one per X value, taking the Y values at the same index.
        /// </summary>
        public void DataBindXY(IEnumerable xValue, params IEnumerable[] yValues)
        {
            this.Clear();
            object[][] columns = yValues.Select(y => y.Cast<object>().ToArray()).ToArray();
            int index = 0;
            foreach (object x in xValue)
            {
                this.AddXY(x, columns.Select(column => column[index]).ToArray());
                index++;
            }
        }
    }

    public class DataPoint
    {
        public string AxisLabel { get; set; }
        public string LegendText { get; set; }
        public Color Color { get; set; }
        public double[] YValues { get; set; }
    }

    public class Legend
    {
        public Legend(string name)
        {
            this.Name = name;
        }

        public string Name { get; set; }
        public LegendSeparatorStyle HeaderSeparator { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
    }

    public class Title
    {
        public Title(string text)
        {
            this.Text = text;
        }

        public string Text { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
    }
}
