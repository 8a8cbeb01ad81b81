/*
 * Tests the field checks that CControlDisplay attaches to a text box: a pattern check, a
 * number-range check, and an empty-value rule. Leave types text into a Box and moves focus to a
 * second text box so that the checks run, and it returns the messages Ui.Run collects. Other tests
 * show how checks are cleared and removed, how key presses are blocked, and how a malformed range
 * is refused.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WinGeneral;
using Xunit;

public class CControlDisplayTests
{
    /// <summary>
    /// Box calls the protected OnKeyPress and returns whether the key press was handled.
    /// </summary>
    class Box : TextBox
    {
        public bool Press(char c)
        {
            var e = new KeyPressEventArgs(c);
            OnKeyPress(e);
            return e.Handled;
        }
    }

    /// <summary>Types text into the checked box and leaves it; returns the messages shown.</summary>
    static List<string> Leave(Box box, string text)
    {
        return Ui.Run(() =>
        {
            box.Text = text;
            box.Focus();
            // DoEvents lets the focus messages go through, so leaving the field actually fires the
            // checks.
            Application.DoEvents();
            // Controls[1] is the second text box added in Shown, and focusing it makes the checked
            // box lose focus.
            box.Parent.Controls[1].Focus();
            Application.DoEvents();
        });
    }

    static Box Shown()
    {
        var form = new Form();
        var box = new Box();
        form.Controls.Add(box);
        form.Controls.Add(new TextBox { Top = 40 });
        form.Show();
        return box;
    }

    [Fact]
    public void ChecksShowTheirMessageWhenTheFieldIsLeft()
    {
        Box box = Shown();
        CControlDisplay.RegexCheck(box, @"^\d+$", true, "digits only");
        CControlDisplay.RangeCheck(box, "10,200", true, "10 to 200");
        Assert.Equal(new[] { "Error: digits only" }, Leave(box, "12a"));
        // "201" passes the pattern but lies outside 10 to 200, so only the range message appears.
        Assert.Equal(new[] { "Error: 10 to 200" }, Leave(box, "201"));
        Assert.Empty(Leave(box, "200"));

        CControlDisplay.ClearControlCheck(box);
        Assert.Empty(Leave(box, "x"));
        CControlDisplay.RegexCheck(box, @"^\d+$", false, "digits only");
        CControlDisplay.RemoveControlCheck(box);
        Assert.Empty(Leave(box, "x"));

        Assert.False(box.Press('a'));
        CControlDisplay.DisableKeyPress(box);
        // After DisableKeyPress, every key press is marked handled.
        Assert.True(box.Press('a'));
        box.FindForm().Close();
    }

    [Fact]
    public void EmptyIsCheckedFirstThenPatternThenRange()
    {
        Box box = Shown();
        CControlDisplay.RangeCheck(box, "10,200", true, "10 to 200");
        CControlDisplay.RegexCheck(box, @"^\d+$", true, "digits only");
        Assert.Empty(Leave(box, ""));
        Assert.Equal(new[] { "Error: digits only" }, Leave(box, "x"));
        CControlDisplay.RegexCheck(box, @"^\d+$", false, "digits only");
        Assert.Equal(new[] { "Error: This Field Does not allow null!" }, Leave(box, ""));
        CControlDisplay.RemoveControlCheck(box);
        box.FindForm().Close();
    }

    [Fact]
    public void RangeWithoutTwoNumbersIsRefused()
    {
        // "ten" is not a number, so the range string is refused with an exception naming it.
        var e = Assert.Throws<Exception>(() => CControlDisplay.RangeCheck(new TextBox(), "ten,20", true, ""));
        Assert.Contains("Invalid Format:ten,20", e.Message);
    }
}
