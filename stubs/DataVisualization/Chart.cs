// Stand-in for System.Web.DataVisualization (ASP.NET Chart control; Mono has none): the Chart members that the
// project's pages call and set in markup. No picture is drawn: each series renders as a plain table of its points
// (caption = legend text or series name; one row per point: X, Y).
using System.Collections;
using System.Collections.ObjectModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace System.Web.UI.DataVisualization.Charting
{
    public enum SeriesChartType { Point, FastPoint, Bubble, Line, Spline, StepLine, FastLine, Bar, StackedBar, Column, StackedColumn, Area, Pie, Doughnut }

    public class Axis { public double Maximum { get; set; } = double.NaN; public double Minimum { get; set; } = double.NaN; public double Interval { get; set; } public string Title { get; set; } }

    public class ChartArea
    {
        public string Name { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty)] public Axis AxisX { get; set; } = new Axis();
        [PersistenceMode(PersistenceMode.InnerProperty)] public Axis AxisY { get; set; } = new Axis();
    }

    public class Legend { public string Name { get; set; } public string Title { get; set; } }

    public class DataPoint
    {
        /// <summary>
        /// Unlike the real DataPoint, which keeps a double X value and a YValues array of doubles,
        /// this one keeps the raw bound objects.
        /// </summary>
        public object XValue;
        public object YValue;
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        public void DataBindXY(IEnumerable xValue, params IEnumerable[] yValues)
        {
            Clear();
            // Only the first Y sequence is read; the real DataBindXY gives each point a Y value
            // from every sequence.
            IEnumerator y = yValues[0].GetEnumerator();
            foreach (object x in xValue) Add(new DataPoint { XValue = x, YValue = y.MoveNext() ? y.Current : null });
        }
    }

    public class Series
    {
        public Series() { }
        public Series(string name) { Name = name; }
        public string Name { get; set; }
        public string LegendText { get; set; }
        public string ChartArea { get; set; }
        public string Legend { get; set; }
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Column;
        public string XValueMember { get; set; }
        public string YValueMembers { get; set; }
        public bool IsValueShownAsLabel { get; set; }
        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    public class NamedCollection<T> : Collection<T>
    {
        readonly Func<T, string> name;
        internal NamedCollection(Func<T, string> name) { this.name = name; }
        public T this[string key]
        {
            get { foreach (T item in this) if (string.Equals(name(item), key, StringComparison.OrdinalIgnoreCase)) return item; throw new ArgumentException("No element named " + key); }
        }
        protected override void InsertItem(int index, T item)
        {
            foreach (T other in this) if (name(other) == name(item)) throw new ArgumentException("An element named " + name(item) + " already exists.");
            base.InsertItem(index, item);
        }
    }

    public class SeriesCollection : NamedCollection<Series>
    {
        public SeriesCollection() : base(s => s.Name) { }
        public Series Add(string name) { Series s = new Series(name); Add(s); return s; }
    }

    public class ChartAreaCollection : NamedCollection<ChartArea> { public ChartAreaCollection() : base(a => a.Name) { } }

    public class LegendCollection : NamedCollection<Legend> { public LegendCollection() : base(l => l.Name) { } }

    [ParseChildren(true), PersistChildren(false)]
    public class Chart : DataBoundControl
    {
        [PersistenceMode(PersistenceMode.InnerProperty)] public SeriesCollection Series { get; } = new SeriesCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)] public ChartAreaCollection ChartAreas { get; } = new ChartAreaCollection();
        [PersistenceMode(PersistenceMode.InnerProperty)] public LegendCollection Legends { get; } = new LegendCollection();
        public string ImageLocation { get; set; }
        public string ImageStorageMode { get; set; }
        public string Palette { get; set; }

        /// <summary>
        /// Only the first name in YValueMembers is bound, so each point has one Y value; the real
        /// Chart gives a point one Y value for each listed member.
        /// </summary>
        protected override void PerformDataBinding(IEnumerable data)
        {
            if (data == null) return;
            foreach (Series s in Series)
                if (!string.IsNullOrEmpty(s.XValueMember) || !string.IsNullOrEmpty(s.YValueMembers)) s.Points.Clear();
            foreach (object row in data)
                foreach (Series s in Series)
                    if (!string.IsNullOrEmpty(s.YValueMembers))
                        s.Points.Add(new DataPoint
                        {
                            XValue = string.IsNullOrEmpty(s.XValueMember) ? null : DataBinder.GetPropertyValue(row, s.XValueMember),
                            YValue = DataBinder.GetPropertyValue(row, s.YValueMembers.Split(',')[0].Trim())
                        });
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (Series s in Series)
            {
                writer.Write("<table class=\"chart-series\"><caption>" + HttpUtility.HtmlEncode(s.LegendText ?? s.Name) + "</caption><tr><th>X</th><th>Y</th></tr>");
                foreach (DataPoint p in s.Points)
                    writer.Write("<tr><td>" + HttpUtility.HtmlEncode(Convert.ToString(p.XValue)) + "</td><td>" + HttpUtility.HtmlEncode(Convert.ToString(p.YValue)) + "</td></tr>");
                writer.Write("</table>");
            }
        }
    }
}
