/*
 * A dialog that edits an EditorSwitch's action and trigger type through two radio-button groups.
 * The constructor checks the buttons that match the switch's current values. The OK and link
 * buttons write the checked options back through UpdateSwitch and then close. Cancel closes
 * without writing. The link button also sets the public linking flag, which callers can read once
 * the dialog has closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SpriteSheetRuntime;

namespace Shuggy {
    internal class EditorSwitchDia : Form {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button linkButton;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.Button cancel;
        private System.Windows.Forms.RadioButton pushButton;
        private System.Windows.Forms.RadioButton checkButton;
        private System.Windows.Forms.RadioButton oneoffButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton edgeButton;
        private System.Windows.Forms.RadioButton repeatButton;
        private System.Windows.Forms.RadioButton continualButton;
        private RadioButton fiveSecButton;
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.linkButton = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.pushButton = new System.Windows.Forms.RadioButton();
            this.checkButton = new System.Windows.Forms.RadioButton();
            this.oneoffButton = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.fiveSecButton = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.edgeButton = new System.Windows.Forms.RadioButton();
            this.repeatButton = new System.Windows.Forms.RadioButton();
            this.continualButton = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // linkButton
            // 
            this.linkButton.Location = new System.Drawing.Point(51, 238);
            this.linkButton.Name = "linkButton";
            this.linkButton.Size = new System.Drawing.Size(135, 37);
            this.linkButton.TabIndex = 0;
            this.linkButton.Text = "Link to object";
            this.linkButton.UseVisualStyleBackColor = true;
            this.linkButton.Click += new System.EventHandler(this.linkButton_Click);
            // 
            // OK
            // 
            this.OK.Location = new System.Drawing.Point(36, 281);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(79, 22);
            this.OK.TabIndex = 8;
            this.OK.Text = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // cancel
            // 
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Location = new System.Drawing.Point(121, 281);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(79, 22);
            this.cancel.TabIndex = 7;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.cancel_Click);
            // 
            // pushButton
            // 
            this.pushButton.AutoSize = true;
            this.pushButton.Location = new System.Drawing.Point(16, 19);
            this.pushButton.Name = "pushButton";
            this.pushButton.Size = new System.Drawing.Size(166, 17);
            this.pushButton.TabIndex = 9;
            this.pushButton.TabStop = true;
            this.pushButton.Text = "Push button (it pops up again)";
            this.pushButton.UseVisualStyleBackColor = true;
            // 
            // checkButton
            // 
            this.checkButton.AutoSize = true;
            this.checkButton.Location = new System.Drawing.Point(16, 42);
            this.checkButton.Name = "checkButton";
            this.checkButton.Size = new System.Drawing.Size(176, 17);
            this.checkButton.TabIndex = 10;
            this.checkButton.TabStop = true;
            this.checkButton.Text = "Check button (clicks on and off)";
            this.checkButton.UseVisualStyleBackColor = true;
            // 
            // oneoffButton
            // 
            this.oneoffButton.AutoSize = true;
            this.oneoffButton.Location = new System.Drawing.Point(16, 65);
            this.oneoffButton.Name = "oneoffButton";
            this.oneoffButton.Size = new System.Drawing.Size(122, 17);
            this.oneoffButton.TabIndex = 11;
            this.oneoffButton.TabStop = true;
            this.oneoffButton.Text = "One-off (stays down)";
            this.oneoffButton.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pushButton);
            this.groupBox1.Controls.Add(this.oneoffButton);
            this.groupBox1.Controls.Add(this.checkButton);
            this.groupBox1.Location = new System.Drawing.Point(16, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(210, 91);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Action";
            // 
            // fiveSecButton
            // 
            this.fiveSecButton.AutoSize = true;
            this.fiveSecButton.Location = new System.Drawing.Point(16, 88);
            this.fiveSecButton.Name = "fiveSecButton";
            this.fiveSecButton.Size = new System.Drawing.Size(71, 17);
            this.fiveSecButton.TabIndex = 12;
            this.fiveSecButton.TabStop = true;
            this.fiveSecButton.Text = "5 Second";
            this.fiveSecButton.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.fiveSecButton);
            this.groupBox2.Controls.Add(this.edgeButton);
            this.groupBox2.Controls.Add(this.repeatButton);
            this.groupBox2.Controls.Add(this.continualButton);
            this.groupBox2.Location = new System.Drawing.Point(16, 109);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(210, 115);
            this.groupBox2.TabIndex = 13;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Trigger type";
            // 
            // edgeButton
            // 
            this.edgeButton.AutoSize = true;
            this.edgeButton.Location = new System.Drawing.Point(16, 19);
            this.edgeButton.Name = "edgeButton";
            this.edgeButton.Size = new System.Drawing.Size(106, 17);
            this.edgeButton.TabIndex = 9;
            this.edgeButton.TabStop = true;
            this.edgeButton.Text = "Activate on edge";
            this.edgeButton.UseVisualStyleBackColor = true;
            // 
            // repeatButton
            // 
            this.repeatButton.AutoSize = true;
            this.repeatButton.Location = new System.Drawing.Point(16, 65);
            this.repeatButton.Name = "repeatButton";
            this.repeatButton.Size = new System.Drawing.Size(143, 17);
            this.repeatButton.TabIndex = 11;
            this.repeatButton.TabStop = true;
            this.repeatButton.Text = "2 second repeat activate";
            this.repeatButton.UseVisualStyleBackColor = true;
            // 
            // continualButton
            // 
            this.continualButton.AutoSize = true;
            this.continualButton.Location = new System.Drawing.Point(16, 42);
            this.continualButton.Name = "continualButton";
            this.continualButton.Size = new System.Drawing.Size(117, 17);
            this.continualButton.TabIndex = 10;
            this.continualButton.TabStop = true;
            this.continualButton.Text = "Activate continually";
            this.continualButton.UseVisualStyleBackColor = true;
            // 
            // EditorSwitchDia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(242, 314);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.linkButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditorSwitchDia";
            this.Text = "EditorSwitchDia";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Stays false unless the dialog was closed through the link button.
        /// </summary>
        public bool linking;
        private EditorSwitch swich;

        /// <summary>
        /// A switch value with no matching radio button leaves its group unchecked. UpdateSwitch
        /// then keeps that field as it was.
        /// </summary>
        public EditorSwitchDia(EditorSwitch swich) {
             InitializeComponent();
             this.swich = swich;
             
            if(swich.action == Switch.Action.Push) {
                this.pushButton.Checked = true;
            }
            if(swich.action == Switch.Action.Check) {
                this.checkButton.Checked = true;
            }
            if(swich.action == Switch.Action.OneOff) {
                this.oneoffButton.Checked = true;
            }

            if(swich.trigger == Switch.TriggerType.Edge) {
                this.edgeButton.Checked = true;
            }
            if(swich.trigger == Switch.TriggerType.Continual) {
                this.continualButton.Checked = true;
            }
            if(swich.trigger == Switch.TriggerType.Repeat) {
                this.repeatButton.Checked = true;
            }
            if (swich.trigger == Switch.TriggerType.FiveSecond) {
                this.fiveSecButton.Checked = true;
            }
        }

        /// <summary>
        /// Writes the selection before closing, so the switch holds it once the dialog is gone.
        /// linking stays false.
        /// </summary>
        private void OK_Click(object sender, EventArgs e) {
            UpdateSwitch();
            Close();
        }

        /// <summary>
        /// Nothing is written back, so the switch keeps the values it had when the dialog opened.
        /// </summary>
        private void cancel_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Saves the selection before flagging the link, so both the settings and the link request
        /// survive the close.
        /// </summary>
        private void linkButton_Click(object sender, EventArgs e) {
            UpdateSwitch();
            linking = true;
            Close();
        }

        /// <summary>
        /// Radio buttons in one GroupBox exclude each other, so at most one branch per group runs.
        /// </summary>
        private void UpdateSwitch() {
            if (pushButton.Checked) {
                swich.action = Switch.Action.Push;
            }
            if (checkButton.Checked) {
                swich.action = Switch.Action.Check;
            }
            if (oneoffButton.Checked) {
                swich.action = Switch.Action.OneOff;
            }

            if (edgeButton.Checked) {
                swich.trigger = Switch.TriggerType.Edge;
            }
            if (continualButton.Checked) {
                swich.trigger = Switch.TriggerType.Continual;
            }
            if (repeatButton.Checked) {
                swich.trigger = Switch.TriggerType.Repeat;
            }
            if (fiveSecButton.Checked) {
                swich.trigger = Switch.TriggerType.FiveSecond;
            }

        }
    }
}
