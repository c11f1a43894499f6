/*
 * About dialog that fills its labels from a Registration and a description passed to the
 * constructor: tool name, description, registered or evaluation status, and MAC address; OK closes
 * it with DialogResult.OK, and Enter does too.
 */
using System;
using System.Windows.Forms;

namespace EvnoMex
{
    public class FormAbout : System.Windows.Forms.Form
    {
        #region Windows Form Designer generated code

        private System.Windows.Forms.Label label_Tool;
        private System.Windows.Forms.Label label_Description;
        private System.Windows.Forms.Label label_License;
        private System.Windows.Forms.Label label_MacAddress;
        private System.Windows.Forms.Button button_OK;
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label_Tool = new System.Windows.Forms.Label();
            this.label_Description = new System.Windows.Forms.Label();
            this.label_License = new System.Windows.Forms.Label();
            this.label_MacAddress = new System.Windows.Forms.Label();
            this.button_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_Tool
            // 
            this.label_Tool.AutoSize = true;
            this.label_Tool.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.label_Tool.Location = new System.Drawing.Point(12, 12);
            this.label_Tool.Name = "label_Tool";
            this.label_Tool.Size = new System.Drawing.Size(60, 16);
            this.label_Tool.TabIndex = 0;
            // 
            // label_Description
            // 
            this.label_Description.AutoSize = true;
            this.label_Description.Location = new System.Drawing.Point(12, 40);
            this.label_Description.Name = "label_Description";
            this.label_Description.Size = new System.Drawing.Size(60, 13);
            this.label_Description.TabIndex = 1;
            // 
            // label_License
            // 
            this.label_License.AutoSize = true;
            this.label_License.Location = new System.Drawing.Point(12, 64);
            this.label_License.Name = "label_License";
            this.label_License.Size = new System.Drawing.Size(60, 13);
            this.label_License.TabIndex = 2;
            // 
            // label_MacAddress
            // 
            this.label_MacAddress.AutoSize = true;
            this.label_MacAddress.Location = new System.Drawing.Point(12, 88);
            this.label_MacAddress.Name = "label_MacAddress";
            this.label_MacAddress.Size = new System.Drawing.Size(60, 13);
            this.label_MacAddress.TabIndex = 3;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(297, 112);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 4;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            // 
            // FormAbout
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 147);
            this.Controls.Add(this.label_Tool);
            this.Controls.Add(this.label_Description);
            this.Controls.Add(this.label_License);
            this.Controls.Add(this.label_MacAddress);
            this.Controls.Add(this.button_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        //Constructor
        public FormAbout(Registration registration, string description)
        {
            // InitializeComponent must run first, because it creates the labels; setting their
            // text before it would hit null fields.
            InitializeComponent();
            // Only the first entry of ToolName is shown.
            label_Tool.Text = registration.ToolName[0];
            label_Description.Text = description;
            label_License.Text = (registration.OkFullFunctionality ? "Registered copy." : "Evaluation version: this copy is not registered.");
            label_MacAddress.Text = "MAC address: " + registration.MacAddress;
        }
    }
}
