/*
 * Modal picker that shows each added item as a root-level tree node carrying its object in Tag,
 * and returns the Tag of the node selected when OK is pressed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WinGeneral
{
    public partial class FormTreeList : Form
    {
        public FormTreeList()
        {
            this.InitializeComponent();

        }

        private DialogResult result = DialogResult.Cancel;
        public void AddItem(String text, Object obj, Color color)
        {
            TreeNode treeNode = new TreeNode();
            treeNode.Text = text;
            treeNode.ForeColor = color;
            treeNode.Tag = obj;
            this.treeView.Nodes.Add(treeNode);
        }

        /// <summary>
        /// Result and output are reset on each call, so a dialog that is closed or cancelled gives
        /// Cancel and null.
        /// </summary>
        public DialogResult ShowDialog(out Object selectObj)
        {
            this.result = DialogResult.Cancel;
            this.output = null;
            this.ShowDialog();
            selectObj = this.output;
            return this.result;
        }

        private void FormTreeList_Load(object sender, EventArgs e)
        {


        }

        private Object output;
        private void buttonOk_Click(object sender, EventArgs e)
        {
            result = DialogResult.OK;
            // Pressing OK with no node selected still returns OK, but with a null object.
            if (this.treeView.SelectedNode != null)
                this.output = this.treeView.SelectedNode.Tag;
            else
                this.output = null;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.output = null;
            this.Close();
        }


        /// <summary>
        /// A double-click acts as OK on the currently selected node.
        /// </summary>
        private void treeView_DoubleClick(object sender, EventArgs e)
        {
            this.buttonOk_Click(sender, e);
        }

    }
}
