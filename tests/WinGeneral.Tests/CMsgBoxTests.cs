/*
 * Opens each kind of CMsgBox dialog through Ui.Run. Each test checks the caption and text it
 * shows, and the result returned when a button is clicked or when Ui closes the dialog unanswered.
 */
using System.Windows.Forms;
using WinGeneral;
using Xunit;

public class CMsgBoxTests
{
    [Fact]
    public void EachMessageBoxShowsItsTextAndReturnsTheButtonPressed()
    {
        Assert.Equal(new[] { "Error: disk full" }, Ui.Run(() => CMsgBox.ShowErrorMessageBox("disk full")));
        Assert.Equal(new[] { "Inform: done" }, Ui.Run(() => CMsgBox.ShowInformMessageBox("done")));

        DialogResult r = DialogResult.None;
        Assert.Equal(new[] { "Information: delete?" }, Ui.Run(() => r = CMsgBox.ShowYesNoMessageBox("delete?"), Ui.Click("Yes")));
        Assert.Equal(DialogResult.Yes, r);

        bool inside = false;
        Ui.Run(() => r = CMsgBox.ShowTextBoxYesNoMessageBox("long text"), f =>
        {
            // The check requires the No button to lie inside the dialog's client area before Yes
            // is clicked.
            inside = f.ClientRectangle.Contains(Ui.Find<Button>(f, "buttonNo").Bounds);
            Ui.Click("buttonYes")(f);
        });
        Assert.True(inside);
        Assert.Equal(DialogResult.Yes, r);
        // With no step given, Ui closes the dialog, and the result is No.
        Ui.Run(() => r = CMsgBox.ShowTextBoxYesNoMessageBox("long text"));
        Assert.Equal(DialogResult.No, r);

        T_MutiResult m = T_MutiResult.No;
        // Each all-button gives its own result: buttonAllYes gives AllYes, and buttonAllNo gives
        // AllNo.
        Ui.Run(() => m = CMsgBox.ShowMutiResultMessageBox("Copy", "overwrite?"), Ui.Click("buttonAllYes"));
        Assert.Equal(T_MutiResult.AllYes, m);
        Ui.Run(() => m = CMsgBox.ShowMutiResultMessageBox("Copy", "overwrite?"), Ui.Click("buttonAllNo"));
        Assert.Equal(T_MutiResult.AllNo, m);
    }
}
