/*
 * Shows how long equipment spent in each status over a queried period, as a doughnut of totals and
 * a scrollable stacked-column chart per clock hour. Load or ReLoad starts the BackgroundWorker,
 * whose DoWork runs LoadDataList off the UI thread. LoadDataList runs the SQL held in the tuple,
 * sorts the records by time, credits each record with the time until the next one, and splits that
 * time across hour buckets. Drawing is sent back to the UI thread with BeginInvoke, and
 * RunWorkerCompleted swaps the progress bar for the chart. The static IsComplete flag, shared by
 * all forms built with the same enum type, keeps a second load from starting while one runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using Garretor.Dispenser.Entities.EQPStatuses;
using Garretor.Internationalization;
using Garretor.Windows;

namespace Garretor.Dispenser.UI.Forms.EQPStatuses
{
    public partial class FrmEQPStatusChart<TEQPStatusType> : ThemeForm
        where TEQPStatusType : Enum
    {
        /// <summary>
        /// Item1 is the SQL text that LoadDataList runs; the constructor sets it and ReLoad
        /// replaces it before starting a new load.
        /// </summary>
        private Tuple<string, DateTime, DateTime> _sql_time_Tuple;
        /// <summary>
        /// Maps an hour key in yyyyMMdd-HH form to the time each status name took up within that
        /// hour; every load rebuilds it from scratch and passes it to SetColumnChart.
        /// </summary>
        internal Dictionary<string, Dictionary<string, TimeSpan>> eachTimeStatusKeyPairs;

        /// <summary>
        /// Statics in a generic class exist once per closed type, so this flag is shared only by
        /// forms built with the same enum. It is set true when a form is constructed and false when
        /// one closes.
        /// </summary>
        public static bool IsVisible { get; private set; } = false;

        /// <summary>
        /// True when no load is running for this enum type. Load and ReLoad set it false before
        /// starting the worker, and RunWorkerCompleted sets it back. A second request while busy,
        /// from this or another form, therefore only shows a message; calling RunWorkerAsync on
        /// this form's busy worker would throw InvalidOperationException.
        /// </summary>
        public static bool IsComplete { get; private set; } = true;

        public FrmEQPStatusChart(Tuple<string, DateTime, DateTime> sql_time_Tuple)
        {
            InitializeComponent();
            this._sql_time_Tuple = sql_time_Tuple;
            FrmEQPStatusChart<TEQPStatusType>.IsVisible = true;
        }

        private void FrmEQPStatusChart_Load(object sender, EventArgs e)
        {
            if (FrmEQPStatusChart<TEQPStatusType>.IsComplete)
            {
                FrmEQPStatusChart<TEQPStatusType>.IsComplete = false;
                // The load starts from the Load event, when the form already has a window handle
                // for the worker's BeginInvoke calls to post to.
                this.bwStatus.RunWorkerAsync();
            }
            else
            {
                MessageBox.Show("Background Work Is Going Now,Do Not Repeat The Job,Please Wait");
            }
        }

        /// <summary>
        /// Lets an open form be refilled with a new query. The tuple is replaced even when the
        /// request is then refused because a load is running.
        /// </summary>
        public void FrmEQPStatusChart_ReLoad(Tuple<string, DateTime, DateTime> sql_time_Tuple)
        {
            this._sql_time_Tuple = sql_time_Tuple;
            if (FrmEQPStatusChart<TEQPStatusType>.IsComplete)
            {
                FrmEQPStatusChart<TEQPStatusType>.IsComplete = false;
                this.bwStatus.RunWorkerAsync();
            }
            else
            {
                MessageBox.Show("Background Work Is Going Now,Do Not Repeat The Job,Please Wait");
            }
        }

        private void bwStatus_DoWork(object sender, DoWorkEventArgs e)
        {
            //*To Subscribe* Control To BeginInvoke(Thread Security)
            this.BeginInvoke(new Action(() =>
            {
                this.pbStatus.Visible = true;
                this.chartStatus.Visible = false;
            }));
            // LoadDataList runs on the worker thread itself. BeginInvoke above returns at once, so
            // the bar may appear after loading has begun.
            LoadDataList(sender as BackgroundWorker);
        }

        private void bwStatus_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Clamped because ProgressBar.Value rejects values above Maximum.
            pbStatus.Value = Math.Min(e.ProgressPercentage, pbStatus.Maximum);
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns. That includes loads where LoadDataList
        /// returned early or caught an exception, so the flag is released in those cases too.
        /// </summary>
        private void bwStatus_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.pbStatus.Visible = false;
            this.chartStatus.Visible = true;
            FrmEQPStatusChart<TEQPStatusType>.IsComplete = true;
        }

        private void LoadDataList(BackgroundWorker backWorker)
        {
            try
            {
                // A null tuple only ends the load with a message and leaves the form open. A blank
                // SQL text also closes the form, through BeginInvoke because this code runs on the
                // worker thread.
                if (this._sql_time_Tuple == null)
                {
                    MessageBox.Show("SQL content is None");
                    return;
                }
                if (string.IsNullOrWhiteSpace(this._sql_time_Tuple.Item1))
                {
                    MessageBox.Show("SQL content is None");
                    this.BeginInvoke(new Action(() => this.Close()));
                    return;
                }

                // Runs the raw SQL through a FreeSql select and passes "CurrentTime,Status" as the
                // fields to read into EQPCurrentStatusEntity.
                var list = GlobalManager.Instance.FreeSql.Select<EQPCurrentStatusEntity>()
                    .WithSql(this._sql_time_Tuple.Item1)
                    .ToList<EQPCurrentStatusEntity>("CurrentTime,Status");
                // An empty result stops here, before list[0] is read below.
                if (list.Count == 0)
                {
                    MessageBox.Show("No status records found");
                    return;
                }
                // Sorting by time is what lets each record's duration be taken as the gap to the
                // next record.
                list.Sort((a, b) =>
                {
                    return a.CurrentTime.CompareTo(b.CurrentTime);
                });
                // Progress reaches 10 after the query, moves from 10 to 90 across the records, is
                // set to 90 after the loop, and reaches 100 once drawing is queued.
                backWorker.ReportProgress(10);

                // The step added per record so the loop moves the bar evenly from 10 to 90. For
                // example, 400 records give 0.2 per record.
                double processingProgressDifferenceValue = 80d / list.Count;
                Dictionary<string, TimeSpan> statusKeyPairs = new Dictionary<string, TimeSpan>();
                // Seeds the hour dictionary with the first record's hour, so that key comes first
                // when SetColumnChart reads First() for its title.
                DateTime datetime = new DateTime(list[0].CurrentTime.Year, list[0].CurrentTime.Month, list[0].CurrentTime.Day, list[0].CurrentTime.Hour, 0, 0);
                this.eachTimeStatusKeyPairs = new Dictionary<string, Dictionary<string, TimeSpan>>()
                {
                    { datetime.ToString("yyyyMMdd-HH"), new Dictionary<string, TimeSpan>() }
                };
                for (int i = 0; i < list.Count; i++)
                {
                    // The stored Status number becomes the enum member's name. A number with no
                    // member yields its digits as the name, which matches no column series.
                    string status = Enum.ToObject(typeof(TEQPStatusType), list[i].Status).ToString();
                    DateTime dt1, dt2;
                    // The first record is counted from the top of its own hour, and the last
                    // record runs to the end of its hour. For example, a first record at 13:20
                    // followed by one at 13:50 credits 50 minutes to the first record's status.
                    // A lone record is both, so it fills its hour.
                    if (i == 0)
                    {
                        dt1 = new DateTime(list[i].CurrentTime.Year, list[i].CurrentTime.Month, list[i].CurrentTime.Day, list[i].CurrentTime.Hour, 0, 0);
                        // With more records, the first one lasts until the next; a lone record
                        // covers its whole hour from the top.
                        dt2 = list.Count > 1 ? list[i + 1].CurrentTime : dt1.AddHours(1);
                    }
                    else if (i == list.Count - 1)
                    {
                        dt1 = list[i].CurrentTime;
                        // The last record runs to the top of the following hour; for example, a
                        // last record at 16:30 gets 30 minutes.
                        dt2 = new DateTime(list[i].CurrentTime.Year, list[i].CurrentTime.Month, list[i].CurrentTime.Day, list[i].CurrentTime.Hour, 0, 0).AddHours(1);
                    }
                    else
                    {
                        dt1 = list[i].CurrentTime;
                        dt2 = list[i + 1].CurrentTime;
                    }

                    //Sum(Start)
                    if (statusKeyPairs.ContainsKey(status))
                    {
                        //Append Data
                        statusKeyPairs[status] = statusKeyPairs[status].Add(dt2 - dt1);
                    }
                    else
                    {
                        //Create Data
                        statusKeyPairs.Add(status, dt2 - dt1);
                    }
                    //Sum(End)

                    //Detail(Start)
                    List<Tuple<string, TimeSpan>> hourSpans = new List<Tuple<string, TimeSpan>>();
                    //单小时内
                    if (dt2.ToString("yyyyMMdd-HH").Equals(dt1.ToString("yyyyMMdd-HH")))
                    {
                        // Both ends share an hour key, so the whole duration goes to that hour.
                        hourSpans.Add(Tuple.Create<string, TimeSpan>(dt1.ToString("yyyyMMdd-HH"), dt2 - dt1));
                    }
                    //跨时
                    else
                    {
                        // Walks from the top of dt1's hour to the top of dt2's hour, cutting the
                        // span at each hour boundary. For dt1 at 13:50 and dt2 at 15:10, the loop
                        // adds 10 minutes to hour 13 and 60 minutes to hour 14, and the line after
                        // it adds 10 minutes to hour 15.
                        DateTime dt = new DateTime(dt1.Year, dt1.Month, dt1.Day, dt1.Hour, 0, 0);
                        while (dt < new DateTime(dt2.Year, dt2.Month, dt2.Day, dt2.Hour, 0, 0))
                        {
                            dt = dt.AddHours(1);
                            hourSpans.Add(Tuple.Create<string, TimeSpan>(dt1.ToString("yyyyMMdd-HH"), dt - dt1));
                            // dt1 moves to the boundary so the next slice starts there.
                            dt1 = dt;
                        }
                        // The remainder after the last boundary. For the last record dt2 is itself
                        // a boundary, so this adds a zero slice under the following hour's key;
                        // SetColumnChart skips hours whose durations are all zero.
                        hourSpans.Add(Tuple.Create<string, TimeSpan>(dt.ToString("yyyyMMdd-HH"), dt2 - dt));
                    }
                    // Adds each slice to its hour's per-status total, creating the hour or status
                    // entry on first use.
                    hourSpans.ForEach(item =>
                    {
                        // item.Item1 EachTime e.x.:20250223-13
                        // item.Item2 Total DateTime

                        if (eachTimeStatusKeyPairs.ContainsKey(item.Item1))
                        {
                            //已建键
                            if (eachTimeStatusKeyPairs[item.Item1].ContainsKey(status))
                            {
                                eachTimeStatusKeyPairs[item.Item1][status] = eachTimeStatusKeyPairs[item.Item1][status].Add(item.Item2);
                            }
                            else
                            {
                                eachTimeStatusKeyPairs[item.Item1].Add(status, item.Item2);
                            }
                        }
                        else
                        {
                            //未建键
                            eachTimeStatusKeyPairs.Add(item.Item1, new Dictionary<string, TimeSpan>()
                                {
                                    { status, item.Item2 }
                                });
                        }
                    });
                    //Detail(End)

                    backWorker.ReportProgress(10 + (int)(processingProgressDifferenceValue * (i + 1)));
                }
                // Set outright because truncating each step to int can leave the bar just short of
                // 90.
                backWorker.ReportProgress(90);

                //Painting(10)
                //*To Subscribe* Control To BeginInvoke(Thread Security)
                this.BeginInvoke(new Action(() =>
                {
                    // Chart controls are touched only from the UI thread, so both charts are
                    // filled inside BeginInvoke; the worker does not wait for the drawing to
                    // finish.
                    SetPieChart(statusKeyPairs);
                    SetColumnChart(eachTimeStatusKeyPairs);
                }));

                backWorker.ReportProgress(100);
            }
            catch (Exception ex)
            {
                // The exception is shown, unless the form is closing, and then swallowed, so
                // RunWorkerCompleted still runs and IsComplete is set back to true.
                Debug.WriteLine(ex.Message);
                // In the shown code, CancelAsync is called only from FormClosing, so this check
                // hides errors that arise while the form is closing.
                if (!backWorker.CancellationPending)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// 总览饼状统计
        /// </summary>
        /// <param name="statusKeyPairs">状态计算结果键值对</param>
        private void SetPieChart(Dictionary<string, TimeSpan> statusKeyPairs)
        {
            //Update Config(Tile/Area/Series/Legneds)
            this.chartStatus.ChartAreas.Clear();
            // Everything is cleared and rebuilt, so a ReLoad does not stack a second area, series,
            // legend or title on the old ones.
            this.chartStatus.Series.Clear();
            this.chartStatus.Legends.Clear();
            this.chartStatus.Titles.Clear();

            this.chartStatus.ChartAreas.Add(new ChartArea()
            {
                Area3DStyle = new ChartArea3DStyle()
                {
                    Enable3D = true,
                },
            });

            this.chartStatus.Series.Add(new Series("PieSeries")
            {
                ChartType = SeriesChartType.Doughnut,
                IsValueShownAsLabel = false,
                IsXValueIndexed = false,
                CustomProperties = "DrawingStyle = Cylinder,LabelStyle = Outside",
            });

            this.chartStatus.Legends.Add(new Legend("PieLegends")
            {
                HeaderSeparator = LegendSeparatorStyle.ThickLine,
            });

            this.chartStatus.Titles.Add(new Title("PieTitles")
            {
                Font = new Font("Segoe UI", 12, FontStyle.Bold),
            });

            //Update Date(XY)
            List<double> timespanSeconds = new List<double>();
            // Seconds are collected in the dictionary's enumeration order, the same order the keys
            // are read in on the bind line, so each status lines up with its value.
            statusKeyPairs.Select(v => v.Value).ForEach(value =>
            {
                timespanSeconds.Add(value.TotalSeconds);
            });
            TimeSpan totalTime = TimeSpan.Zero;
            // Binds status names as X and seconds as Y; the loop below matches each point back to
            // its duration through the point's AxisLabel.
            this.chartStatus.Series["PieSeries"].Points.DataBindXY(statusKeyPairs.Select(k => k.Key).ToArray(), timespanSeconds.ToArray());
            //Update Color
            this.chartStatus.Series["PieSeries"].Points.ForEach(point =>
            {
                if (statusKeyPairs.ContainsKey(point.AxisLabel))
                {
                    var timespan = statusKeyPairs[point.AxisLabel];
                    // Hours are total hours, so the text can pass 24: 26 hours, 5 minutes and 3
                    // seconds shows as 26:05:03 followed by the status in brackets.
                    point.LegendText = string.Format("{0:00}:{1:00}:{2:00}【{3}】", (int)timespan.TotalHours, timespan.Minutes, timespan.Seconds, point.AxisLabel);
                    // A status whose configured colour is Transparent gets the default empty
                    // colour instead of being drawn invisible.
                    point.Color = GlobalAssets.Instance.GetEQPStatusColor(point.AxisLabel.ToUpper()) is var color && color != System.Drawing.Color.Transparent ? color : default;
                    // totalTime adds up only the matched statuses, for the title. The title
                    // formats days, hours, minutes and seconds as two digits each: 1 day 2:05:03
                    // gives 01, 02, 05, 03.
                    totalTime = totalTime.Add(timespan);
                }
            });

            //Update Config(Tile/Area/Series/Legneds)
            this.chartStatus.Titles[0].Text = string.Format(GlobalInternationalizationManager.Language.Get("garretor.dispenser.eqpstatuses", "FrmEQPStatusChart", "chartStatus"), totalTime.Days.ToString("D2"), totalTime.Hours.ToString("D2"), totalTime.Minutes.ToString("D2"), totalTime.Seconds.ToString("D2"));
            // Title, legend, area and label colours follow the current theme.
            this.chartStatus.Titles[0].ForeColor = Theme.CurrentTheme.FormForeColor;

            this.chartStatus.Legends[0].ForeColor = Theme.CurrentTheme.FormForeColor;
            this.chartStatus.Legends[0].BackColor = Theme.CurrentTheme.FormBackColor;

            this.chartStatus.ChartAreas[0].BackColor = Theme.CurrentTheme.FormBackColor;
            this.chartStatus.Series[0].LabelForeColor = Theme.CurrentTheme.FormForeColor;
        }

        /// <summary>
        /// 详细柱状统计
        /// </summary>
        /// <param name="eachTimeStatusKeyPairs">各时状态结果键值对</param>
        private void SetColumnChart(Dictionary<string, Dictionary<string, TimeSpan>> eachTimeStatusKeyPairs)
        {
            //Update Parent
            this.chartStatusFlow.Width = eachTimeStatusKeyPairs.Count * 50;
            // Each hour gets 50 pixels, with 613, the panel's width, as the minimum. Twenty hours
            // make a 1000-pixel chart that the auto-scrolling panel scrolls; five hours stay at
            // 613.
            this.chartStatusFlow.Width = this.chartStatusFlow.Width < 613 ? 613 : this.chartStatusFlow.Width;
            //Update Config(Tile/Area/Series/Legneds)
            this.chartStatusFlow.ChartAreas.Clear();
            this.chartStatusFlow.Series.Clear();
            this.chartStatusFlow.Legends.Clear();
            this.chartStatusFlow.Titles.Clear();

            // The area fills the whole chart, and Interval 1 labels every hour; the label angle
            // set below tilts the long yyyyMMdd-HH labels.
            this.chartStatusFlow.ChartAreas.Add(new ChartArea()
            {
                Area3DStyle = new ChartArea3DStyle()
                {
                    Enable3D = true,
                },
                AxisX = new Axis()
                {
                    Interval = 1,
                    TitleAlignment = StringAlignment.Near,
                },
                Position = new ElementPosition()
                {
                    Auto = false,
                    X = 0,
                    Y = 0,
                    Width = 100,
                    Height = 100,
                },
            });
            this.chartStatusFlow.ChartAreas[0].AxisX.LabelStyle.Angle = 60;
            // One 100%-stacked series per enum member, named after it, so each column shows each
            // status's share of that hour rather than raw seconds. The per-hour durations are
            // matched against these series names.
            string[] statusNames = Enum.GetNames(typeof(TEQPStatusType));
            for (int k = 0; k < statusNames.Length; k++)
            {
                this.chartStatusFlow.Series.Add(new Series(statusNames[k])
                {
                    ChartType = SeriesChartType.StackedColumn100,
                    IsValueShownAsLabel = false,
                    IsXValueIndexed = true,
                    Color = GlobalAssets.Instance.GetEQPStatusColor(statusNames[k].ToUpper()),
                    CustomProperties = "DrawingStyle = Cylinder,ColumnLabelStyle = Outside",
                    LegendText = statusNames[k]
                });
            }

            //Update Data(XY)
            this.txtChartStatusFlowTitle.Text = string.Format(GlobalInternationalizationManager.Language.Get("garretor.dispenser.eqpstatuses", "FrmEQPStatusChart", "txtChartStatusFlowTitle"), eachTimeStatusKeyPairs.First().Key, eachTimeStatusKeyPairs.Last().Key);
            // The title names the first and last hour keys in insertion order. The label is then
            // centred on a 610-pixel width; for example, a 200-pixel label goes to x 205.
            this.txtChartStatusFlowTitle.Location = new Point((610 - this.txtChartStatusFlowTitle.Width) / 2, this.txtChartStatusFlowTitle.Location.Y);
            // Every series gets a point for each plotted hour, 0 where the status did not occur,
            // so the indexed stacked columns stay aligned across series.
            eachTimeStatusKeyPairs.ForEach(keyPair =>
            {
                for (int i = 0; i < this.chartStatusFlow.Series.Count; i++)
                {
                    // An hour is plotted only if some status has a positive duration in it.
                    if (keyPair.Value.Values.Any(value => value > TimeSpan.Zero))
                    {
                        // Status names outside the enum, such as undefined numbers, match no
                        // series and appear only in the pie.
                        if (keyPair.Value.ContainsKey(this.chartStatusFlow.Series[i].Name))
                        {
                            this.chartStatusFlow.Series[i].Points.AddXY(keyPair.Key, keyPair.Value[this.chartStatusFlow.Series[i].Name].TotalSeconds);
                        }
                        else
                        {
                            this.chartStatusFlow.Series[i].Points.AddXY(keyPair.Key, 0);
                        }
                    }
                }
            });

            this.chartStatusFlow.ChartAreas[0].AxisX.LabelStyle.ForeColor = Theme.CurrentTheme.FormForeColor;
            this.chartStatusFlow.ChartAreas[0].AxisY.LabelStyle.ForeColor = Theme.CurrentTheme.FormForeColor;
        }

        /// <summary>
        /// Resets both static flags, so a new form of this enum type can start loading. A load
        /// still running resets IsComplete itself when it completes.
        /// </summary>
        private void FrmEQPStatusChart_FormClosing(object sender, FormClosingEventArgs e)
        {
            // CancelAsync only raises CancellationPending, which LoadDataList checks only in its
            // catch block. A running load therefore carries on, and only its error message is
            // suppressed.
            this.bwStatus.CancelAsync();
            FrmEQPStatusChart<TEQPStatusType>.IsVisible = false;
            if (!this.bwStatus.IsBusy)
            {
                FrmEQPStatusChart<TEQPStatusType>.IsComplete = true;
            }
        }
    }
}
