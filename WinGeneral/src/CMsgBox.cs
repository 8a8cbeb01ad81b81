/*
 * Static wrappers that show modal message boxes with fixed captions and icons, returning the
 * user's answer where the box asks a question.
 */
using System;
using System.Windows.Forms;

using General;

namespace WinGeneral
{
    public class CMsgBox
    {
        public static void ShowErrorMessageBox(String Text, String Caption)
        {
            MessageBox.Show(Text, Caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        public static void ShowErrorMessageBox(String Text)
        {
            MessageBox.Show(Text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        public static void ShowInformMessageBox(String Text)
        {
            MessageBox.Show(Text, "Inform", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public static DialogResult ShowYesNoMessageBox(String Text)
        {
            return MessageBox.Show(Text, "Information", MessageBoxButtons.YesNo);
        }

        /// <summary>
        /// Uses FormYesNo, which shows the text in a scrollable box; its ShowDialog returns only
        /// Yes or No, so closing the window counts as No.
        /// </summary>
        public static DialogResult ShowTextBoxYesNoMessageBox(String Text)
        {
            using (FormYesNo formYesNo = new FormYesNo())
            {
                formYesNo.Caption = "Information";
                formYesNo.Inform = Text;
                return formYesNo.ShowDialog();
            }
        }

        /// <summary>
        /// Returns the button chosen in FormMutiResultMsgBox, or No if the window is closed without
        /// pressing one.
        /// </summary>
        public static T_MutiResult ShowMutiResultMessageBox(String Caption, String Text)
        {
            return FormMutiResultMsgBox.ShowDialog(Caption, Text);
        }
    }
}
