namespace WinGeneral
{
    partial class FormMutiResultMsgBox
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxText = new System.Windows.Forms.TextBox();
            this.buttonYes = new System.Windows.Forms.Button();
            this.buttonAllYes = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
            this.buttonAllNo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxText
            // 
            this.textBoxText.Location = new System.Drawing.Point(12, 12);
            this.textBoxText.Multiline = true;
            this.textBoxText.Name = "textBoxText";
            this.textBoxText.ReadOnly = true;
            this.textBoxText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxText.Size = new System.Drawing.Size(505, 302);
            this.textBoxText.TabIndex = 0;
            // 
            // buttonYes
            // 
            this.buttonYes.Location = new System.Drawing.Point(12, 333);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(75, 23);
            this.buttonYes.TabIndex = 1;
            this.buttonYes.Text = "是(&Y)";
            this.buttonYes.UseVisualStyleBackColor = true;
            this.buttonYes.Click += new System.EventHandler(this.buttonYes_Click);
            // 
            // buttonAllYes
            // 
            this.buttonAllYes.Location = new System.Drawing.Point(93, 333);
            this.buttonAllYes.Name = "buttonAllYes";
            this.buttonAllYes.Size = new System.Drawing.Size(75, 23);
            this.buttonAllYes.TabIndex = 2;
            this.buttonAllYes.Text = "全部是(&A)";
            this.buttonAllYes.UseVisualStyleBackColor = true;
            this.buttonAllYes.Click += new System.EventHandler(this.buttonAllYes_Click);
            // 
            // buttonNo
            // 
            this.buttonNo.Location = new System.Drawing.Point(174, 333);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(75, 23);
            this.buttonNo.TabIndex = 3;
            this.buttonNo.Text = "否(&N)";
            this.buttonNo.UseVisualStyleBackColor = true;
            this.buttonNo.Click += new System.EventHandler(this.buttonNo_Click);
            // 
            // buttonAllNo
            // 
            this.buttonAllNo.Location = new System.Drawing.Point(255, 333);
            this.buttonAllNo.Name = "buttonAllNo";
            this.buttonAllNo.Size = new System.Drawing.Size(75, 23);
            this.buttonAllNo.TabIndex = 4;
            this.buttonAllNo.Text = "全部否(&C)";
            this.buttonAllNo.UseVisualStyleBackColor = true;
            this.buttonAllNo.Click += new System.EventHandler(this.buttonAllNo_Click);
            // 
            // FormMutiResultMsgBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(529, 368);
            this.Controls.Add(this.buttonAllNo);
            this.Controls.Add(this.buttonNo);
            this.Controls.Add(this.buttonAllYes);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.textBoxText);
            this.Name = "FormMutiResultMsgBox";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxText;
        private System.Windows.Forms.Button buttonYes;
        private System.Windows.Forms.Button buttonAllYes;
        private System.Windows.Forms.Button buttonNo;
        private System.Windows.Forms.Button buttonAllNo;

    }
}
