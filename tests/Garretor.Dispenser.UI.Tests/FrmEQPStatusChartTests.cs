/*
 * Tests of the generic status chart form run against the SQLite database named by the "Dispenser"
 * connection string, which the constructor resets to four status records before each test. Each
 * test opens a form and pumps this thread's Windows Forms messages until the form's background
 * worker stops. It then reads the doughnut chart, the hour-by-hour chart, labels or message boxes
 * by control name. Message boxes are found among the open forms and closed from a pool thread, and
 * Dispose closes the forms still open.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using Garretor.Dispenser.Entities.EQPStatuses;
using Garretor.Dispenser.UI.Forms.EQPStatuses;
using Garretor.Windows;
using Xunit;

namespace Garretor.Dispenser.UI.Tests
{
    public class FrmEQPStatusChartTests : IDisposable
    {
        /// <summary>
        /// Reads the whole table, and tests narrow it by appending a WHERE clause.
        /// </summary>
        private const string Query = "SELECT CurrentTime, Status FROM EQPCurrentStatus";
        /// <summary>
        /// The exact text of the message box expected when a load is refused because another one is
        /// still running.
        /// </summary>
        private const string Busy = "Background Work Is Going Now,Do Not Repeat The Job,Please Wait";

        public FrmEQPStatusChartTests()
        {
            // Dropping the table and recreating it from Schema.sql, read from the working
            // directory, gives each test the same four rows whatever earlier tests inserted.
            Execute("DROP TABLE IF EXISTS EQPCurrentStatus");
            Execute(File.ReadAllText("Schema.sql"));
            // Run, then Idle across 14:00 and 15:00, then Alarm, then Run to the end of its hour.
            Insert(("2025-02-23 13:20", EQPStatusType.Run), ("2025-02-23 13:50", EQPStatusType.Idle), ("2025-02-23 15:10", EQPStatusType.Alarm), ("2025-02-23 15:40", EQPStatusType.Run));
        }

        public void Dispose()
        {
            // The list is copied first because closing a form removes it from OpenForms, which
            // would break an enumeration in progress, and DoEvents then lets the close messages
            // run.
            Application.OpenForms.Cast<Form>().ToList().ForEach(form => form.Close());
            Application.DoEvents();
        }

        /// <summary>
        /// A status type whose Pause has no colour set in App.config.
        /// </summary>
        public enum UncolouredStatusType
        {
            Run,
            Idle,
            /// <summary>
            /// Pause takes the int 2, so the fixture's Alarm record is read as Pause.
            /// </summary>
            Pause,
        }

        [Fact]
        public void Overview_GivesEachStatusItsSecondsLegendAndColour()
        {
            var form = Load<EQPStatusType>(Query);
            Chart chart = Find<Chart>(form, "chartStatus");

            DataPoint[] points = chart.Series["PieSeries"].Points.ToArray();
            Assert.Equal(new[] { "Run", "Idle", "Alarm" }, points.Select(p => p.AxisLabel));
            // The expected seconds run from the top of the first record's hour to the top of the
            // hour after the last one. Run covers 13:00–13:50 and 15:40–16:00, 3000 + 1200 = 4200
            // s. Idle covers 13:50–15:10, 4800 s, and Alarm covers 15:10–15:40, 1800 s. Together
            // they make the three hours of the title.
            Assert.Equal(new[] { 4200d, 4800, 1800 }, points.Select(p => p.YValues[0]));
            Assert.Equal(new[] { "01:10:00【Run】", "01:20:00【Idle】", "00:30:00【Alarm】" }, points.Select(p => p.LegendText));
            Assert.Equal(new[] { Color.LimeGreen, Color.Gold, Color.Red }, points.Select(p => p.Color));
            Assert.Equal("Total 00 days 03:00:00", chart.Titles[0].Text);

            // A lone record fills its hour.
            ReLoad(form, Query + " WHERE Status = 2");
            // Only the 15:10 record remains, so it spans 15:00 to 16:00.
            Assert.Equal("01:00:00【Alarm】", chart.Series["PieSeries"].Points.Single().LegendText);

            // The legend counts the hours of whole days too.
            Insert(("2025-02-24 17:00", EQPStatusType.Stop));
            ReLoad(form, Query);
            // The Stop record at 17:00 the next day stretches the last Run from 15:40 to that
            // time, 25:20:00. With the first 50 minutes this gives 26:10:00, so the hours do not
            // wrap at 24.
            Assert.Equal("26:10:00【Run】", chart.Series["PieSeries"].Points[0].LegendText);
        }

        [Fact]
        public void HourByHour_SplitsSpansBetweenHours()
        {
            var form = Load<EQPStatusType>(Query);
            Chart chart = Find<Chart>(form, "chartStatusFlow");

            // One series per name of the status enum in declaration order, each coloured from
            // App.config.
            Assert.Equal(Enum.GetNames(typeof(EQPStatusType)), chart.Series.Select(s => s.Name));
            Assert.Equal(new[] { Color.LimeGreen, Color.Gold, Color.Red, Color.Gray }, chart.Series.Select(s => s.Color));
            Assert.All(chart.Series, s => Assert.Equal(new[] { "20250223-13", "20250223-14", "20250223-15" }, s.Points.Select(p => p.AxisLabel)));
            var seconds = chart.Series.Select(s => s.Points.Select(p => p.YValues[0]).ToArray());
            // Series go by status and points by hour. Idle gives 600 s before 14:00, all of 14:00,
            // and 600 s up to 15:10, matching the doughnut's 4800 s.
            Assert.Equal(new[] { new[] { 3000d, 0, 1200 }, new[] { 600d, 3600, 600 }, new[] { 0d, 0, 1800 }, new[] { 0d, 0, 0 } }, seconds);
            Assert.Equal(613, chart.Width);
            Assert.Equal("Status by hour 20250223-13 to 20250223-16", Find<Label>(form, "txtChartStatusFlowTitle").Text);

            // A record on the hour starts that hour with the previous status at zero.
            Insert(("2025-02-23 16:00", EQPStatusType.Stop));
            ReLoad(form, Query);
            // Stop fills 16:00–17:00, a fourth hour, and Run, which ended at 16:00, adds nothing
            // to it.
            Assert.Equal(new[] { 0d, 0, 0, 3600 }, chart.Series["Stop"].Points.Select(p => p.YValues[0]));
        }

        [Fact]
        public void Progress_EndsHiddenAtFullWithTheDoughnutShown()
        {
            var form = Load<EQPStatusType>(Query);

            ProgressBar bar = Find<ProgressBar>(form, "pbStatus");
            // After a finished load the progress bar is expected hidden at 100 and the doughnut
            // chart shown.
            Assert.False(bar.Visible);
            Assert.Equal(100, bar.Value);
            Assert.True(Find<Chart>(form, "chartStatus").Visible);
        }

        [Fact]
        public void ReLoad_ReplacesBothCharts()
        {
            var form = Load<EQPStatusType>(Query);

            // Without Alarm, Idle runs from 13:50 to the Run at 15:40, 6600 s, while Run keeps
            // 3000 + 1200 = 4200 s. The Alarm series stays at zero over the same three hours.
            ReLoad(form, Query + " WHERE Status <> 2");

            DataPoint[] points = Find<Chart>(form, "chartStatus").Series["PieSeries"].Points.ToArray();
            Assert.Equal(new[] { "Run", "Idle" }, points.Select(p => p.AxisLabel));
            Assert.Equal(new[] { 4200d, 6600 }, points.Select(p => p.YValues[0]));
            Assert.Equal(new[] { 0d, 0, 0 }, Find<Chart>(form, "chartStatusFlow").Series["Alarm"].Points.Select(p => p.YValues[0]));
        }

        [Fact]
        public void OneLoadAtATime_RefusesASecondFormAndAReloadWhileOneRuns()
        {
            // A load without a query holds its worker on its message box, so it is still running.
            var first = Open<EQPStatusType>(null);
            Form held = null;
            // held is the box the first form's worker waits on, and it stays open until closed
            // below.
            Assert.True(Pump(() => (held = FindMessageBox()) != null));

            // Passing held skips the box already open, so the task waits for the refusal box of
            // the second form.
            Task<string> refused = CloseNextMessageBox(held);
            var second = Open<EQPStatusType>(Tuple.Create(Query, DateTime.MinValue, DateTime.MaxValue));
            Assert.Equal(Busy, refused.Result);
            // The refused form is expected not to start its worker.
            Assert.False(Worker(second).IsBusy);

            refused = CloseNextMessageBox(held);
            // A reload of the form whose load is still running is refused the same way.
            first.FrmEQPStatusChart_ReLoad(Tuple.Create(Query, DateTime.MinValue, DateTime.MaxValue));
            Assert.Equal(Busy, refused.Result);

            // Closing the held box lets the first load end, and the refused second form is
            // expected to have no series.
            Close(held);
            Assert.True(Pump(() => !Worker(first).IsBusy));
            Assert.Empty(Find<Chart>(second, "chartStatus").Series);
        }

        [Fact]
        public void NoQueryOrNoRecords_SaysSoAndDrawsNothing()
        {
            Task<string> box = CloseNextMessageBox();
            var form = Open<EQPStatusType>(null);
            Assert.True(Pump(() => !Worker(form).IsBusy));
            Assert.Equal("SQL content is None", box.Result);
            Assert.Empty(Find<Chart>(form, "chartStatus").Series);
            // With a null tuple the form stays open after the message, whereas the empty SQL text
            // below leads to the form being disposed.
            Assert.False(form.IsDisposed);

            box = CloseNextMessageBox();
            form = Open<EQPStatusType>(Tuple.Create("", DateTime.MinValue, DateTime.MaxValue));
            // The chart is taken while the form is still open, before the wait that ends with it
            // disposed.
            Chart chart = Find<Chart>(form, "chartStatus");
            Assert.True(Pump(() => !Worker(form).IsBusy && form.IsDisposed));
            Assert.Equal("SQL content is None", box.Result);
            Assert.Empty(chart.Series);

            box = CloseNextMessageBox();
            // Status 3 matches none of the fixture rows, so there are no records to chart.
            form = Load<EQPStatusType>(Query + " WHERE Status = 3");
            Assert.Equal("No status records found", box.Result);
            Assert.Empty(Find<Chart>(form, "chartStatus").Series);
        }

        [Fact]
        public void Closing_FreesTheTypeForANewFormOnceItsLoadEnds()
        {
            var first = Open<EQPStatusType>(Tuple.Create(Query, DateTime.MinValue, DateTime.MaxValue));
            first.Close();
            // Closing is expected to clear IsVisible at once, while IsComplete stays false until
            // the closed form's worker ends.
            Assert.False(FrmEQPStatusChart<EQPStatusType>.IsVisible);

            // The closed form's load has not completed yet, so a new form waits for it.
            Task<string> refused = CloseNextMessageBox();
            var second = Open<EQPStatusType>(Tuple.Create(Query, DateTime.MinValue, DateTime.MaxValue));
            Assert.Equal(Busy, refused.Result);

            // Once that load ends the type is free again, and a reload fills the second, refused
            // form with the three statuses.
            Assert.True(Pump(() => FrmEQPStatusChart<EQPStatusType>.IsComplete));
            ReLoad(second, Query);
            Assert.Equal(3, Find<Chart>(second, "chartStatus").Series[0].Points.Count);
        }

        [Fact]
        public void Theme_ColoursTheFormTitlesLegendsAreasAndLabels()
        {
            // CurrentTheme is static and shared by every test, so the finally block restores a
            // default theme.
            Theme.CurrentTheme = new Theme { FormForeColor = Color.White, FormBackColor = Color.Black };
            try
            {
                var form = Load<EQPStatusType>(Query);
                Chart chart = Find<Chart>(form, "chartStatus");
                Chart flow = Find<Chart>(form, "chartStatusFlow");

                Assert.Equal(new[] { Color.Black, Color.White }, new[] { form.BackColor, form.ForeColor });
                Assert.Equal(new[] { Color.White, Color.White, Color.Black, Color.Black }, new[] { chart.Titles[0].ForeColor, chart.Legends[0].ForeColor, chart.Legends[0].BackColor, chart.ChartAreas[0].BackColor });
                Assert.Equal(new[] { Color.White, Color.White }, new[] { flow.ChartAreas[0].AxisX.LabelStyle.ForeColor, flow.ChartAreas[0].AxisY.LabelStyle.ForeColor });
            }
            finally
            {
                Theme.CurrentTheme = new Theme();
            }
        }

        [Fact]
        public void StatusWithNoColour_IsLeftToThePalette()
        {
            // Pause, stored as 2, has no App.config colour. The doughnut point is therefore
            // expected to keep Color.Empty, leaving the palette to choose. The flow series gets
            // the Transparent that a missing setting yields.
            var form = Load<UncolouredStatusType>(Query);

            Assert.Equal(Color.Empty, Find<Chart>(form, "chartStatus").Series[0].Points.Single(p => p.AxisLabel == "Pause").Color);
            Assert.Equal(Color.Transparent, Find<Chart>(form, "chartStatusFlow").Series["Pause"].Color);
        }

        private static FrmEQPStatusChart<TStatus> Open<TStatus>(Tuple<string, DateTime, DateTime> sql_time_Tuple)
            where TStatus : Enum
        {
            // BackgroundWorker raises its progress and completion events through the
            // SynchronizationContext current when it starts, so installing a Windows Forms one
            // brings them back to this thread, where Pump processes them.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var form = new FrmEQPStatusChart<TStatus>(sql_time_Tuple);
            form.Show();
            return form;
        }

        private static FrmEQPStatusChart<TStatus> Load<TStatus>(string sql)
            where TStatus : Enum
        {
            var form = Open<TStatus>(Tuple.Create(sql, DateTime.MinValue, DateTime.MaxValue));
            // Pump gives false after ten seconds, which fails the test instead of hanging it.
            Assert.True(Pump(() => !Worker(form).IsBusy));
            return form;
        }

        private static void ReLoad(FrmEQPStatusChart<EQPStatusType> form, string sql)
        {
            form.FrmEQPStatusChart_ReLoad(Tuple.Create(sql, DateTime.MinValue, DateTime.MaxValue));
            Assert.True(Pump(() => !Worker(form).IsBusy));
        }

        private static BackgroundWorker Worker(Form form)
        {
            // The worker is the private field bwStatus, and if that name changes GetField returns
            // null and every wait here throws.
            return (BackgroundWorker)form.GetType().GetField("bwStatus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Nested controls are searched too, and Single throws unless exactly one control has
            // the name.
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Pumps this thread's messages until done, for ten seconds at most.
        /// </summary>
        private static bool Pump(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // One more pass after the loop runs messages already queued, and then the condition is
            // read again for the result.
            Application.DoEvents();
            return done();
        }

        /// <summary>
        /// A message box is a form of its own, on the thread that showed it.
        /// </summary>
        private static Form FindMessageBox(Form except = null)
        {
            try
            {
                // ToArray takes a snapshot because boxes opened on other threads change OpenForms.
                // IsHandleCreated ensures Invoke can reach the box, and except skips a box that is
                // being held.
                return Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f != except && f.IsHandleCreated);
            }
            catch (InvalidOperationException)
            {
                // Another thread opened or closed a form meanwhile.
                return null;
            }
        }

        /// <summary>
        /// Closes the next message box that opens within ten seconds, from another thread, since
        /// one shown by this thread blocks it, and gives its text.
        /// </summary>
        private static Task<string> CloseNextMessageBox(Form except = null)
        {
            // Polls every 20 ms, and if no box appears within ten seconds the task gives null,
            // which fails the comparison with the expected text.
            return Task.Run(() =>
            {
                Stopwatch watch = Stopwatch.StartNew();
                Form box;
                while ((box = FindMessageBox(except)) == null && watch.Elapsed < TimeSpan.FromSeconds(10))
                {
                    Thread.Sleep(20);
                }
                return box == null ? null : Close(box);
            });
        }

        private static string Close(Form box)
        {
            // The text comes from the box's private field msgbox_text, and Close is marshalled to
            // the box's own thread because a form may only be closed there.
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.Invoke(new Action(box.Close));
            return text;
        }

        private static void Insert(params (string, EQPStatusType)[] rows)
        {
            foreach (var row in rows)
            {
                // The VALUES list names no columns, so the schema must put the time first and the
                // status second, with the enum stored as its int.
                Execute("INSERT INTO EQPCurrentStatus VALUES (@p0, @p1)", DateTime.Parse(row.Item1), (int)row.Item2);
            }
        }

        private static void Execute(string sql, params object[] values)
        {
            // Each statement opens its own connection with the same connection string the program
            // reads.
            using (DbConnection connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                connection.ConnectionString = ConfigurationManager.ConnectionStrings["Dispenser"].ConnectionString;
                connection.Open();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    // Values bind by position to @p0, @p1 and so on.
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
