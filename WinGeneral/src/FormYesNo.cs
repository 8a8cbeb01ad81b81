using System;
using System.Windows.Forms;

namespace WinGeneral
{
    public partial class FormYesNo : Form
    {
        /// <summary>
        /// Gaps between the controls and the form's bottom and right edges, measured in Load.
        /// Resize uses them to keep those gaps.
        /// </summary>
        int textHight = 0;
        int textWith = 0;
        int buttonHight = 0;

        private bool m_Yes;

        public FormYesNo()
        {

            this.InitializeComponent();
        }

        public String Caption
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }

        public String Inform
        {
            get
            {
                return this.textBoxInform.Text;
            }
            set
            {
                this.textBoxInform.Text = value;
            }
        }



        /// <summary>
        /// For example, with textHight 82, resizing the form to a height of 600 sets the text box
        /// height to 600 - 82 - 15 = 503. The buttons move by the same rule.
        /// </summary>
        private void FormYesNo_Resize(object sender, EventArgs e)
        {
            // The form is also resized before Load when it is scaled to the system font; the gaps
            // are not measured yet then, and the layout is left as scaled.
            if (this.buttonHight == 0) return;
            textBoxInform.Height = this.Height - this.textHight - 15;
            textBoxInform.Width = this.Width - this.textWith - 15;

            this.buttonYes.Top = this.Height - this.buttonHight - 15;

            this.buttonNo.Top = this.Height - this.buttonHight - 15;

        }

        private void FormYesNo_Load(object sender, EventArgs e)
        {
            this.textHight = this.Height - this.textBoxInform.Top - this.textBoxInform.Height;
            this.textWith = this.Width - this.textBoxInform.Left - this.textBoxInform.Width;
            this.buttonHight = this.Height - this.buttonYes.Top - this.buttonYes.Height;

            // Focus starts on Yes, so Enter or Space answers Yes.
            this.buttonYes.Select();
        }

        /// <summary>
        /// Hides Form.ShowDialog so that only Yes or No is returned. m_Yes is reset to false at each
        /// show, so closing the window without a button gives No.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            this.m_Yes = false;
            base.ShowDialog();
            if (this.m_Yes)
                return DialogResult.Yes;
            else
                return DialogResult.No;
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            this.m_Yes = true;
            this.Close();
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            this.m_Yes = false;
            this.Close();
        }

    }
}
