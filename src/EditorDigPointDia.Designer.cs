namespace Shuggy
{
    partial class EditorDigPointDia
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.OK = new System.Windows.Forms.Button();
            this.setArea0 = new System.Windows.Forms.Button();
            this.setArea1 = new System.Windows.Forms.Button();
            this.addPath0 = new System.Windows.Forms.Button();
            this.addPath1 = new System.Windows.Forms.Button();
            this.removePath1 = new System.Windows.Forms.Button();
            this.removePath0 = new System.Windows.Forms.Button();
            this.removeArea1 = new System.Windows.Forms.Button();
            this.removeArea0 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // OK
            // 
            this.OK.Location = new System.Drawing.Point(86, 166);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(139, 25);
            this.OK.TabIndex = 8;
            this.OK.Text = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // setArea0
            // 
            this.setArea0.Location = new System.Drawing.Point(14, 25);
            this.setArea0.Name = "setArea0";
            this.setArea0.Size = new System.Drawing.Size(139, 26);
            this.setArea0.TabIndex = 9;
            this.setArea0.Text = "Add red area";
            this.setArea0.UseVisualStyleBackColor = true;
            this.setArea0.Click += new System.EventHandler(this.setArea0_Click);
            // 
            // setArea1
            // 
            this.setArea1.Location = new System.Drawing.Point(14, 57);
            this.setArea1.Name = "setArea1";
            this.setArea1.Size = new System.Drawing.Size(139, 26);
            this.setArea1.TabIndex = 10;
            this.setArea1.Text = "Add blue area";
            this.setArea1.UseVisualStyleBackColor = true;
            this.setArea1.Click += new System.EventHandler(this.setArea1_Click);
            // 
            // addPath0
            // 
            this.addPath0.Location = new System.Drawing.Point(159, 25);
            this.addPath0.Name = "addPath0";
            this.addPath0.Size = new System.Drawing.Size(139, 26);
            this.addPath0.TabIndex = 11;
            this.addPath0.Text = "Add red area path";
            this.addPath0.UseVisualStyleBackColor = true;
            this.addPath0.Click += new System.EventHandler(this.addPath0_Click);
            // 
            // addPath1
            // 
            this.addPath1.Location = new System.Drawing.Point(159, 57);
            this.addPath1.Name = "addPath1";
            this.addPath1.Size = new System.Drawing.Size(139, 26);
            this.addPath1.TabIndex = 12;
            this.addPath1.Text = "Add blue area path";
            this.addPath1.UseVisualStyleBackColor = true;
            this.addPath1.Click += new System.EventHandler(this.addPath1_Click);
            // 
            // removePath1
            // 
            this.removePath1.Location = new System.Drawing.Point(159, 121);
            this.removePath1.Name = "removePath1";
            this.removePath1.Size = new System.Drawing.Size(139, 26);
            this.removePath1.TabIndex = 14;
            this.removePath1.Text = "Remove blue area paths";
            this.removePath1.UseVisualStyleBackColor = true;
            this.removePath1.Click += new System.EventHandler(this.removePath1_Click);
            // 
            // removePath0
            // 
            this.removePath0.Location = new System.Drawing.Point(159, 89);
            this.removePath0.Name = "removePath0";
            this.removePath0.Size = new System.Drawing.Size(139, 26);
            this.removePath0.TabIndex = 13;
            this.removePath0.Text = "Remove red area paths";
            this.removePath0.UseVisualStyleBackColor = true;
            this.removePath0.Click += new System.EventHandler(this.removePath0_Click);
            // 
            // removeArea1
            // 
            this.removeArea1.Location = new System.Drawing.Point(14, 121);
            this.removeArea1.Name = "removeArea1";
            this.removeArea1.Size = new System.Drawing.Size(139, 26);
            this.removeArea1.TabIndex = 16;
            this.removeArea1.Text = "Remove blue areas";
            this.removeArea1.UseVisualStyleBackColor = true;
            this.removeArea1.Click += new System.EventHandler(this.removeArea1_Click);
            // 
            // removeArea0
            // 
            this.removeArea0.Location = new System.Drawing.Point(14, 89);
            this.removeArea0.Name = "removeArea0";
            this.removeArea0.Size = new System.Drawing.Size(139, 26);
            this.removeArea0.TabIndex = 15;
            this.removeArea0.Text = "Remove red areas";
            this.removeArea0.UseVisualStyleBackColor = true;
            this.removeArea0.Click += new System.EventHandler(this.removeArea0_Click);
            // 
            // EditorDigPointDia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(316, 209);
            this.Controls.Add(this.removeArea1);
            this.Controls.Add(this.removeArea0);
            this.Controls.Add(this.removePath1);
            this.Controls.Add(this.removePath0);
            this.Controls.Add(this.addPath1);
            this.Controls.Add(this.addPath0);
            this.Controls.Add(this.setArea1);
            this.Controls.Add(this.setArea0);
            this.Controls.Add(this.OK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditorDigPointDia";
            this.Text = "EditorDigPointDia";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.Button setArea0;
        private System.Windows.Forms.Button setArea1;
        private System.Windows.Forms.Button addPath0;
        private System.Windows.Forms.Button addPath1;
        private System.Windows.Forms.Button removePath1;
        private System.Windows.Forms.Button removePath0;
        private System.Windows.Forms.Button removeArea1;
        private System.Windows.Forms.Button removeArea0;

    }
}
