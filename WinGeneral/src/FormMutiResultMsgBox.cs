/*
 * Modal four-way question box: each button stores a T_MutiResult in m_Result and closes the form,
 * and the static ShowDialog creates, shows and disposes the form and returns that value.
 */
using System;
using System.Windows.Forms;

using General;

namespace WinGeneral
{
    public partial class FormMutiResultMsgBox : Form
    {
        /// <summary>
        /// Starts as No, so closing the window without pressing a button reports No.
        /// </summary>
        public T_MutiResult m_Result = T_MutiResult.No;

        public FormMutiResultMsgBox()
        {
            this.InitializeComponent();
        }



        public String Info
        {
            get
            {
                return this.textBoxText.Text;
            }
            set
            {
                this.textBoxText.Text = value;
            }
        }

        /// <summary>
        /// The result is read inside the using block, before the form is disposed.
        /// </summary>
        public static T_MutiResult ShowDialog(String Caption, String Text)
        {
            using (FormMutiResultMsgBox form = new FormMutiResultMsgBox())
            {
                form.Text = Caption;
                form.Info = Text;
                form.ShowDialog();
                return form.m_Result;
            }
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            this.m_Result = T_MutiResult.Yes;
            this.Close();
        }

        private void buttonAllYes_Click(object sender, EventArgs e)
        {
            this.m_Result = T_MutiResult.AllYes;
            this.Close();
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            this.m_Result = T_MutiResult.No;
            this.Close();
        }

        private void buttonAllNo_Click(object sender, EventArgs e)
        {
            this.m_Result = T_MutiResult.AllNo;
            this.Close();
        }
    }
}
