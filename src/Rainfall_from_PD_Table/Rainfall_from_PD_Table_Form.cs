/*
 * Builds a synthetic storm hydrograph from a precipitation-duration table entered in a grid. It
 * writes every intermediate table to a log and the final series to a csv file. The constructor
 * sets unit defaults and output paths; when the program gets any command-line argument, it also
 * fills a sample table, writes to the path in the first argument and closes. button_Write_Click
 * runs the pipeline: readCell validates the grid, units become seconds-based factors, intensities
 * become accumulations, and accumulations are interpolated at the output times, differenced into
 * interval amounts and rearranged around the peak time. The grid helpers give whole-column
 * selection, Ctrl-V paste of tab-separated text and deletion, while _okChanging stops the path
 * combo box from reopening the dialog and _okEscPressed lets Escape abort a run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using EvnoMex;

namespace EvnoMex
{
    /// <summary>
    /// The tool's single window. The Precipitation-Duration Table tab holds the grid, with
    /// durations in column 0 and one further column per return period. The Options tab holds the
    /// storm parameters, the interpolation method and the output file.
    /// </summary>
    public class FormRainfall_from_PD_Table : System.Windows.Forms.Form
    {
        const int _nrMax = 5; //limit for trials
        int _lastClickedCol; // The last column clicked on the SelectionGrid.
        /// <summary>
        /// Supplies the entries of comboBox_PathOut; updateComboBox_Path refreshes it from a
        /// folder.
        /// </summary>
        FilePathList _pathList;
        /// <summary>
        /// While true, comboBox_PathOut_SelectedIndexChanged does nothing. This lets code refill or
        /// reselect the path list without clearing the file name and reopening the file dialog.
        /// </summary>
        bool _okChanging;
        /// <summary>
        /// Holds three FilePath slots: 0 is the executable's folder, 1 the last output folder
        /// chosen, and 2 the fallback folder used when no path is selected. Its OkFullFunctionality
        /// also gates the row limit.
        /// </summary>
        Registration _currentRegistration;
        /// <summary>
        /// Counts runs in nExecutions and is asked to Record when the form closes.
        /// </summary>
        UsageTracking _UT;
        /// <summary>
        /// Log of the latest run; abortOnEscape closes it if that run is cancelled.
        /// </summary>
        Log _logfile;
        /// <summary>
        /// True when the program was started with arguments. It stops the csv from being opened in
        /// Excel and is passed to the log's Close.
        /// </summary>
        bool _quietMode;
        /// <summary>
        /// Set by Escape in the form's KeyDown, cleared at the start of each run and polled by
        /// abortOnEscape.
        /// </summary>
        bool _okEscPressed;

        #region Windows Form Designer generated code

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem licenseToolStripMenuItem;
        private System.Windows.Forms.GroupBox groupBox_Out;
        private System.Windows.Forms.Label label_PathOut;
        private System.Windows.Forms.TextBox textBox_NameOut;
        private System.Windows.Forms.Button button_FileOut;
        private System.Windows.Forms.Label label_NameOut;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.OpenFileDialog openFileDialog_FileOut;
        private System.Windows.Forms.Button button_Write;
        private System.Windows.Forms.ComboBox comboBox_PathOut;
        private System.Windows.Forms.DataGridView dataGridView_PD;
        private System.Windows.Forms.Label label_nCol;
        private System.Windows.Forms.NumericUpDown numericUpDown_nCol;
        private System.Windows.Forms.Label label_Note;
        private System.Windows.Forms.TabControl tabControl_PD;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.GroupBox groupBox_SParam;
        private System.Windows.Forms.Label label_SPeakTime;
        private System.Windows.Forms.Label label_STimeStep;
        private System.Windows.Forms.Label label_SDuration;
        private System.Windows.Forms.ComboBox comboBox_PrecIntUnitT;
        private System.Windows.Forms.Label label_PrecIntUnit;
        private System.Windows.Forms.ComboBox comboBox_DurUnit;
        private System.Windows.Forms.Label label_DurUnit;
        private System.Windows.Forms.ComboBox comboBox_PrecInt;
        private System.Windows.Forms.Label label_PrecIntUnitT;
        private System.Windows.Forms.ComboBox comboBox_PrecIntUnit;
        private System.Windows.Forms.Label label_SDurUnit;
        private System.Windows.Forms.NumericUpDown numericUpDown_SPeakTime;
        private System.Windows.Forms.NumericUpDown numericUpDown_STimeStep;
        private System.Windows.Forms.NumericUpDown numericUpDown_SDuration;
        private System.Windows.Forms.ComboBox comboBox_SDurUnit;
        private System.Windows.Forms.NumericUpDown numericUpDown_nRow;
        private System.Windows.Forms.Label label_nRow;
        private System.Windows.Forms.GroupBox groupBox_OtherOp;
        private System.Windows.Forms.Label label_InterpMethod;
        private System.Windows.Forms.ComboBox comboBox_InterpMethod;
        private System.Windows.Forms.DataGridViewTextBoxColumn Duration;
        private System.Windows.Forms.DataGridViewTextBoxColumn T01;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases the designer's component container before the base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It wires the event handlers used below, including the form-level
        /// KeyDown that catches Escape because KeyPreview is on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormRainfall_from_PD_Table));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.licenseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox_Out = new System.Windows.Forms.GroupBox();
            this.comboBox_PathOut = new System.Windows.Forms.ComboBox();
            this.label_PathOut = new System.Windows.Forms.Label();
            this.textBox_NameOut = new System.Windows.Forms.TextBox();
            this.button_FileOut = new System.Windows.Forms.Button();
            this.label_NameOut = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.openFileDialog_FileOut = new System.Windows.Forms.OpenFileDialog();
            this.button_Write = new System.Windows.Forms.Button();
            this.dataGridView_PD = new System.Windows.Forms.DataGridView();
            this.Duration = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.T01 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label_nCol = new System.Windows.Forms.Label();
            this.numericUpDown_nCol = new System.Windows.Forms.NumericUpDown();
            this.label_Note = new System.Windows.Forms.Label();
            this.tabControl_PD = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.numericUpDown_nRow = new System.Windows.Forms.NumericUpDown();
            this.label_nRow = new System.Windows.Forms.Label();
            this.label_PrecIntUnitT = new System.Windows.Forms.Label();
            this.comboBox_PrecIntUnit = new System.Windows.Forms.ComboBox();
            this.comboBox_PrecInt = new System.Windows.Forms.ComboBox();
            this.comboBox_PrecIntUnitT = new System.Windows.Forms.ComboBox();
            this.label_PrecIntUnit = new System.Windows.Forms.Label();
            this.comboBox_DurUnit = new System.Windows.Forms.ComboBox();
            this.label_DurUnit = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox_OtherOp = new System.Windows.Forms.GroupBox();
            this.label_InterpMethod = new System.Windows.Forms.Label();
            this.comboBox_InterpMethod = new System.Windows.Forms.ComboBox();
            this.groupBox_SParam = new System.Windows.Forms.GroupBox();
            this.label_SDurUnit = new System.Windows.Forms.Label();
            this.numericUpDown_SPeakTime = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_STimeStep = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown_SDuration = new System.Windows.Forms.NumericUpDown();
            this.comboBox_SDurUnit = new System.Windows.Forms.ComboBox();
            this.label_SPeakTime = new System.Windows.Forms.Label();
            this.label_STimeStep = new System.Windows.Forms.Label();
            this.label_SDuration = new System.Windows.Forms.Label();
            this.menuStrip1.SuspendLayout();
            this.groupBox_Out.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_PD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_nCol)).BeginInit();
            this.tabControl_PD.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_nRow)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.groupBox_OtherOp.SuspendLayout();
            this.groupBox_SParam.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPeakTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_STimeStep)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SDuration)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.licenseToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.menuStrip1.Size = new System.Drawing.Size(507, 24);
            this.menuStrip1.TabIndex = 48;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // licenseToolStripMenuItem
            // 
            this.licenseToolStripMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.licenseToolStripMenuItem.Name = "licenseToolStripMenuItem";
            this.licenseToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
            this.licenseToolStripMenuItem.Text = "About";
            this.licenseToolStripMenuItem.Click += new System.EventHandler(this.licenseToolStripMenuItem_Click);
            // 
            // groupBox_Out
            // 
            this.groupBox_Out.Controls.Add(this.comboBox_PathOut);
            this.groupBox_Out.Controls.Add(this.label_PathOut);
            this.groupBox_Out.Controls.Add(this.textBox_NameOut);
            this.groupBox_Out.Controls.Add(this.button_FileOut);
            this.groupBox_Out.Controls.Add(this.label_NameOut);
            this.groupBox_Out.Location = new System.Drawing.Point(6, 6);
            this.groupBox_Out.Name = "groupBox_Out";
            this.groupBox_Out.Size = new System.Drawing.Size(463, 77);
            this.groupBox_Out.TabIndex = 1;
            this.groupBox_Out.TabStop = false;
            this.groupBox_Out.Text = "Output csv File";
            // 
            // comboBox_PathOut
            // 
            this.comboBox_PathOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PathOut.FormattingEnabled = true;
            this.comboBox_PathOut.Location = new System.Drawing.Point(46, 46);
            this.comboBox_PathOut.MaxDropDownItems = 1;
            this.comboBox_PathOut.Name = "comboBox_PathOut";
            this.comboBox_PathOut.Size = new System.Drawing.Size(411, 21);
            this.comboBox_PathOut.TabIndex = 3;
            this.comboBox_PathOut.SelectedIndexChanged += new System.EventHandler(this.comboBox_PathOut_SelectedIndexChanged);
            // 
            // label_PathOut
            // 
            this.label_PathOut.AutoSize = true;
            this.label_PathOut.Location = new System.Drawing.Point(8, 50);
            this.label_PathOut.Name = "label_PathOut";
            this.label_PathOut.Size = new System.Drawing.Size(32, 13);
            this.label_PathOut.TabIndex = 0;
            this.label_PathOut.Text = "Path:";
            // 
            // textBox_NameOut
            // 
            this.textBox_NameOut.Location = new System.Drawing.Point(68, 21);
            this.textBox_NameOut.Name = "textBox_NameOut";
            this.textBox_NameOut.ReadOnly = true;
            this.textBox_NameOut.Size = new System.Drawing.Size(346, 20);
            this.textBox_NameOut.TabIndex = 1;
            this.textBox_NameOut.Text = "Syntetic_Rainfall_Storm_Hydrograph.csv";
            // 
            // button_FileOut
            // 
            this.button_FileOut.Location = new System.Drawing.Point(420, 19);
            this.button_FileOut.Name = "button_FileOut";
            this.button_FileOut.Size = new System.Drawing.Size(37, 22);
            this.button_FileOut.TabIndex = 2;
            this.button_FileOut.Text = "...";
            this.button_FileOut.UseVisualStyleBackColor = true;
            this.button_FileOut.Click += new System.EventHandler(this.button_FileOut_Click);
            // 
            // label_NameOut
            // 
            this.label_NameOut.AutoSize = true;
            this.label_NameOut.Location = new System.Drawing.Point(8, 25);
            this.label_NameOut.Name = "label_NameOut";
            this.label_NameOut.Size = new System.Drawing.Size(57, 13);
            this.label_NameOut.TabIndex = 0;
            this.label_NameOut.Text = "File Name:";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar1,
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 284);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(507, 22);
            this.statusStrip1.TabIndex = 51;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(200, 16);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(16, 17);
            this.toolStripStatusLabel1.Text = "...";
            // 
            // openFileDialog_FileOut
            // 
            this.openFileDialog_FileOut.CheckFileExists = false;
            this.openFileDialog_FileOut.DefaultExt = "*.csv";
            this.openFileDialog_FileOut.FileName = "*.csv";
            this.openFileDialog_FileOut.Filter = "csv files|*.csv";
            this.openFileDialog_FileOut.Title = "csv file to create";
            // 
            // button_Write
            // 
            this.button_Write.Location = new System.Drawing.Point(349, 165);
            this.button_Write.Name = "button_Write";
            this.button_Write.Size = new System.Drawing.Size(114, 52);
            this.button_Write.TabIndex = 4;
            this.button_Write.Text = "Create Rainfall Hydrograph";
            this.button_Write.UseVisualStyleBackColor = true;
            this.button_Write.Click += new System.EventHandler(this.button_Write_Click);
            // 
            // dataGridView_PD
            // 
            this.dataGridView_PD.AllowUserToAddRows = false;
            this.dataGridView_PD.AllowUserToDeleteRows = false;
            this.dataGridView_PD.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView_PD.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_PD.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Duration,
            this.T01});
            this.dataGridView_PD.Location = new System.Drawing.Point(16, 73);
            this.dataGridView_PD.Name = "dataGridView_PD";
            this.dataGridView_PD.Size = new System.Drawing.Size(451, 134);
            this.dataGridView_PD.TabIndex = 3;
            this.dataGridView_PD.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_PD_ColumnHeaderMouseClick);
            this.dataGridView_PD.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_PD_KeyDown);
            // 
            // Duration
            // 
            this.Duration.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Duration.Frozen = true;
            this.Duration.HeaderText = "Duration";
            this.Duration.Name = "Duration";
            this.Duration.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Duration.Width = 53;
            // 
            // T01
            // 
            this.T01.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.T01.HeaderText = "T01";
            this.T01.Name = "T01";
            this.T01.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.T01.Width = 32;
            // 
            // label_nCol
            // 
            this.label_nCol.AutoSize = true;
            this.label_nCol.Location = new System.Drawing.Point(235, 48);
            this.label_nCol.Name = "label_nCol";
            this.label_nCol.Size = new System.Drawing.Size(181, 13);
            this.label_nCol.TabIndex = 53;
            this.label_nCol.Text = "Number of Columns (Return Periods):";
            // 
            // numericUpDown_nCol
            // 
            this.numericUpDown_nCol.Location = new System.Drawing.Point(422, 44);
            this.numericUpDown_nCol.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numericUpDown_nCol.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_nCol.Name = "numericUpDown_nCol";
            this.numericUpDown_nCol.Size = new System.Drawing.Size(45, 20);
            this.numericUpDown_nCol.TabIndex = 2;
            this.numericUpDown_nCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDown_nCol.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_nCol.ValueChanged += new System.EventHandler(this.numericUpDown_nCol_ValueChanged);
            // 
            // label_Note
            // 
            this.label_Note.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_Note.AutoSize = true;
            this.label_Note.Location = new System.Drawing.Point(13, 210);
            this.label_Note.Name = "label_Note";
            this.label_Note.Size = new System.Drawing.Size(267, 13);
            this.label_Note.TabIndex = 95;
            this.label_Note.Text = "Note: edit cells or use Ctrl-V to paste values from Excel.";
            // 
            // tabControl_PD
            // 
            this.tabControl_PD.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl_PD.Controls.Add(this.tabPage1);
            this.tabControl_PD.Controls.Add(this.tabPage2);
            this.tabControl_PD.Location = new System.Drawing.Point(12, 27);
            this.tabControl_PD.Name = "tabControl_PD";
            this.tabControl_PD.SelectedIndex = 0;
            this.tabControl_PD.Size = new System.Drawing.Size(483, 254);
            this.tabControl_PD.TabIndex = 55;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.numericUpDown_nRow);
            this.tabPage1.Controls.Add(this.label_nRow);
            this.tabPage1.Controls.Add(this.label_PrecIntUnitT);
            this.tabPage1.Controls.Add(this.comboBox_PrecIntUnit);
            this.tabPage1.Controls.Add(this.comboBox_PrecInt);
            this.tabPage1.Controls.Add(this.comboBox_PrecIntUnitT);
            this.tabPage1.Controls.Add(this.label_PrecIntUnit);
            this.tabPage1.Controls.Add(this.comboBox_DurUnit);
            this.tabPage1.Controls.Add(this.label_DurUnit);
            this.tabPage1.Controls.Add(this.label_nCol);
            this.tabPage1.Controls.Add(this.label_Note);
            this.tabPage1.Controls.Add(this.dataGridView_PD);
            this.tabPage1.Controls.Add(this.numericUpDown_nCol);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(475, 228);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Precipitation-Duration Table";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // numericUpDown_nRow
            // 
            this.numericUpDown_nRow.Location = new System.Drawing.Point(162, 44);
            this.numericUpDown_nRow.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numericUpDown_nRow.Name = "numericUpDown_nRow";
            this.numericUpDown_nRow.Size = new System.Drawing.Size(45, 20);
            this.numericUpDown_nRow.TabIndex = 105;
            this.numericUpDown_nRow.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDown_nRow.ValueChanged += new System.EventHandler(this.numericUpDown_nRows_ValueChanged);
            // 
            // label_nRow
            // 
            this.label_nRow.AutoSize = true;
            this.label_nRow.Location = new System.Drawing.Point(13, 48);
            this.label_nRow.Name = "label_nRow";
            this.label_nRow.Size = new System.Drawing.Size(143, 13);
            this.label_nRow.TabIndex = 104;
            this.label_nRow.Text = "Number of Rows (Durations):";
            // 
            // label_PrecIntUnitT
            // 
            this.label_PrecIntUnitT.AutoSize = true;
            this.label_PrecIntUnitT.Location = new System.Drawing.Point(362, 13);
            this.label_PrecIntUnitT.Name = "label_PrecIntUnitT";
            this.label_PrecIntUnitT.Size = new System.Drawing.Size(12, 13);
            this.label_PrecIntUnitT.TabIndex = 103;
            this.label_PrecIntUnitT.Text = "/";
            // 
            // comboBox_PrecIntUnit
            // 
            this.comboBox_PrecIntUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PrecIntUnit.FormattingEnabled = true;
            this.comboBox_PrecIntUnit.Items.AddRange(new object[] {
            "mm",
            "cm",
            "inch"});
            this.comboBox_PrecIntUnit.Location = new System.Drawing.Point(310, 9);
            this.comboBox_PrecIntUnit.MaxDropDownItems = 10;
            this.comboBox_PrecIntUnit.Name = "comboBox_PrecIntUnit";
            this.comboBox_PrecIntUnit.Size = new System.Drawing.Size(49, 21);
            this.comboBox_PrecIntUnit.TabIndex = 102;
            // 
            // comboBox_PrecInt
            // 
            this.comboBox_PrecInt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PrecInt.FormattingEnabled = true;
            this.comboBox_PrecInt.Items.AddRange(new object[] {
            "Precipitation",
            "Intensity"});
            this.comboBox_PrecInt.Location = new System.Drawing.Point(185, 9);
            this.comboBox_PrecInt.MaxDropDownItems = 10;
            this.comboBox_PrecInt.Name = "comboBox_PrecInt";
            this.comboBox_PrecInt.Size = new System.Drawing.Size(85, 21);
            this.comboBox_PrecInt.TabIndex = 101;
            this.comboBox_PrecInt.SelectedIndexChanged += new System.EventHandler(this.comboBox_PrecInt_SelectedIndexChanged);
            // 
            // comboBox_PrecIntUnitT
            // 
            this.comboBox_PrecIntUnitT.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PrecIntUnitT.FormattingEnabled = true;
            this.comboBox_PrecIntUnitT.Items.AddRange(new object[] {
            "sec",
            "min",
            "hour",
            "day"});
            this.comboBox_PrecIntUnitT.Location = new System.Drawing.Point(377, 9);
            this.comboBox_PrecIntUnitT.MaxDropDownItems = 10;
            this.comboBox_PrecIntUnitT.Name = "comboBox_PrecIntUnitT";
            this.comboBox_PrecIntUnitT.Size = new System.Drawing.Size(49, 21);
            this.comboBox_PrecIntUnitT.TabIndex = 99;
            // 
            // label_PrecIntUnit
            // 
            this.label_PrecIntUnit.AutoSize = true;
            this.label_PrecIntUnit.Location = new System.Drawing.Point(278, 13);
            this.label_PrecIntUnit.Name = "label_PrecIntUnit";
            this.label_PrecIntUnit.Size = new System.Drawing.Size(29, 13);
            this.label_PrecIntUnit.TabIndex = 98;
            this.label_PrecIntUnit.Text = "Unit:";
            // 
            // comboBox_DurUnit
            // 
            this.comboBox_DurUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_DurUnit.FormattingEnabled = true;
            this.comboBox_DurUnit.Items.AddRange(new object[] {
            "sec",
            "min",
            "hour",
            "day"});
            this.comboBox_DurUnit.Location = new System.Drawing.Point(86, 9);
            this.comboBox_DurUnit.MaxDropDownItems = 10;
            this.comboBox_DurUnit.Name = "comboBox_DurUnit";
            this.comboBox_DurUnit.Size = new System.Drawing.Size(49, 21);
            this.comboBox_DurUnit.TabIndex = 97;
            // 
            // label_DurUnit
            // 
            this.label_DurUnit.AutoSize = true;
            this.label_DurUnit.Location = new System.Drawing.Point(13, 13);
            this.label_DurUnit.Name = "label_DurUnit";
            this.label_DurUnit.Size = new System.Drawing.Size(70, 13);
            this.label_DurUnit.TabIndex = 96;
            this.label_DurUnit.Text = "Duration unit:";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox_OtherOp);
            this.tabPage2.Controls.Add(this.groupBox_SParam);
            this.tabPage2.Controls.Add(this.button_Write);
            this.tabPage2.Controls.Add(this.groupBox_Out);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(475, 228);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Options";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox_OtherOp
            // 
            this.groupBox_OtherOp.Controls.Add(this.label_InterpMethod);
            this.groupBox_OtherOp.Controls.Add(this.comboBox_InterpMethod);
            this.groupBox_OtherOp.Location = new System.Drawing.Point(225, 89);
            this.groupBox_OtherOp.Name = "groupBox_OtherOp";
            this.groupBox_OtherOp.Size = new System.Drawing.Size(244, 70);
            this.groupBox_OtherOp.TabIndex = 6;
            this.groupBox_OtherOp.TabStop = false;
            this.groupBox_OtherOp.Text = "Other options";
            // 
            // label_InterpMethod
            // 
            this.label_InterpMethod.AutoSize = true;
            this.label_InterpMethod.Location = new System.Drawing.Point(6, 23);
            this.label_InterpMethod.Name = "label_InterpMethod";
            this.label_InterpMethod.Size = new System.Drawing.Size(205, 13);
            this.label_InterpMethod.TabIndex = 104;
            this.label_InterpMethod.Text = "Interpolation Method for PD Table Values:";
            // 
            // comboBox_InterpMethod
            // 
            this.comboBox_InterpMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_InterpMethod.FormattingEnabled = true;
            this.comboBox_InterpMethod.Items.AddRange(new object[] {
            "Linear: D vs P",
            "Semilog: Log(D) vs P",
            "Log-Log: Log(D) vs Log(P)"});
            this.comboBox_InterpMethod.Location = new System.Drawing.Point(70, 39);
            this.comboBox_InterpMethod.MaxDropDownItems = 10;
            this.comboBox_InterpMethod.Name = "comboBox_InterpMethod";
            this.comboBox_InterpMethod.Size = new System.Drawing.Size(168, 21);
            this.comboBox_InterpMethod.TabIndex = 98;
            // 
            // groupBox_SParam
            // 
            this.groupBox_SParam.Controls.Add(this.label_SDurUnit);
            this.groupBox_SParam.Controls.Add(this.numericUpDown_SPeakTime);
            this.groupBox_SParam.Controls.Add(this.numericUpDown_STimeStep);
            this.groupBox_SParam.Controls.Add(this.numericUpDown_SDuration);
            this.groupBox_SParam.Controls.Add(this.comboBox_SDurUnit);
            this.groupBox_SParam.Controls.Add(this.label_SPeakTime);
            this.groupBox_SParam.Controls.Add(this.label_STimeStep);
            this.groupBox_SParam.Controls.Add(this.label_SDuration);
            this.groupBox_SParam.Location = new System.Drawing.Point(6, 89);
            this.groupBox_SParam.Name = "groupBox_SParam";
            this.groupBox_SParam.Size = new System.Drawing.Size(212, 128);
            this.groupBox_SParam.TabIndex = 5;
            this.groupBox_SParam.TabStop = false;
            this.groupBox_SParam.Text = "Synthetic Storm Time Series Parameters";
            // 
            // label_SDurUnit
            // 
            this.label_SDurUnit.AutoSize = true;
            this.label_SDurUnit.Location = new System.Drawing.Point(6, 23);
            this.label_SDurUnit.Name = "label_SDurUnit";
            this.label_SDurUnit.Size = new System.Drawing.Size(86, 13);
            this.label_SDurUnit.TabIndex = 104;
            this.label_SDurUnit.Text = "Time scale units:";
            // 
            // numericUpDown_SPeakTime
            // 
            this.numericUpDown_SPeakTime.DecimalPlaces = 2;
            this.numericUpDown_SPeakTime.Location = new System.Drawing.Point(98, 98);
            this.numericUpDown_SPeakTime.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDown_SPeakTime.Name = "numericUpDown_SPeakTime";
            this.numericUpDown_SPeakTime.Size = new System.Drawing.Size(79, 20);
            this.numericUpDown_SPeakTime.TabIndex = 101;
            this.numericUpDown_SPeakTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDown_SPeakTime.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
            // 
            // numericUpDown_STimeStep
            // 
            this.numericUpDown_STimeStep.DecimalPlaces = 2;
            this.numericUpDown_STimeStep.Location = new System.Drawing.Point(98, 72);
            this.numericUpDown_STimeStep.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDown_STimeStep.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numericUpDown_STimeStep.Name = "numericUpDown_STimeStep";
            this.numericUpDown_STimeStep.Size = new System.Drawing.Size(79, 20);
            this.numericUpDown_STimeStep.TabIndex = 100;
            this.numericUpDown_STimeStep.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDown_STimeStep.Value = new decimal(new int[] {
            25,
            0,
            0,
            131072});
            // 
            // numericUpDown_SDuration
            // 
            this.numericUpDown_SDuration.DecimalPlaces = 2;
            this.numericUpDown_SDuration.Location = new System.Drawing.Point(98, 46);
            this.numericUpDown_SDuration.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDown_SDuration.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numericUpDown_SDuration.Name = "numericUpDown_SDuration";
            this.numericUpDown_SDuration.Size = new System.Drawing.Size(79, 20);
            this.numericUpDown_SDuration.TabIndex = 99;
            this.numericUpDown_SDuration.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDown_SDuration.Value = new decimal(new int[] {
            24,
            0,
            0,
            0});
            this.numericUpDown_SDuration.ValueChanged += new System.EventHandler(this.numericUpDown_SDuration_ValueChanged);
            // 
            // comboBox_SDurUnit
            // 
            this.comboBox_SDurUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_SDurUnit.FormattingEnabled = true;
            this.comboBox_SDurUnit.Items.AddRange(new object[] {
            "sec",
            "min",
            "hour",
            "day"});
            this.comboBox_SDurUnit.Location = new System.Drawing.Point(98, 19);
            this.comboBox_SDurUnit.MaxDropDownItems = 10;
            this.comboBox_SDurUnit.Name = "comboBox_SDurUnit";
            this.comboBox_SDurUnit.Size = new System.Drawing.Size(49, 21);
            this.comboBox_SDurUnit.TabIndex = 98;
            // 
            // label_SPeakTime
            // 
            this.label_SPeakTime.AutoSize = true;
            this.label_SPeakTime.Location = new System.Drawing.Point(6, 103);
            this.label_SPeakTime.Name = "label_SPeakTime";
            this.label_SPeakTime.Size = new System.Drawing.Size(57, 13);
            this.label_SPeakTime.TabIndex = 54;
            this.label_SPeakTime.Text = "Peak time:";
            // 
            // label_STimeStep
            // 
            this.label_STimeStep.AutoSize = true;
            this.label_STimeStep.Location = new System.Drawing.Point(6, 77);
            this.label_STimeStep.Name = "label_STimeStep";
            this.label_STimeStep.Size = new System.Drawing.Size(56, 13);
            this.label_STimeStep.TabIndex = 0;
            this.label_STimeStep.Text = "Time step:";
            // 
            // label_SDuration
            // 
            this.label_SDuration.AutoSize = true;
            this.label_SDuration.Location = new System.Drawing.Point(6, 51);
            this.label_SDuration.Name = "label_SDuration";
            this.label_SDuration.Size = new System.Drawing.Size(80, 13);
            this.label_SDuration.TabIndex = 0;
            this.label_SDuration.Text = "Storm Duration:";
            // 
            // FormRainfall_from_PD_Table
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(507, 306);
            this.Controls.Add(this.tabControl_PD);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(523, 345);
            this.MinimumSize = new System.Drawing.Size(523, 345);
            this.Name = "FormRainfall_from_PD_Table";
            this.Text = "Rainfall Storm Hydrograph from Precipitation-Duration Table";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormRainfall_from_PD_Table_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormRainfall_from_PD_Table_KeyDown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.groupBox_Out.ResumeLayout(false);
            this.groupBox_Out.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_PD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_nCol)).EndInit();
            this.tabControl_PD.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_nRow)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.groupBox_OtherOp.ResumeLayout(false);
            this.groupBox_OtherOp.PerformLayout();
            this.groupBox_SParam.ResumeLayout(false);
            this.groupBox_SParam.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SPeakTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_STimeStep)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SDuration)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        //Constructor
        public FormRainfall_from_PD_Table(string[] args)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Starts with focus on the output file button; focus moves to the grid further down.
            this.ActiveControl = button_FileOut;

            // Keeps the path combo box handler quiet while updateComboBox_Path selects its first
            // item. Otherwise that selection would open the file dialog during construction.
            _okChanging = true;
            _currentRegistration = new Registration("Rainfall_from_PD_Table");
            // Three slots; slot 1 stays null until an output folder is chosen.
            _currentRegistration.FilePath = new string[3];
            _currentRegistration.FilePath[0] = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            _currentRegistration.FilePath[2] = Registration.GetGartenixToolboxPath();
            _UT = new UsageTracking(_currentRegistration.MacAddress, _currentRegistration.ToolName[0], _currentRegistration.FilePath[2]);
            _currentRegistration.VerifyCodeInFile();
            _pathList = new FilePathList();
            updateComboBox_Path(_currentRegistration.FilePath[2]);
            _okChanging = false;
            // Default units: durations in minutes, the table holds precipitation in mm, the
            // intensity time unit is hour and the storm time scale is hour. The indices follow the
            // sec, min, hour, day order that conv in button_Write_Click relies on.
            comboBox_DurUnit.SelectedIndex = 1;
            comboBox_PrecInt.SelectedIndex = 0;
            comboBox_PrecIntUnit.SelectedIndex = 0;
            comboBox_PrecIntUnitT.SelectedIndex = 2;
            comboBox_SDurUnit.SelectedIndex = 2;
            // Value is set before Minimum. This raises numericUpDown_nRows_ValueChanged, which
            // creates the first grid row from the designer's default minimum of 0.
            numericUpDown_nRow.Value = 1;
            numericUpDown_nRow.Minimum = 1;
            comboBox_InterpMethod.SelectedIndex = 0;
            dataGridView_PD.Focus(); //so that we can use ctrl-v paste to the grid

            // Any command-line argument switches to an unattended run, with args[0] taken as the
            // full output csv path.
            _quietMode = (args.Length > 0);
            if (_quietMode)
            {
                comboBox_PrecIntUnit.SelectedIndex = 2; //inches
                // Rows and columns must be set before the cells are filled, because the
                // ValueChanged handlers create them. Five rows stays within _nrMax, and four
                // columns add T02 to T04 after the designer's T01.
                numericUpDown_nRow.Value = 5;
                numericUpDown_nCol.Value = 4;
                dataGridView_PD.Rows[0].Cells[0].Value = "5";
                dataGridView_PD.Rows[1].Cells[0].Value = "10";
                dataGridView_PD.Rows[2].Cells[0].Value = "15";
                dataGridView_PD.Rows[3].Cells[0].Value = "30";
                dataGridView_PD.Rows[4].Cells[0].Value = "60";
                dataGridView_PD.Rows[0].Cells[1].Value = "0.34";
                dataGridView_PD.Rows[1].Cells[1].Value = "0.49";
                dataGridView_PD.Rows[2].Cells[1].Value = "0.6";
                dataGridView_PD.Rows[3].Cells[1].Value = "0.84";
                dataGridView_PD.Rows[4].Cells[1].Value = "1.14";
                dataGridView_PD.Rows[0].Cells[2].Value = "0.41";
                dataGridView_PD.Rows[1].Cells[2].Value = "0.59";
                dataGridView_PD.Rows[2].Cells[2].Value = "0.71";
                dataGridView_PD.Rows[3].Cells[2].Value = "0.99";
                dataGridView_PD.Rows[4].Cells[2].Value = "1.35";
                dataGridView_PD.Rows[0].Cells[3].Value = "0.48";
                dataGridView_PD.Rows[1].Cells[3].Value = "0.69";
                dataGridView_PD.Rows[2].Cells[3].Value = "0.83";
                dataGridView_PD.Rows[3].Cells[3].Value = "1.17";
                dataGridView_PD.Rows[4].Cells[3].Value = "1.58";
                dataGridView_PD.Rows[0].Cells[4].Value = "0.56";
                dataGridView_PD.Rows[1].Cells[4].Value = "0.8";
                dataGridView_PD.Rows[2].Cells[4].Value = "0.96";
                dataGridView_PD.Rows[3].Cells[4].Value = "1.35";
                dataGridView_PD.Rows[4].Cells[4].Value = "1.83";
                // Applies the output path only if its folder exists; otherwise the default file
                // name and path remain.
                button_FileOut_Click(args[0]);
                // A storm of 60 min in 5 min steps peaking at 30 min, which gives 13 output times.
                comboBox_SDurUnit.SelectedIndex = 1; //min
                numericUpDown_SDuration.Value = 60; //min
                numericUpDown_STimeStep.Value = 5; //min
                numericUpDown_SPeakTime.Value = 30; //min
                // Runs the whole pipeline synchronously, then closes the form.
                button_Write_Click(null, null);
                Close();
            }
        }

        /// <summary>
        /// Calls VerifyCodeInFile before handing the registration to the About dialog.
        /// </summary>
        private void licenseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _currentRegistration.VerifyCodeInFile();
            FormAbout dialog = new FormAbout(_currentRegistration, "Tool to create Rainfall Hydrograph from PD Table");
            dialog.ShowDialog();
        }

        ////----------------------------------------
        //// Form Evnt Handlers
        ////----------------------------------------
        private void updateComboBox_Path(string filePath)
        {
            // Cleared first so that an empty lookup leaves no stale paths.
            comboBox_PathOut.Items.Clear();
            string[] items = _pathList.updatePathList(filePath);
            if (items.Length > 0)
            {
                comboBox_PathOut.Items.AddRange(_pathList.updatePathList(filePath));
                // Widens only the drop-down list to the width FilePathList reports, and only when
                // that width is positive.
                if (_pathList.maxWidth > 0) comboBox_PathOut.DropDownWidth = _pathList.maxWidth;
                // Selecting index 0 raises comboBox_PathOut_SelectedIndexChanged, so callers set
                // _okChanging to keep it from opening the dialog.
                comboBox_PathOut.SelectedIndex = 0;
            }
        }

        //opens a dialog to choose the output file name and path
        private void button_FileOut_Click(object sender, EventArgs e)
        {
            // Blocks the path combo box handler while updateComboBox_Path reselects; without this,
            // the handler would call this method again.
            _okChanging = true;
            // Browsing starts in the selected output folder, falling back to registration slot 2
            // when nothing is selected.
            if ((comboBox_PathOut.SelectedIndex >= 0) && (comboBox_PathOut.Items.Count > 0))
            {
                openFileDialog_FileOut.InitialDirectory = comboBox_PathOut.Items[comboBox_PathOut.SelectedIndex].ToString();
            }
            else
            {
                if (_currentRegistration.FilePath[2] != null)
                {
                    openFileDialog_FileOut.InitialDirectory = _currentRegistration.FilePath[2];
                }
            }
            // Prefills the current name, or the *.csv pattern when a path change has cleared the
            // name.
            openFileDialog_FileOut.FileName = (textBox_NameOut.Text.Length > 0 ? textBox_NameOut.Text : "*.csv");
            toolStripStatusLabel1.Text = "Opening csv file ...";
            openFileDialog_FileOut.DefaultExt = ".csv";

            // Cancel leaves the name and path unchanged. Any other result goes through the string
            // overload, which also checks that the folder exists.
            if (openFileDialog_FileOut.ShowDialog() != DialogResult.Cancel)
            {
                button_FileOut_Click(openFileDialog_FileOut.FileName);
            }
            _okChanging = false;
        }

        //overloaded function:
        //sets the output file name and path
        private void button_FileOut_Click(string filename)
        {
            // Shared by the dialog and by quiet mode; it uses the same initial-directory choice as
            // the dialog overload.
            _okChanging = true;
            if ((comboBox_PathOut.SelectedIndex >= 0) && (comboBox_PathOut.Items.Count > 0))
            {
                openFileDialog_FileOut.InitialDirectory = comboBox_PathOut.Items[comboBox_PathOut.SelectedIndex].ToString();
            }
            else
            {
                if (_currentRegistration.FilePath[2] != null)
                {
                    openFileDialog_FileOut.InitialDirectory = _currentRegistration.FilePath[2];
                }
            }
            openFileDialog_FileOut.FileName = filename;
            toolStripStatusLabel1.Text = "Opening csv file ...";
            openFileDialog_FileOut.DefaultExt = ".csv";

            // A path whose folder does not exist is ignored silently. Otherwise the name goes to
            // the text box, the folder to registration slot 1, and the folder list is rebuilt
            // while _okChanging is still set.
            if (Directory.Exists(Path.GetDirectoryName(filename)))
            {
                textBox_NameOut.Text = Path.GetFileName(filename);
                string path = Path.GetDirectoryName(filename);
                _currentRegistration.FilePath[1] = path;
                updateComboBox_Path(path);
            }
            _okChanging = false;
        }

        /// <summary>
        /// Runs the whole calculation on the UI thread with the form disabled. Each loop checks
        /// abortOnEscape and returns on Escape; that method has already re-enabled the form. The
        /// worked numbers below use the quiet-mode table: 5 durations in min, 4 columns in inches,
        /// and a 60 min storm with a 5 min step.
        /// </summary>
        private void button_Write_Click(object sender, EventArgs e)
        {
            // Read the values of the table and check if they are coherent
            // (monotonic values of duration)
            this.Enabled = false;
            // Reset so that an Escape from an earlier run does not abort this one.
            _okEscPressed = false;
            toolStripStatusLabel1.Text = "Creating csv file ...";
            toolStripProgressBar1.Value = 0;
            toolStripProgressBar1.Maximum = 100;
            // Lets the status text and progress bar repaint before the blocking work starts.
            System.Windows.Forms.Application.DoEvents();

            // The grid has no new-row line because AllowUserToAddRows is off, so every row is
            // data. Column 0 holds durations, so nc counts only the return-period columns.
            int nr = dataGridView_PD.Rows.Count;
            int nc = dataGridView_PD.Columns.Count - 1;

            double[] durd = (new double[nr]); //durd=durations
            double[,] Pvals = (new double[nr, nc]);
            string sMessage = "";
            // Validation stops at the first bad cell by forcing the loop indices past their
            // bounds. sMessage then holds that error, or is empty when every cell read cleanly,
            // because readCell resets it on each call.
            for (int kr = 0; kr < nr; kr++)
            {
                if (abortOnEscape()) return;

                if (!readCell(kr, 0, ref durd[kr], out sMessage))
                {
                    kr = nr; //exit
                }
                else
                {
                    // Durations must strictly increase. Later steps divide by differences of
                    // consecutive durations and search the rows in order.
                    if ((kr > 0) && durd[kr] <= durd[kr - 1])
                    {
                        sMessage = "At row= " + (kr + 1).ToString() + "; duration is not increasing monotonically.";
                        kr = nr; //exit
                    }
                    else
                    {
                        for (int kc = 1; kc < nc + 1; kc++)
                        {
                            if (!readCell(kr, kc, ref Pvals[kr, kc - 1], out sMessage))
                            {
                                kc = nc + 1; //exit
                                kr = nr; //exit
                            }
                        }
                    }
                }
            }
            // Any message aborts before a log is opened and leaves the form enabled for editing.
            if (sMessage.Length > 0)
            {
                System.Windows.Forms.MessageBox.Show(sMessage + System.Environment.NewLine +
                    @"Fix the error in the PD table and try again", "Error Message",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Enabled = true;
                return;
            }
            // create the log file and write in the input data
            _logfile = new Log();
            _logfile.Open(comboBox_PathOut.SelectedItem.ToString(), textBox_NameOut.Text,
                    "Log file created by Rainfall_from_PD_Table.exe");
            _logfile.WriteLine("Precipitation-Duration Table:");
            _logfile.WriteLine(" " + label_DurUnit.Text + " " + comboBox_DurUnit.SelectedItem.ToString());
            // The "/ time unit" part is written only when the table holds intensities, matching
            // the visibility set by comboBox_PrecInt_SelectedIndexChanged.
            _logfile.WriteLine(" " + comboBox_PrecInt.SelectedItem.ToString() + " " + label_PrecIntUnit.Text +
                " " + comboBox_PrecIntUnit.SelectedItem.ToString() + (label_PrecIntUnitT.Visible ?
                label_PrecIntUnitT.Text + " "+ comboBox_PrecIntUnitT.SelectedItem.ToString() : ""));
            _logfile.WriteLine(" " + label_nRow.Text + " " + numericUpDown_nRow.Value.ToString());
            _logfile.WriteLine(" " + label_nCol.Text + " " + numericUpDown_nCol.Value.ToString());
            _logfile.Write(" ");
            // The header row uses the grid headers, so it lists Duration followed by T01 to Tnn.
            for (int kc = 0; kc < nc + 1; kc++) _logfile.Write(dataGridView_PD.Columns[kc].HeaderText + "\t"); // header line for col
            _logfile.WriteLine("");
            for (int kr = 0; kr < nr; kr++)
            {
                if (abortOnEscape()) return;

                _logfile.Write("  " + durd[kr].ToString() + "\t");
                for (int kc = 1; kc < dataGridView_PD.Columns.Count; kc++)
                {
                    _logfile.Write(Pvals[kr, kc - 1].ToString() + "\t");
                }
                _logfile.WriteLine("");
            }
            //write the syntetic storm parameters
            _logfile.WriteLine(groupBox_SParam.Text);
            _logfile.WriteLine(" " + label_SDurUnit.Text + " " + comboBox_SDurUnit.SelectedItem.ToString());
            _logfile.WriteLine(" " + label_SDuration.Text + " " + numericUpDown_SDuration.Value.ToString("0.##"));
            _logfile.WriteLine(" " + label_STimeStep.Text + " " + numericUpDown_STimeStep.Value.ToString("0.##"));
            _logfile.WriteLine(" " + label_SPeakTime.Text + " " + numericUpDown_SPeakTime.Value.ToString("0.##"));

            //other options
            _logfile.WriteLine(groupBox_OtherOp.Text);
            _logfile.WriteLine(" " + label_InterpMethod.Text + " " + comboBox_InterpMethod.SelectedItem.ToString());

            // Check for valid trial run
            _currentRegistration.VerifyCodeInFile();
            // Calculate derived variables
            //calculate convertion factors
            double[] conv = new double[] { 1, 0, 0, 0 };
            // Seconds per unit, in combo box order: sec 1, min 60, hour 3600, day 86400.
            conv[1] = conv[0] * 60;
            conv[2] = conv[1] * 60;
            conv[3] = conv[2] * 24;

            // Each factor turns one unit of its combo box into seconds, so the ratio of two
            // factors converts between their units.
            double iPD = conv[comboBox_DurUnit.SelectedIndex]; //P-D time interval factor
            double iPu = conv[comboBox_PrecIntUnitT.SelectedIndex]; //P-D time unit factor
            double iSD = conv[comboBox_SDurUnit.SelectedIndex]; //Synthetic Storm time interval factor

            // convert Intensity to Precipitation Accumulation
            if (comboBox_PrecInt.SelectedIndex == 1)
            {
                _logfile.WriteLine("Table of Precipitation(" + comboBox_PrecIntUnit.SelectedItem.ToString() + "):");
                _logfile.Write(" Time(" + comboBox_DurUnit.SelectedItem.ToString() + ")\t"); // header line for col
                for (int kc = 1; kc < nc + 1; kc++) _logfile.Write(dataGridView_PD.Columns[kc].HeaderText + "\t"); // header line for col
                _logfile.WriteLine("");
                // Accumulation equals intensity times duration, with the duration converted into
                // the intensity's time unit. With durations in min (60) and intensity in mm/hour
                // (3600) the factor is 1/60, so 30 mm/hour over 10 min gives 30 × 10 / 60 = 5 mm.
                // Pvals is overwritten, so every later step sees accumulations.
                double facturP = iPD/iPu;
                for (int kr = 0; kr < nr; kr++)
                {
                    if (abortOnEscape()) return;

                    _logfile.Write("  " + durd[kr].ToString("0.######") + "\t");
                    for (int kc = 0; kc < nc; kc++)
                    {
                        Pvals[kr, kc] *= durd[kr] * facturP;
                        _logfile.Write(Pvals[kr, kc].ToString("0.######") + "\t");
                    }
                    _logfile.WriteLine("");
                }
            }

            // Calculate Derivatives
            double[,] Pder = new double[nr, nc];
            _logfile.WriteLine("Table of derivatives, i.e. interval Intensity(" + comboBox_PrecIntUnit.SelectedItem.ToString() +
                "/" + comboBox_DurUnit.SelectedItem.ToString() + ") by interval:");
            _logfile.Write(" Time(" + comboBox_DurUnit.SelectedItem.ToString() + ")\t"); // header line for col
            for (int kc = 1; kc < nc + 1; kc++) _logfile.Write(dataGridView_PD.Columns[kc].HeaderText + "\t"); // header line for col
            _logfile.WriteLine("");
            for (int kr = 0; kr < nr; kr++)
            {
                if (abortOnEscape()) return;

                bool ok = true;
                _logfile.Write("  " + durd[kr].ToString("0.######"));
                // The first row's interval starts at zero, so its derivative is its accumulation
                // divided by its duration.
                double intv = durd[kr];
                if (kr > 0)
                {
                    intv -= durd[kr - 1];
                    _logfile.Write("-" + durd[kr - 1].ToString("0.######") + "\t");
                }
                _logfile.Write("\t");
                for (int kc = 0; kc < nc; kc++)
                {
                    // Example for quiet-mode column T01: row 0 gives 0.34 / 5 = 0.068 in/min, and
                    // row 1 gives (0.49 − 0.34) / 5 = 0.03 in/min.
                    Pder[kr, kc] = (Pvals[kr, kc] - (kr == 0 ? 0 : Pvals[kr - 1, kc])) / intv;
                    _logfile.Write(Pder[kr, kc].ToString("0.######") + "\t");
                    if (kr > 0)
                    {
                        // Flags the row when any column's interval intensity is higher than in the
                        // row above. These derivatives are only logged and only drive this
                        // warning.
                        if (Pder[kr, kc] > Pder[kr - 1, kc]) ok = false;
                    }
                }
                _logfile.WriteLine(ok ? "" : "\t Warning: derivatives not decreasing monotonically!");
            }

            //create time series for the synthetic storm hydrograph
            double deltaT = (double)numericUpDown_STimeStep.Value;
            // The count of output times includes both ends, so 60 / 5 = 12 steps give 13 times.
            // Dividing the decimal values before rounding keeps steps such as 0.25 exact: 24 /
            // 0.25 = 96, giving 97 times.
            int nt = (int)Math.Round(numericUpDown_SDuration.Value / numericUpDown_STimeStep.Value) + 1;
            // tsyn is in the storm time unit and is written as the time column of every later
            // table.
            double[] tsyn = Math1D.Linspace(0, deltaT, nt, true);
            // Converts storm times into table duration units. With the storm in hours and the
            // table in minutes the factor is 3600 / 60 = 60, so 0.25 h is looked up at 15 min.
            double factort = iSD / iPD;
            double[] tintP = Math1D.MultFactor(tsyn, factort); //times at which the precipitation must be calculated
            double[,] Psyn = new double[nt, nc];
            //cumulative precipitation at time series values
            _logfile.WriteLine("Cummulative Precipitation(" + comboBox_PrecIntUnit.SelectedItem.ToString() + 
                ") interpolated to the output time series values:");
            _logfile.Write(" Time(" + comboBox_SDurUnit.SelectedItem.ToString() + ")\t"); // header line for col
            for (int kc = 1; kc < nc + 1; kc++) _logfile.Write(dataGridView_PD.Columns[kc].HeaderText + "\t"); // header line for col
            _logfile.WriteLine("");
            // jr1 only moves forward across output times, which relies on tintP increasing; the
            // table is therefore scanned once in total.
            int jr1 = 0;
            for (int kt = 0; kt < nt; kt++)
            {
                if (abortOnEscape()) return;

                //find the row in the table where tintP lies
                while (jr1 < nr && durd[jr1] < tintP[kt]) jr1++;
                // jr1 is now the first row whose duration is at or beyond the time. Before the
                // first row, the accumulation is scaled from zero in proportion to time: 2.5 min
                // with 0.34 in at 5 min gives 0.17 in. Time zero also lands here, so the log
                // branches below never take the log of zero.
                if (jr1 == 0)
                {
                    for (int kc = 0; kc < nc; kc++)
                            Psyn[kt, kc] = Pvals[jr1, kc] * tintP[kt] / durd[jr1];
                }
                else
                {
                    // Times past the last duration keep the last accumulation, so their interval
                    // amounts come out as zero.
                    if (jr1 == nr)
                    {
                        for (int kc = 0; kc < nc; kc++)
                                Psyn[kt, kc] = Pvals[nr-1, kc]; //value outside of table, extrapolated as constant
                    }
                    else
                    {
                        for (int kc = 0; kc < nc; kc++)
                        {
                            // Otherwise the value lies between rows jr1 − 1 and jr1. It is
                            // interpolated against the plain durations, against log10 of the
                            // durations, or in log10 of both, with the log-log result raised back
                            // as a power of 10. Log-log relies on readCell having rejected
                            // non-positive values.
                            if (comboBox_InterpMethod.SelectedIndex == 0) //linear interpolation
                                Psyn[kt, kc] = Math0D.Interpolate(tintP[kt], durd[jr1 - 1], Pvals[jr1 - 1, kc],
                                    durd[jr1], Pvals[jr1, kc]);
                            else
                            {
                                if (comboBox_InterpMethod.SelectedIndex == 1)//log interpolation
                                    Psyn[kt, kc] = Math0D.Interpolate(Math.Log10(tintP[kt]),
                                            Math.Log10(durd[jr1 - 1]), Pvals[jr1 - 1, kc],
                                            Math.Log10(durd[jr1]), Pvals[jr1, kc]);
                                else
                                {
                                    if (comboBox_InterpMethod.SelectedIndex == 2)//log-log interpolation
                                        Psyn[kt, kc] = Math.Pow(10, Math0D.Interpolate(Math.Log10(tintP[kt]),
                                            Math.Log10(durd[jr1 - 1]), Math.Log10(Pvals[jr1 - 1, kc]),
                                            Math.Log10(durd[jr1]), Math.Log10(Pvals[jr1, kc])));
                                }
                            }
                        }
                    }
                }
                _logfile.Write("  " + tsyn[kt].ToString("0.######") + "\t");
                for (int kc = 0; kc < nc; kc++)
                {
                    _logfile.Write(Psyn[kt, kc].ToString("0.######") + "\t");
                }
                _logfile.WriteLine("");
            }

            //precipitation incremental at time series values
            double[,] Pint = new double[nt, nc];
            _logfile.WriteLine("Interval Precipitation(" + comboBox_PrecIntUnit.SelectedItem.ToString() + "):");
            _logfile.Write(" Time(" + comboBox_SDurUnit.SelectedItem.ToString() + ")\t"); // header line for col
            for (int kc = 1; kc < nc + 1; kc++) _logfile.Write(dataGridView_PD.Columns[kc].HeaderText + "\t"); // header line for col
            _logfile.WriteLine("");
            // The interval amount for step kt is the rise from time kt to time kt+1. There are
            // only nt − 1 intervals, so the last row of Pint stays zero.
            for (int kt = 0; kt < nt-1; kt++)
            {
                if (abortOnEscape()) return;

                _logfile.Write("  " + tsyn[kt].ToString("0.######") + "\t");
                for (int kc = 0; kc < nc; kc++)
                {
                    Pint[kt, kc] = Psyn[kt + 1, kc] - Psyn[kt, kc];
                    _logfile.Write(Pint[kt, kc].ToString("0.######") + "\t");
                }
                _logfile.WriteLine("");
            }
            // Triangular distribution of storm based on the defined peak
            double[,] storm = new double[nt, nc];
            // jt is the output index nearest the peak time: 30 / 5 = 6. Placements to the right
            // advance jt, and placements to the left walk kt0 down from jt − 1.
            int jt = (int)Math.Round((double)numericUpDown_SPeakTime.Value / deltaT);
            int kt0 = jt - 1;
            bool goRight = true;
            // Interval amounts are placed in their computed order: the first three at jt, jt+1 and
            // jt+2, then alternating left and right. With nt 13 and jt 6, Pint[0..2] go to 6, 7
            // and 8, Pint[3] to 5, Pint[4] to 9, Pint[5] to 4, and so on. When the chosen side has
            // no index left, that step uses the other side.
            for (int k = 0; k < nt; k++)
            {
                if (abortOnEscape()) return;

                // Re-evaluates the side for this step. A left turn becomes right when kt0 has
                // dropped below zero, and a right turn becomes left when jt has reached nt.
                if (!goRight) goRight = kt0 < 0;
                else goRight = jt < nt;
                int kp = goRight ? jt : kt0;
                for (int kc = 0; kc < nc; kc++)
                {
                    storm[kp, kc] = Pint[k, kc];
                }
                if (goRight) jt++; else kt0--;
                // Alternation starts only after the third placement, at k = 2.
                if (k > 1) goRight = !goRight;
            }
            _logfile.WriteLine("Synthetic Storm Hydrograph. Precipitation is in " + comboBox_PrecIntUnit.SelectedItem.ToString() + ".");
            _logfile.Write(" Time(" + comboBox_SDurUnit.SelectedItem.ToString() + ")\t"); // header line for col
            for (int kc = 1; kc < nc + 1; kc++) _logfile.Write(dataGridView_PD.Columns[kc].HeaderText + "\t"); // header line for col
            _logfile.WriteLine("");
            for (int kt = 0; kt < nt; kt++)
            {
                if (abortOnEscape()) return;

                _logfile.Write("  " + tsyn[kt].ToString("0.######") + "\t");
                for (int kc = 0; kc < nc; kc++)
                {
                    _logfile.Write(storm[kt, kc].ToString("0.######") + "\t");
                }
                _logfile.WriteLine("");
            }
            toolStripStatusLabel1.Text = "Hydrograph created.";
            _logfile.WriteLine(toolStripStatusLabel1.Text);
            // The calculation counts as 80% of the progress; writing the csv fills in the rest.
            toolStripProgressBar1.Value = (int)(toolStripProgressBar1.Maximum * 0.8);
            _logfile.Write("Writing " + textBox_NameOut.Text + " ...");
            toolStripStatusLabel1.Text = "Writing csv file ...";
            System.Windows.Forms.Application.DoEvents();
            try
            {
                // The csv goes to the selected folder under the text box name and overwrites any
                // existing file.
                string fpath = Path.Combine(comboBox_PathOut.SelectedItem.ToString(), textBox_NameOut.Text);
                StreamWriter OutFile = new StreamWriter(fpath, false);
                //write file
                OutFile.WriteLine("Synthetic Storm Hydrograph. Precipitation is in " + comboBox_PrecIntUnit.SelectedItem.ToString() + ".");
                OutFile.Write(" Time(" + comboBox_SDurUnit.SelectedItem.ToString() + "),"); // header line for col
                for (int kc = 1; kc < nc + 1; kc++) OutFile.Write(dataGridView_PD.Columns[kc].HeaderText + ","); // header line for col
                OutFile.WriteLine("");
                // Rows mirror the final log table but are comma-separated, use default number
                // formatting and end each value with a comma.
                for (int kt = 0; kt < nt; kt++)
                {
                    // An abort here closes the partly written file before returning.
                    if (abortOnEscape()) { OutFile.Close(); return; }

                    OutFile.Write("  " + tsyn[kt].ToString() + ",");
                    for (int kc = 0; kc < nc; kc++)
                    {
                        OutFile.Write(storm[kt, kc].ToString() + ",");
                    }
                    OutFile.WriteLine("");
                }
                OutFile.Close();
                _logfile.WriteLine("  created succesfully.");
                toolStripStatusLabel1.Text = "csv file created succesfully.";

                string DQ = '"'.ToString();
                // Opens the csv in Excel only for interactive runs. The path is wrapped in double
                // quotes so that a path containing spaces stays one argument.
                if (!_quietMode) System.Diagnostics.Process.Start("excel", DQ + fpath + DQ);

            }
            catch
            {
                // Any exception in the block above is logged as "not written", whether it came
                // from writing or from starting Excel. The run still completes below.
                _logfile.WriteLine(@"  not written.");
                toolStripStatusLabel1.Text = "csv file not created.";
            }
            toolStripProgressBar1.Value = toolStripProgressBar1.Maximum;
            // Counts every completed run, including those whose csv write failed.
            _UT.nExecutions++;
            _logfile.Close(!_quietMode);
            this.Enabled = true;
        }

        /// <summary>
        /// Reads one grid cell into f and returns true only for a parsed value above zero; zero and
        /// negative values are stored in f but reported. Carriage returns and line feeds are
        /// stripped, because pasted text keeps a "\r" on each line's last value. Any message is
        /// prefixed with 1-based positions, so an empty cell at (2, 0) gives "At row= 3, column= 1;
        /// empty cell."
        /// </summary>
        private bool readCell(int kr, int kc, ref double f, out string sMessage)
        {
            bool ok = false;
            sMessage = "";
            if (dataGridView_PD.Rows[kr].Cells[kc].Value == null) sMessage = "empty cell."; else
            {
                string s = dataGridView_PD.Rows[kr].Cells[kc].Value.ToString().Trim();
                s = s.Replace("\r", "").Replace("\n", "");
                if (s.Length == 0) sMessage = "empty cell."; else
                {
                    double f1;
                    // Parsing follows the current culture's number format.
                    if (Double.TryParse(s, out f1))
                    {
                        f = f1;
                        ok = (f1 > 0);
                        if (!ok) sMessage = "non-positive value.";
                    }
                    else sMessage = "unable to parse '" + s + "'.";
                }
            }
            if (sMessage.Length > 0) sMessage = "At row= " + (kr + 1).ToString() + ", column= " + (kc + 1).ToString() + "; " + sMessage;
            return ok;
        }

        /// <summary>
        /// When the user picks a path, the name is cleared and the file dialog opens for that
        /// folder. Selections made by code are ignored through _okChanging.
        /// </summary>
        private void comboBox_PathOut_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_okChanging)
            {
                textBox_NameOut.Text = "";
                button_FileOut_Click(null, null);
            }
        }

        /// <summary>
        /// Without full functionality the row count is pulled back to _nrMax with a notice. Setting
        /// Value here re-enters this handler with the capped value before the grid is resized.
        /// </summary>
        private void numericUpDown_nRows_ValueChanged(object sender, EventArgs e)
        {
            _currentRegistration.VerifyCodeInFile();
            if (!(_currentRegistration.OkFullFunctionality) && (numericUpDown_nRow.Value > _nrMax))
            {
                System.Windows.Forms.MessageBox.Show("Only " + (_nrMax).ToString() + " rows can be entered in the evaluation version.",
                    "Trial version notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                numericUpDown_nRow.Value = _nrMax;
            }
            // Growing adds empty rows at the bottom; shrinking drops the bottom rows together with
            // their values.
            if ((dataGridView_PD.RowCount) != (int)numericUpDown_nRow.Value) dataGridView_PD.RowCount = (int)numericUpDown_nRow.Value;
        }

        /// <summary>
        /// Keeps the grid's column count at nCol + 1, counting Duration. New columns are named from
        /// the current count, so with 2 columns the next one is T02. Removal always takes the last
        /// column, so values in the remaining columns stay.
        /// </summary>
        private void numericUpDown_nCol_ValueChanged(object sender, EventArgs e)
        {
            string st;
            if (numericUpDown_nCol.Value + 1 > dataGridView_PD.Columns.Count)
            {
                while (numericUpDown_nCol.Value + 1 > dataGridView_PD.Columns.Count)
                {
                    st = (dataGridView_PD.Columns.Count).ToString("00");
                    dataGridView_PD.Columns.Add("T" + st, "T" + st);
                    dataGridView_PD.Columns[dataGridView_PD.Columns.Count - 1].SortMode = DataGridViewColumnSortMode.NotSortable;
                    dataGridView_PD.Columns[dataGridView_PD.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                }
            }
            else
            {
                if (numericUpDown_nCol.Value + 1 < dataGridView_PD.Columns.Count)
                {
                    while (numericUpDown_nCol.Value + 1 < dataGridView_PD.Columns.Count)
                    {
                        dataGridView_PD.Columns.Remove(dataGridView_PD.Columns[dataGridView_PD.Columns.Count - 1].Name);
                    }
                }
            }
        }

        /// <summary>
        /// Makes header clicks select whole columns. Shift selects every column between the
        /// previous click and this one; Ctrl toggles one column and keeps the others. A plain click
        /// clears the grid and then toggles the clicked column, which always selects it because its
        /// cells were just cleared. Each branch ends with RemoveSingleCellSelection.
        /// </summary>
        private void dataGridView_PD_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (_lastClickedCol == -1) _lastClickedCol = e.ColumnIndex;
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift) // Range selection shift key is pressed
            {
                if (dataGridView_PD.Rows.Count > 0)
                {
                    dataGridView_PD.ClearSelection();
                    int icol = e.ColumnIndex;
                    int col1 = Math.Min(icol, _lastClickedCol);
                    int col2 = Math.Max(icol, _lastClickedCol);
                    for (int kc = col1; kc <= col2; kc++)
                    {
                        dataGridView_PD[kc, 0].Selected = true;
                        for (int kr = 1; kr < dataGridView_PD.Rows.Count; kr++)
                            dataGridView_PD[kc, kr].Selected = true;
                    }
                    RemoveSingleCellSelection();
                }
            }
            else
            {
                if ((Control.ModifierKeys & Keys.Control) == Keys.Control)  // Toggle selection CTRL key is pressed
                {
                    if (dataGridView_PD.Rows.Count > 0)
                    {
                        int icol = e.ColumnIndex;
                        // The whole column follows the new state of its first cell, so a partly
                        // selected column becomes fully selected or fully cleared.
                        dataGridView_PD[icol, 0].Selected = !dataGridView_PD[icol, 0].Selected;
                        for (int kr = 1; kr < dataGridView_PD.Rows.Count; kr++)
                            dataGridView_PD[icol, kr].Selected = dataGridView_PD[icol, 0].Selected;
                        RemoveSingleCellSelection();
                    }
                }
                else //toggle selection all column is clicked
                {
                    if (dataGridView_PD.Rows.Count > 0)
                    {
                        dataGridView_PD.ClearSelection();
                        int icol = e.ColumnIndex;
                        dataGridView_PD[icol, 0].Selected = !dataGridView_PD[icol, 0].Selected;
                        for (int kr = 1; kr < dataGridView_PD.Rows.Count; kr++)
                            dataGridView_PD[icol, kr].Selected = dataGridView_PD[icol, 0].Selected;
                        RemoveSingleCellSelection();
                    }
                }
            }
            // Kept as the anchor for the next Shift-click.
            _lastClickedCol = e.ColumnIndex;
        }

        /// <summary>
        /// Deselects every cell of any column that is not completely selected. After the call the
        /// selection holds only whole columns, and a lone selected cell elsewhere is dropped.
        /// </summary>
        private void RemoveSingleCellSelection()
        {
            for (int kc = 0; kc < dataGridView_PD.Columns.Count; kc++)
            {
                int nsel = 0;
                for (int kr = 0; kr < dataGridView_PD.Rows.Count; kr++)
                {
                    if (dataGridView_PD[kc, kr].Selected) nsel++;
                }
                if (nsel < dataGridView_PD.Rows.Count)
                {
                    for (int kr = 0; kr < dataGridView_PD.Rows.Count; kr++) dataGridView_PD[kc, kr].Selected = false;
                }
            }
        }

        // read pasted values from the clipboard
        private void dataGridView_PD_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Control && e.KeyCode == Keys.V)) PasteClipboardValue(dataGridView_PD);
            else
            {
                if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back) DeleteValue(dataGridView_PD);
            }
        }

        /// <summary>
        /// Pastes tab-separated clipboard text starting at the upper-left selected cell, growing
        /// the grid first if needed. Fully selected columns are emptied first. Then each value goes
        /// to its matching cell only if that cell exists, is editable and is selected.
        /// </summary>
        private void PasteClipboardValue(DataGridView dgView)
        {
            //Get the starting Cell
            if (dgView.SelectedCells.Count == 0) return;
            //List of selected cells by column
            List<int[]> all_selection = new List<int[]>();
            // Row indices selected in each column, used to find columns that are selected from top
            // to bottom.
            List<int>[] selection_by_col = new List<int>[dgView.Columns.Count];
            for (int col = 0; col < selection_by_col.Length; col++)
            {
                selection_by_col[col] = new List<int>();
            }

            //Add selected rows
            foreach (DataGridViewCell cell in dgView.SelectedCells)
            {
                //Selection with no pair order
                all_selection.Add(new int[] { cell.RowIndex, cell.ColumnIndex });
                //Selection in same column but different rows
                if (!selection_by_col[cell.ColumnIndex].Contains(cell.RowIndex)) //If was not added yet
                    selection_by_col[cell.ColumnIndex].Add(cell.RowIndex);
            }

            // Clipboard line i maps to grid row start + i, and value j to grid column start + j.
            DataGridViewCell startCell = GetStartCell(dgView);
            //Get the values from the clipboard
            Dictionary<int, Dictionary<int, string>> cbValue = ClipBoardValues(Clipboard.GetText());

            //Ensure that the grid has enough empty rows and columns
            if (numericUpDown_nRow.Value < startCell.RowIndex + cbValue.Keys.Count - 1) 
                numericUpDown_nRow.Value = startCell.RowIndex + cbValue.Keys.Count - 1;
            // The grid grows through the numeric controls so that their handlers add rows and
            // columns; row growth is still capped at _nrMax. For rows, text ending in a newline
            // splits into one extra empty line, so 3 copied rows give 4 lines and 0 + 4 − 1 = 3
            // rows. Columns count data columns only, so pasting Duration plus 4 values from column
            // 0 needs nCol = 0 + 5 − 1 = 4.
            if (numericUpDown_nCol.Value < startCell.ColumnIndex + cbValue[0].Keys.Count - 1)
                numericUpDown_nCol.Value = startCell.ColumnIndex + cbValue[0].Keys.Count - 1;

            //Delete the selected cells values (column per column)
            int minRowIndex = startCell.RowIndex;
            for (int col = 0; col < selection_by_col.Length; col++)
            {
                List<int> delete_cells_rows = selection_by_col[col];
                // Only columns selected on every row are cleared first, so no old values remain
                // below a shorter paste.
                if (delete_cells_rows.Count == dgView.Rows.Count) //Delete full column
                {
                    for (int row = 0; row < dgView.Rows.Count; row++)
                    {
                        DataGridViewCell dgCell = dgView[col, row];
                        dgCell.Value = null;
                    }
                }
            }

            //Paste the clipboard values in the selected cells
            foreach (int cb_row in cbValue.Keys)
            {
                int cb_column = startCell.ColumnIndex;

                foreach (int cb_col in cbValue[cb_row].Keys)
                {
                    if (cb_column <= dgView.Columns.Count - 1 && minRowIndex <= dgView.Rows.Count - 1 && !dgView.Columns[cb_column].ReadOnly)  //if the column don't even exist it doesnt paste a any of the values.
                    {
                        if (dgView[cb_column, minRowIndex].Selected) //if not selected dont paste any value
                        {
                            DataGridViewCell dgCell = dgView[cb_column, minRowIndex];
                            dgCell.Value = cbValue[cb_row][cb_col];
                        }
                    }
                    cb_column++;
                }
                minRowIndex++;
            }
        }

        /// <summary>
        /// Clears the selected editable cells to the empty string, which readCell reports as an
        /// empty cell just as it does null.
        /// </summary>
        private void DeleteValue(DataGridView dgView)
        {
            if (dgView.SelectedCells.Count == 0) return;
            //Delete the selected cells values (column per column)
            foreach (DataGridViewCell dgCell in dgView.SelectedCells)
            {
                if (!dgView.Columns[dgCell.ColumnIndex].ReadOnly)
                {
                    dgCell.Value = "";
                }
            }
        }
 
        /// <summary>
        /// Takes the smallest row and the smallest column over the selection independently, so the
        /// returned cell may itself be unselected. Cells (row 2, col 3) and (row 4, col 1) give row
        /// 2, col 1. Starting from the last indices keeps the result inside the grid.
        /// </summary>
        private DataGridViewCell GetStartCell(DataGridView dgView)
        {
            int row_min_index = dgView.Rows.Count - 1;
            int col_min_index = dgView.Columns.Count - 1;
            //Check each cell of the selection to get the starting (upper left) one
            foreach (DataGridViewCell dgCell in dgView.SelectedCells) //Selected cells loop
            {
                if (dgCell.RowIndex < row_min_index) row_min_index = dgCell.RowIndex; //Row index
                if (dgCell.ColumnIndex < col_min_index) col_min_index = dgCell.ColumnIndex; //Column index

            }
            return dgView[col_min_index, row_min_index]; //return the cell
        }

        /// <summary>
        /// Turns clipboard text into a map from line index to column index to text, splitting lines
        /// on "\n" and values on tabs. The "\r" of Windows line ends stays on each line's last
        /// value until readCell strips it. Split always returns at least one element, so entry 0
        /// exists even for empty text, which PasteClipboardValue reads through cbValue[0].
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> ClipBoardValues(string clipboardValue)
        {
            Dictionary<int, Dictionary<int, string>> returnDic = new Dictionary<int, Dictionary<int, string>>();

            //Get the lines from the clipboard
            string[] lines = clipboardValue.Split('\n');
            for (int i = 0; i <= lines.Length - 1; i++)
            {
                returnDic[i] = new Dictionary<int, string>();
                //To get the each value of the line
                string[] lineValues = lines[i].Split('\t');

                if (lineValues.Length == 0)
                    returnDic[i][0] = string.Empty;
                else
                {
                    for (int j = 0; j <= lineValues.Length - 1; j++)
                    {
                        returnDic[i][j] = lineValues[j];
                    }
                }

            }

            return returnDic;
        }


        /// <summary>
        /// The time unit in the table unit applies only to intensities (index 1). It is hidden for
        /// accumulated precipitation, where button_Write_Click skips the conversion.
        /// </summary>
        private void comboBox_PrecInt_SelectedIndexChanged(object sender, EventArgs e)
        {
            label_PrecIntUnitT.Visible = (comboBox_PrecInt.SelectedIndex == 1);
            comboBox_PrecIntUnitT.Visible = label_PrecIntUnitT.Visible;
        }

        /// <summary>
        /// Peak time and time step may not exceed the storm duration. Lowering Maximum also pulls a
        /// larger current value down to the new maximum.
        /// </summary>
        private void numericUpDown_SDuration_ValueChanged(object sender, EventArgs e)
        {
            numericUpDown_SPeakTime.Maximum = numericUpDown_SDuration.Value;
            numericUpDown_STimeStep.Maximum = numericUpDown_SDuration.Value;
        }


        /// <summary>
        /// Passes the usage data to Record each time the window closes.
        /// </summary>
        private void FormRainfall_from_PD_Table_FormClosing(object sender, FormClosingEventArgs e)
        {
            _UT.Record();
        }

        /// <summary>
        /// Called at the top of every calculation and writing loop. When Escape was pressed, it
        /// shows the abort, closes any open log and re-enables the form. The caller must then
        /// return at once, because the form's state has already been restored.
        /// </summary>
        private bool abortOnEscape()
        {
            if (_okEscPressed)
            {
                toolStripStatusLabel1.Text = "Process aborted by user...";
                if (_logfile != null) _logfile.Close(false);
                this.Enabled = true;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Receives keys before the focused control because KeyPreview is on, so Escape is seen
        /// wherever the focus is.
        /// </summary>
        private void FormRainfall_from_PD_Table_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                _okEscPressed = true;
            }
        }
    }
}
