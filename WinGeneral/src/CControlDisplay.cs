/*
 * Attaches input checks to WinForms controls and runs them when a control loses focus.
 * CControlDisplay keeps one T_ControlCheckStruc per control in a static table. RegexCheck and
 * RangeCheck create that entry on first use and afterwards only change its settings, so both
 * checks share one entry and one Leave handler. When a check fails, the handler shows an error box
 * and puts focus back on the control. RemoveControlCheck detaches the handler and drops the entry,
 * while ClearControlCheck only resets the settings.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using General;

namespace WinGeneral
{
    /// <summary>
    /// Holds the check settings for one control together with the Leave handler that applies them;
    /// the constructor attaches the handler, so an instance is active from creation until Remove is
    /// called.
    /// </summary>
    public class T_ControlCheckStruc
    {
        private String m_Regx;
        /// <summary>
        /// A null value is stored as an empty string, and an empty pattern switches the pattern
        /// check off in the Leave handler.
        /// </summary>
        public String Regx
        {
            get
            {
                return this.m_Regx;
            }
            set
            {
                if (value == null)
                {
                    this.m_Regx = "";
                    return;
                }
                this.m_Regx = value;
            }
        }

        public String RegxErrorMsg;
        /// <summary>
        /// When true, empty text passes at once and skips the pattern and range checks.
        /// </summary>
        public bool AllowNull;
        public bool NeedCheckRange;
        public double MaxValue;
        public double MinValue;
        public String RangeErrorMsg;

        private Control m_CheckedControl;
        public Control CheckedControl
        {
            get
            {
                return this.m_CheckedControl;
            }
        }

        /// <summary>
        /// Clear sets the defaults, so a new entry checks nothing until a pattern or range is set.
        /// </summary>
        public T_ControlCheckStruc(Control control)
        {
            this.Clear();
            this.MaxValue = 0;
            this.MinValue = 0;
            this.m_CheckedControl = control;
            // The delegate is kept in a field so that Remove can detach this same handler.
            this.m_HanderLeave = new EventHandler(HanderLeave);
            this.m_CheckedControl.Leave += this.m_HanderLeave;
        }

        private EventHandler m_HanderLeave;

        /// <summary>
        /// The checks run in the order empty, pattern, range; the first failure shows its message,
        /// refocuses the control and skips the remaining checks.
        /// </summary>
        private void HanderLeave(Object sender, EventArgs e)
        {
            if (this.m_CheckedControl.Text == "" || this.m_CheckedControl.Text == null)
            {
                if (AllowNull) return;
            }

            if (this.m_CheckedControl.Text == "" || this.m_CheckedControl.Text == null)
            {
                if (!AllowNull)
                {
                    CMsgBox.ShowErrorMessageBox("This Field Does not allow null!");
                    this.m_CheckedControl.Focus();
                    return;
                }
            }

            if (this.Regx != "")
            {
                // An empty result from GetMatchSum is taken to mean the text did not match.
                String strCheck = General.CRegex.GetMatchSum(this.m_CheckedControl.Text, this.Regx, true);
                if (strCheck == "")
                {
                    CMsgBox.ShowErrorMessageBox(this.RegxErrorMsg);
                    this.m_CheckedControl.Focus();
                    return;
                }
            }

            if (NeedCheckRange)
            {
                try
                {
                    double value = double.Parse(this.m_CheckedControl.Text);
                    // Both bounds are inclusive: with range "1,100", the text "100" passes and "0"
                    // fails.
                    if (value < this.MinValue || value > this.MaxValue)
                    {
                        CMsgBox.ShowErrorMessageBox(this.RangeErrorMsg);
                        this.m_CheckedControl.Focus();
                        return;
                    }

                }
                catch
                {
                    // Text that double.Parse cannot read, such as "abc", gets the same message as
                    // an out-of-range number.
                    CMsgBox.ShowErrorMessageBox(this.RangeErrorMsg);
                    this.m_CheckedControl.Focus();
                    return;
                }
            }
        }

        public void Remove()
        {
            this.m_CheckedControl.Leave -= this.m_HanderLeave;
        }

        /// <summary>
        /// Resets the settings but leaves the Leave handler attached; with these defaults the
        /// handler lets any text through.
        /// </summary>
        public void Clear()
        {
            this.Regx = "";
            this.AllowNull = true;
            this.NeedCheckRange = false;
            this.RegxErrorMsg = "";
            this.RangeErrorMsg = "";
        }

        /// <summary>
        /// Returns true for the checked control itself or for another entry that wraps the same
        /// control.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (obj is Control)
            {
                if (obj == this.CheckedControl)
                {
                    return true;
                }
            }
            else if (obj is T_ControlCheckStruc)
            {
                if (((T_ControlCheckStruc)obj).CheckedControl == this.CheckedControl)
                {
                    return true;
                }
                return false;
            }
            return false;

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class CControlDisplay
    {

        /// <summary>
        /// Later calls replace the pattern, message and AllowNull but keep any range settings;
        /// AllowNull is shared with RangeCheck, so whichever call runs last decides it.
        /// </summary>
        public static void RegexCheck(Control control, String regx, bool allowNull, String errMsg)
        {
            T_ControlCheckStruc obj = (T_ControlCheckStruc)m_ControlCheckHashTable[control];
            if (obj == null)
            {
                obj = new T_ControlCheckStruc(control);
                m_ControlCheckHashTable[control] = obj;
            }
            obj.Regx = regx;
            obj.AllowNull = allowNull;
            obj.RegxErrorMsg = errMsg;
        }

        /// <summary>
        /// Expects range as "min,max" written in digits, e.g. "5,20" gives MinValue 5 and MaxValue
        /// 20; the entry is created even when the format then throws.
        /// </summary>
        public static void RangeCheck(Control control, String range, bool allowNull, String errMsg)
        {
            ArrayList strGp = new ArrayList();

            T_ControlCheckStruc obj = (T_ControlCheckStruc)m_ControlCheckHashTable[control];
            if (obj == null)
            {
                obj = new T_ControlCheckStruc(control);
                m_ControlCheckHashTable[control] = obj;
            }

            // An empty range switches the range check off and leaves AllowNull and the message
            // unchanged.
            if (range == "")
            {
                obj.NeedCheckRange = false;
                return;
            }

            if (!General.CRegex.GetMatchStrings(range, @"(\d+),(\d+)", true, ref strGp))
            {
                throw new System.Exception(String.Format("Invalid Format:{0},you should format range like:0,0", range));
            }

            // The first two entries of strGp are read as minimum and maximum, so fewer than two is
            // treated as a bad format.
            if (strGp.Count < 2)
            {
                throw new System.Exception(String.Format("Invalid Format:{0},you should format range like:0,0", range));
            }

            String minStr = (String)strGp[0];
            String maxStr = (String)strGp[1];

            obj.MinValue = double.Parse(minStr);
            obj.MaxValue = double.Parse(maxStr);

            obj.NeedCheckRange = true;
            obj.AllowNull = allowNull;
            obj.RangeErrorMsg = errMsg;
        }

        /// <summary>
        /// Does nothing for a control that was never registered.
        /// </summary>
        public static void ClearControlCheck(Control control)
        {
            T_ControlCheckStruc obj = (T_ControlCheckStruc)m_ControlCheckHashTable[control];
            if (obj != null)
            {
                obj.Clear();
            }
        }

        /// <summary>
        /// Detaching first means the handler stops running for a control that is no longer in the
        /// table.
        /// </summary>
        public static void RemoveControlCheck(Control control)
        {
            T_ControlCheckStruc obj = (T_ControlCheckStruc)m_ControlCheckHashTable[control];
            if (obj != null)
            {
                obj.Remove();
                m_ControlCheckHashTable.Remove(control);
            }
        }



        /// <summary>
        /// Keyed by the control object and shared by every form in the process; each entry keeps
        /// its control referenced until RemoveControlCheck is called.
        /// </summary>
        private static Hashtable m_ControlCheckHashTable = new Hashtable();

        /// <summary>
        /// 不接受按键回收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Disable_KeyPress(Object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Marking each key press as handled stops typed characters from reaching the control.
        /// </summary>
        public static void DisableKeyPress(Control control)
        {
            control.KeyPress += new KeyPressEventHandler(Disable_KeyPress);
        }


    }
}
