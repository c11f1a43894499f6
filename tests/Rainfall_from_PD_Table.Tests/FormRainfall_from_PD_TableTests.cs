/*
 * Each test drives the window through its private controls, found by field name with reflection,
 * and through their protected event methods, the same way user input would. Modal message boxes
 * and file dialogs block the calling code, so AnswerDialog starts a timer before opening one; the
 * timer then reads the dialog's text and answers or closes it. Outputs go to a temporary folder
 * and are read back as csv lines. Usage records go to the toolbox folder in the user's documents.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvnoMex;
using Xunit;

namespace EvnoMex.Tests
{
    // The form is driven through its controls and events, as the program joins them; dialogs are answered by a timer.
    public class FormRainfall_from_PD_TableTests
    {
        /// <summary>
        /// Evaluated once, when the class is first used; CreateDirectory returns the existing
        /// folder if it is already there.
        /// </summary>
        static readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Rainfall_from_PD_Table.Tests")).FullName;

        static T Get<T>(FormRainfall_from_PD_Table form, string name)
        {
            // GetField returns null for a misspelt or renamed field, so the call then throws
            // NullReferenceException rather than giving a wrong control.
            return (T)typeof(FormRainfall_from_PD_Table).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        static void Raise(Control control, string onEvent, EventArgs e)
        {
            // The method is looked up by the runtime type of e, so the EventArgs subclass must
            // match the parameter exactly, e.g. KeyEventArgs for OnKeyDown.
            control.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        // runs open; the dialog it shows is answered (or else closed) by a timer; returns what the dialog says
        static string AnswerDialog(Action open, Action<Form> answer = null)
        {
            string text = null;
            // A Windows Forms timer ticks on the UI thread, and it only gets to do so while the
            // dialog's modal loop is pumping messages.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                // Ticks before the dialog appears do nothing and keep the timer running.
                if (dialog == null) return;
                timer.Stop();
                // If this field is missing, the text is built from the texts of the dialog's
                // top-level controls, joined by line breaks.
                FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance); // Mono's MessageBox
                text = (message != null ? (string)message.GetValue(dialog) : string.Join("\n", dialog.Controls.Cast<Control>().Select(c => c.Text)));
                if (answer != null) answer(dialog); else dialog.Close();
            };
            timer.Start();
            // Blocks until the dialog is closed. If open shows no dialog, it returns before any
            // tick and the result is null.
            open();
            timer.Dispose();
            return text;
        }

        static FormRainfall_from_PD_Table OpenWindow()
        {
            FormRainfall_from_PD_Table form = new FormRainfall_from_PD_Table(new string[0]);
            form.Show();
            // Handles the messages queued by Show before the test reads or sets controls.
            Application.DoEvents();
            return form;
        }

        static void FillTable(FormRainfall_from_PD_Table form, string[,] table)
        {
            Get<NumericUpDown>(form, "numericUpDown_nRow").Value = table.GetLength(0);
            // The first grid column holds durations, so a table with one depth column sets nCol to
            // 1.
            Get<NumericUpDown>(form, "numericUpDown_nCol").Value = table.GetLength(1) - 1;
            DataGridView grid = Get<DataGridView>(form, "dataGridView_PD");
            // The DataGridView indexer takes the column first, then the row.
            for (int kr = 0; kr < table.GetLength(0); kr++)
                for (int kc = 0; kc < table.GetLength(1); kc++) grid[kc, kr].Value = table[kr, kc];
        }

        static void SetStorm(FormRainfall_from_PD_Table form, int unit, decimal duration, decimal step, decimal peak)
        {
            // unit is the index in the duration unit list, not a number of minutes.
            Get<ComboBox>(form, "comboBox_SDurUnit").SelectedIndex = unit;
            Get<NumericUpDown>(form, "numericUpDown_SDuration").Value = duration;
            Get<NumericUpDown>(form, "numericUpDown_STimeStep").Value = step;
            Get<NumericUpDown>(form, "numericUpDown_SPeakTime").Value = peak;
        }

        static void Create(FormRainfall_from_PD_Table form)
        {
            // Opens the Options tab first: PerformClick does nothing on a button that cannot be
            // selected, such as one on a hidden tab page.
            Get<TabControl>(form, "tabControl_PD").SelectedIndex = 1;
            Get<Button>(form, "button_Write").PerformClick();
        }

        // storm rows of the csv: time, then one value per column
        static double[][] ReadStorm(string csv)
        {
            // Skips the title and header lines and drops the trailing comma, so "  10,12," becomes
            // {10, 12}.
            return File.ReadAllLines(csv).Skip(2).Select(line => line.TrimEnd(',').Split(',')
                .Select(s => double.Parse(s, CultureInfo.CurrentCulture)).ToArray()).ToArray();
        }

        [Fact]
        public void CommandLine_WritesSampleStormAndLog()
        {
            string csv = Path.Combine(_dir, "storm.csv");
            File.Delete(csv);
            FormRainfall_from_PD_Table form = new FormRainfall_from_PD_Table(new[] { csv });

            // With an output path the constructor does its whole run and disposes the form, so
            // Main never calls Application.Run.
            Assert.True(form.IsDisposed);
            double[][] storm = ReadStorm(csv);
            Assert.Equal(13, storm.Length);
            double[] depth60 = { 1.14, 1.35, 1.58, 1.83 }, depth5 = { 0.34, 0.41, 0.48, 0.56 };
            // Each column's 60-minute depth must be spread so that the steps add up to it, with
            // the 5-minute depth falling on the 30-minute row.
            double[] peak = storm.Single(row => row[0] == 30);
            for (int kc = 0; kc < 4; kc++)
            {
                Assert.Equal(depth60[kc], storm.Sum(row => row[kc + 1]), 9);
                Assert.Equal(depth5[kc], peak[kc + 1], 9);
            }
            // Log.Open swaps the extension, so storm.csv gets storm.log in the same folder.
            Assert.StartsWith("Log file created by Rainfall_from_PD_Table.exe", File.ReadAllText(Path.Combine(_dir, "storm.log")));
        }

        [Fact]
        public void Window_ChosenOutput_GetsCsvAndLog()
        {
            FormRainfall_from_PD_Table form = OpenWindow();
            Assert.Equal("Rainfall Storm Hydrograph from Precipitation-Duration Table", form.Text);
            Assert.Equal(new[] { "Precipitation-Duration Table", "Options" },
                Get<TabControl>(form, "tabControl_PD").TabPages.Cast<TabPage>().Select(p => p.Text));
            FillTable(form, new[,] { { "10", "12" }, { "20", "18" } });
            SetStorm(form, 1, 20, 10, 10);
            string csv = Path.Combine(_dir, "window.csv");
            File.Delete(csv);

            Get<TabControl>(form, "tabControl_PD").SelectedIndex = 1;
            AnswerDialog(Get<Button>(form, "button_FileOut").PerformClick, dialog =>
            {
                // The editable combo box is where the dialog takes a typed file name.
                dialog.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = csv;
                dialog.AcceptButton.PerformClick();
            });
            ComboBox pathList = Get<ComboBox>(form, "comboBox_PathOut");
            // FilePathList puts the last folder used first, so the chosen folder comes before the
            // toolbox folder.
            Assert.Equal(new[] { _dir, Registration.GetGartenixToolboxPath() }, pathList.Items.Cast<string>());
            Assert.Equal(_dir, pathList.SelectedItem);
            Create(form);

            Assert.Equal("csv file created succesfully.", Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
            string[] lines = File.ReadAllLines(csv);
            // Cumulative depths 12 at 10 min and 18 at 20 min are written as step increments 12
            // and 6. With a 20-minute storm and a 10-minute step there are three rows, 0, 10 and
            // 20.
            Assert.Equal(new[] { "Synthetic Storm Hydrograph. Precipitation is in mm.", " Time(min),T01,", "  0,0,", "  10,12,", "  20,6," }, lines);
            string log = File.ReadAllText(Path.Combine(_dir, "window.log"));
            Assert.StartsWith("Log file created by Rainfall_from_PD_Table.exe", log);
            Assert.Contains("  20\t6\t", log);
            form.Close();
        }

        [Theory]
        [InlineData(1)] // Semilog: Log(D) vs P
        [InlineData(2)] // Log-Log: Log(D) vs Log(P)
        public void IntensityTable_InterpolatesWithTheChosenMethod(int method)
        {
            FormRainfall_from_PD_Table form = OpenWindow();
            Get<ComboBox>(form, "comboBox_PrecInt").SelectedIndex = 1; // mm / hour
            // Intensities in mm per hour times duration give depths: 60 × 10/60 = 10, 40 × 30/60 =
            // 20 and 25 × 60/60 = 25.
            FillTable(form, new[,] { { "10", "60" }, { "30", "40" }, { "60", "25" } }); // depths 10, 20, 25 mm
            SetStorm(form, 1, 60, 20, 20);
            Get<ComboBox>(form, "comboBox_InterpMethod").SelectedIndex = method;
            Create(form);

            double[][] storm = ReadStorm(Path.Combine(Get<ComboBox>(form, "comboBox_PathOut").SelectedItem.ToString(),
                Get<TextBox>(form, "textBox_NameOut").Text));
            // Between (10, 10) and (30, 20), semilog gives 10 + 10·ln2/ln3 ≈ 16.31. Log-log gives
            // 10·2^(ln2/ln3) ≈ 15.49.
            double p20 = (method == 1 ? 10 + 10 * Math.Log(20.0 / 10) / Math.Log(30.0 / 10) : 10 * Math.Pow(20.0 / 10, Math.Log(2) / Math.Log(30.0 / 10)));
            // The 60-minute storm must add up to the 60-minute depth of 25 mm, while its peak step
            // at 20 minutes holds the interpolated 20-minute depth.
            Assert.Equal(25, storm.Sum(row => row[1]), 9);
            Assert.Equal(p20, storm.Single(row => row[0] == 20)[1], 9);
            form.Close();
        }

        [Theory]
        [InlineData(1, 1, "", "At row= 2, column= 2; empty cell.")]
        [InlineData(0, 1, "abc", "At row= 1, column= 2; unable to parse 'abc'.")]
        [InlineData(1, 1, "0", "At row= 2, column= 2; non-positive value.")]
        [InlineData(1, 0, "5", "At row= 2; duration is not increasing monotonically.")]
        public void Create_RefusesBadTable(int row, int col, string value, string message)
        {
            FormRainfall_from_PD_Table form = OpenWindow();
            FillTable(form, new[,] { { "10", "12" }, { "20", "18" } });
            Get<DataGridView>(form, "dataGridView_PD")[col, row].Value = value;

            Assert.StartsWith(message, AnswerDialog(() => Create(form)));
            // Checking stops before writing starts, so the status keeps its first message and the
            // form is enabled again.
            Assert.Equal("Creating csv file ...", Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
            Assert.True(form.Enabled);
            form.Close();
        }

        [Fact]
        public void Grid_FollowsRowsColumnsAndUnit()
        {
            FormRainfall_from_PD_Table form = OpenWindow();
            DataGridView grid = Get<DataGridView>(form, "dataGridView_PD");
            Get<NumericUpDown>(form, "numericUpDown_nRow").Value = 3;
            Get<NumericUpDown>(form, "numericUpDown_nCol").Value = 3;
            Assert.Equal(3, grid.RowCount);
            Assert.Equal(new[] { "Duration", "T01", "T02", "T03" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
            Get<NumericUpDown>(form, "numericUpDown_nCol").Value = 2;
            // Lowering the column count removes the last depth column.
            Assert.Equal(3, grid.ColumnCount);

            Assert.False(Get<ComboBox>(form, "comboBox_PrecIntUnitT").Visible);
            Get<ComboBox>(form, "comboBox_PrecInt").SelectedIndex = 1;
            Assert.True(Get<ComboBox>(form, "comboBox_PrecIntUnitT").Visible);
            form.Close();
        }

        [Fact]
        public void Grid_PastesGrowingAndClearsAColumn()
        {
            FormRainfall_from_PD_Table form = OpenWindow();
            DataGridView grid = Get<DataGridView>(form, "dataGridView_PD");
            Get<NumericUpDown>(form, "numericUpDown_nRow").Value = 2;
            grid.SelectAll();
            // Three tab-separated values per line, for two rows.
            Clipboard.SetText("10\t1\t5\r\n20\t2\t6\r\n"); // as copied from Excel
            Raise(grid, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.V));

            // The test expects the duration column and two depth columns. The third pasted value
            // lands nowhere, and the third column is left null.
            Assert.Equal(3, grid.ColumnCount);
            Assert.Equal(new object[] { "10", "1", null, "20", "2", null },
                new[] { grid[0, 0], grid[1, 0], grid[2, 0], grid[0, 1], grid[1, 1], grid[2, 1] }.Select(c => c.Value is string ? ((string)c.Value).Trim() : c.Value));

            // Column index 1 with row index −1 is a click on the T01 header. After it, Delete
            // empties that column's cells to "" and leaves the durations.
            Raise(grid, "OnColumnHeaderMouseClick", new DataGridViewCellMouseEventArgs(1, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            Raise(grid, "OnKeyDown", new KeyEventArgs(Keys.Delete));
            Assert.Equal(new object[] { "10", "", "20", "" }, new[] { grid[0, 0].Value, grid[1, 0].Value, grid[0, 1].Value, grid[1, 1].Value });
            form.Close();
        }

        [Fact]
        public void Evaluation_RefusesMoreThanFiveRows()
        {
            FormRainfall_from_PD_Table form = OpenWindow();
            NumericUpDown nRow = Get<NumericUpDown>(form, "numericUpDown_nRow");

            Assert.Equal("Only 5 rows can be entered in the evaluation version.", AnswerDialog(() => nRow.Value = 6));
            // The refused value is put back to 5, and the grid keeps 5 rows.
            Assert.Equal(5, nRow.Value);
            Assert.Equal(5, Get<DataGridView>(form, "dataGridView_PD").RowCount);
            form.Close();
        }

        [Fact]
        public void About_SaysEvaluationVersion()
        {
            FormRainfall_from_PD_Table form = OpenWindow();
            // Registration.VerifyCodeInFile always leaves OkFullFunctionality false, and the test
            // expects the about text to name the evaluation version.
            string about = AnswerDialog(Get<ToolStripMenuItem>(form, "licenseToolStripMenuItem").PerformClick);

            Assert.Contains("Rainfall_from_PD_Table", about);
            Assert.Contains("Tool to create Rainfall Hydrograph from PD Table", about);
            Assert.Contains("Evaluation version", about);
            form.Close();
        }

        [Fact]
        public void Closing_RecordsUsage()
        {
            string usage = Path.Combine(Registration.GetGartenixToolboxPath(), "UsageTracking.txt");
            // The file is shared by every session and only grows, so the test counts the lines it
            // already has.
            int before = (File.Exists(usage) ? File.ReadAllLines(usage).Length : 0);
            FormRainfall_from_PD_Table form = OpenWindow();
            FillTable(form, new[,] { { "10", "12" }, { "20", "18" } });
            Create(form);
            form.Close();

            string[] lines = File.ReadAllLines(usage);
            Assert.Equal(before + 1, lines.Length);
            // UsageTracking.Record writes date, tool, MAC address and executions, separated by
            // commas. One Create counts as one execution.
            Assert.Matches(",Rainfall_from_PD_Table,.*,1$", lines.Last());
        }

        // the window handles a pressed Esc when it lets events through, before writing the csv
        [Fact]
        public void Escape_AbortsCreationAndTheNextOneRuns()
        {
            FormRainfall_from_PD_Table form = OpenWindow();
            FillTable(form, new[,] { { "10", "12" }, { "20", "18" } });
            ToolStripStatusLabel status = Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1");
            bool pressed = false;
            status.TextChanged += (s, e) =>
            {
                // pressed limits Esc to the first run, so the second Create can finish.
                if (!pressed && status.Text == "Writing csv file ...") Raise(form, "OnKeyDown", new KeyEventArgs(Keys.Escape));
                pressed |= (status.Text == "Writing csv file ...");
            };
            Create(form);
            // The abort re-enables the form and leaves no state that blocks the next run.
            Assert.Equal("Process aborted by user...", status.Text);
            Assert.True(form.Enabled);

            Create(form);
            Assert.Equal("csv file created succesfully.", status.Text);
            form.Close();
        }
    }
}
