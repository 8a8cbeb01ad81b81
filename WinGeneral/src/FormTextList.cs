/*
 * Modal list picker: callers add display texts paired with objects, set MutiSelect and call
 * ShowDialog(out) to get back the objects behind the selected rows. Each text goes into the list
 * box and its object into m_Objects at the same index, and the OK handler maps the selected
 * indices back through m_Objects.
 */
using System;
using System.Windows.Forms;

namespace WinGeneral
{
    public partial class FormTextList : Form
    {
        public FormTextList()
        {
            this.m_Objects = new System.Collections.ArrayList();
            this.InitializeComponent();

        }

        /// <summary>
        /// Keeps list box items and m_Objects aligned by index; adding list items any other way
        /// would shift the mapping.
        /// </summary>
        public void AddItem(String text, Object obj)
        {
            this.listBoxTexts.Items.Add(text);
            this.m_Objects.Add(obj);
        }

        /// <summary>
        /// Read in the Load handler, so it must be set before ShowDialog is called.
        /// </summary>
        public bool MutiSelect;

        private System.Collections.ArrayList m_Objects;
        private DialogResult result = DialogResult.Cancel;
        /// <summary>
        /// selectObjs is null after Cancel, or when OK is pressed with nothing selected.
        /// </summary>
        public DialogResult ShowDialog(out Object[] selectObjs)
        {

            this.ShowDialog();
            selectObjs = this.output;
            return this.result;
        }

        private void FormTextList_Load(object sender, EventArgs e)
        {
            if (this.MutiSelect)
            {
                this.listBoxTexts.SelectionMode = SelectionMode.MultiExtended;

                this.buttonSelAll.Enabled = true;
            }
            else
            {
                this.listBoxTexts.SelectionMode = SelectionMode.One;
                this.buttonSelAll.Enabled = false;
            }
        }

        private Object[] output;
        private void buttonOk_Click(object sender, EventArgs e)
        {
            result = DialogResult.OK;
            if (this.listBoxTexts.SelectedIndices != null)
            {
                if (this.listBoxTexts.SelectedIndices.Count == 0)
                {
                    this.output = null;
                }
                else
                {
                    // Objects come out in the order of SelectedIndices, e.g. with rows 0 and 2
                    // selected the array holds m_Objects[0] and then m_Objects[2].
                    this.output = new Object[this.listBoxTexts.SelectedIndices.Count];
                    int i = 0;
                    foreach (int index in this.listBoxTexts.SelectedIndices)
                    {
                        this.output[i] = this.m_Objects[index];
                        i++;
                    }
                }
            }
            else
                this.output = null;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.output = null;
            this.Close();
        }

        private void buttonSelAll_Click(object sender, EventArgs e)
        {
            if (this.listBoxTexts.Items.Count > 0)
            {
                for (int i = 0; i < this.listBoxTexts.Items.Count; i++)
                {
                    this.listBoxTexts.SelectedIndex = i;
                }
            }
        }

        private void listBoxTexts_DoubleClick(object sender, EventArgs e)
        {
            // A double-click acts as OK with the current selection.
            this.buttonOk_Click(sender, e);
        }


    }
}
