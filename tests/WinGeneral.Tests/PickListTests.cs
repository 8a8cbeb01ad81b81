/*
 * Tests the pick-list dialogs. Each is opened through Ui.Run, and the test checks the dialog
 * result and the objects of the chosen items: all items in a multi-select list, one index in a
 * single-select list, and one node in a tree list.
 */
using System.Drawing;
using System.Windows.Forms;
using WinGeneral;
using Xunit;

public class PickListTests
{
    static FormTextList TextList(bool muti)
    {
        var form = new FormTextList { MutiSelect = muti };
        form.AddItem("one", 1);
        form.AddItem("two", 2);
        form.AddItem("three", 3);
        return form;
    }

    [Fact]
    public void PickListsReturnTheObjectsOfTheChosenItems()
    {
        object[] objs = null;
        DialogResult r = DialogResult.None;
        // Closing the form without OK gives Cancel and leaves objs null, even though every item
        // was selected.
        Ui.Run(() => r = TextList(true).ShowDialog(out objs), f => { Ui.Click("buttonSelAll")(f); f.Close(); });
        Assert.Equal(DialogResult.Cancel, r);
        Assert.Null(objs);

        Ui.Run(() => r = TextList(true).ShowDialog(out objs), f => { Ui.Click("buttonSelAll")(f); Ui.Click("buttonOk")(f); });
        Assert.Equal(DialogResult.OK, r);
        // Select-all followed by OK returns each item's object in the order the items were added.
        Assert.Equal(new object[] { 1, 2, 3 }, objs);

        // In single-select mode, index 1 picks "two", so only its object 2 comes back.
        Ui.Run(() => r = TextList(false).ShowDialog(out objs), f => { Ui.Find<ListBox>(f, "listBoxTexts").SelectedIndex = 1; Ui.Click("buttonOk")(f); });
        Assert.Equal(new object[] { 2 }, objs);

        var tree = new FormTreeList();
        tree.AddItem("red", "R", Color.Red);
        tree.AddItem("blue", "B", Color.Blue);
        object obj = null;
        // Selecting the second node returns "B", the second argument it was added with.
        Ui.Run(() => r = tree.ShowDialog(out obj), f => { var t = Ui.Find<TreeView>(f, "treeView"); t.SelectedNode = t.Nodes[1]; Ui.Click("buttonOk")(f); });
        Assert.Equal(DialogResult.OK, r);
        Assert.Equal("B", obj);
    }
}
