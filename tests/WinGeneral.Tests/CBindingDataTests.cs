/*
 * Tests the binding class that connects a database table to form controls and buttons. Db creates
 * a fresh SQLite file holding a Person table, and Rows prints the table's contents sorted by Code.
 * The first test drives editing through bound text boxes and the add, update, delete, apply,
 * cancel and save buttons. The other tests change rows directly and save them in three setups:
 * with no key columns, with one key column, and with two. Dialogs are answered through Ui.Run, and
 * its recorded messages are compared.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using General;
using WinGeneral;
using Xunit;

public class CBindingDataTests
{
    /// <summary>A new SQLite file holding Person (Code key, Name not null, Grp) with the given rows "code,name,grp".</summary>
    static CDatabase Db(params string[] rows)
    {
        // A GUID file name in the temp directory gives each test its own database.
        var db = new CDatabase("Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));
        db.Excute("create table Person (Code nvarchar(10) primary key, Name nvarchar(50) not null, Grp int)");
        foreach (string row in rows)
        {
            // Each row string splits into three parts that fill the placeholders; the first two
            // are quoted as text and Grp is left unquoted as a number.
            db.Excute(string.Format("insert into Person values ('{0}', '{1}', {2})", row.Split(',')));
        }
        return db;
    }

    static string Rows(CDatabase db)
    {
        // Rows are joined with spaces and their values with commas, so a two-row table reads like
        // "a,Ann,1 b,Bob,1", and an empty table gives "".
        return string.Join(" ", db.Query("select * from Person order by Code").Tables[0].Rows.Cast<DataRow>()
            .Select(r => string.Join(",", r.ItemArray)));
    }

    static Button Button(Form form)
    {
        var button = new Button();
        form.Controls.Add(button);
        return button;
    }

    [Fact]
    public void EditsInTheBoundFieldsAreSavedToTheTable()
    {
        CDatabase db = Db("a,Ann,1", "b,Bob,1", "c,Cid,1");
        var form = new Form();
        var code = new TextBox();
        var name = new TextBox();
        form.Controls.Add(code);
        form.Controls.Add(name);
        // The third argument is a condition added to the query; an empty string selects every row.
        var binding = new CBindingData(db, "Person", "");
        binding.Keys = new ArrayList { "Code" };
        binding.AddControl(code, "Code");
        binding.AddControl(name, "Name");
        // Rows added through the add button get Grp 1, which is why "d,Dan,1" appears after
        // saving.
        binding.SetControlDefault("Grp", 1);
        Button add = Button(form), update = Button(form), del = Button(form);
        Button apply = Button(form), cancel = Button(form), save = Button(form);
        binding.AddButton = add;
        binding.UpdateButton = update;
        binding.DelButton = del;
        binding.ApplyButton = apply;
        binding.CancelButton = cancel;
        binding.SaveToDbButton = save;
        form.Show();
        // Once the form is shown, the controls display the first row.
        Assert.Equal("Ann", name.Text);

        // Focus leaves the text box for the button before the click, as it would when a user
        // clicks.
        Action<string, Button> type = (text, button) =>
        {
            name.Focus();
            name.Text = text;
            button.Focus();
            button.PerformClick();
        };
        binding.Position = 1;
        update.PerformClick();
        // The save button stays disabled while an edit is open.
        Assert.False(save.Enabled);
        type("Bobby", apply);
        update.PerformClick();
        // Cancel throws away "Nobody", so the text box still shows the applied "Bobby".
        type("Nobody", cancel);
        Assert.Equal("Bobby", name.Text);
        Assert.True(save.Enabled);

        add.PerformClick();
        code.Focus();
        code.Text = "d";
        type("Dan", apply);
        binding.Position = 0;
        // Deleting asks for confirmation, and clicking Yes removes row a.
        Assert.Equal(new[] { "Information: 是否要删除该条记录?" }, Ui.Run(() => del.PerformClick(), Ui.Click("Yes")));
        add.PerformClick();
        // A new row applied with nothing typed is not kept, so the count stays at three (b, c, d).
        apply.PerformClick();
        Assert.Equal(3, binding.Count);
        // Until save is pressed, the database still holds the original rows.
        Assert.Equal("a,Ann,1 b,Bob,1 c,Cid,1", Rows(db));

        Assert.Equal(new[] { "Inform: 成功保存到数据库!" }, Ui.Run(() => save.PerformClick()));
        Assert.Equal("b,Bobby,1 c,Cid,1 d,Dan,1", Rows(db));
        form.Close();
    }

    /// <summary>Saves through the save button and returns the message shown.</summary>
    static string Save(CBindingData binding)
    {
        var save = new Button();
        binding.SaveToDbButton = save;
        // Single requires that saving shows exactly one message.
        return Ui.Run(() => save.PerformClick()).Single();
    }

    static void Add(CBindingData binding, string code, string name, int grp)
    {
        var row = (DataRowView)binding.AddNew();
        row["Code"] = code;
        row["Name"] = name;
        row["Grp"] = grp;
        // EndEdit commits the edit to the bound view before saving.
        row.EndEdit();
    }

    [Fact]
    public void WithoutKeysTheQueriedRowsAreReplaced()
    {
        CDatabase db = Db("a,Ann,1", "b,Bob,1", "x,Xan,2");
        var binding = new CBindingData(db, "Person", "where Grp = 1");
        // With no keys, every row the query selected is replaced. Row x lies outside "Grp = 1" and
        // survives, b is deleted, and a and c are written.
        binding.Keys = null;
        ((DataRowView)binding[0])["Name"] = "Anna";
        binding.RemoveAt(1);
        Add(binding, "c", "Cid", 1);
        Assert.Equal("Inform: 成功保存到数据库!", Save(binding));
        Assert.Equal("a,Anna,1 c,Cid,1 x,Xan,2", Rows(db));
    }

    static void Set(CBindingData binding, int index, string column, object value)
    {
        var row = (DataRowView)binding[index];
        row[column] = value;
        row.EndEdit();
    }

    [Fact]
    public void WithKeysChangedRowsAreUpdatedAndAFailedUpdateIsReported()
    {
        CDatabase db = Db("a,Ann,1", "b,Bob,2");
        var binding = new CBindingData(db, "Person", "");
        binding.Keys = new ArrayList { "Code", "Name" };
        // Code and Name together act as the key, and the cleared Grp is stored as null, which Rows
        // prints as empty.
        Set(binding, 0, "Grp", DBNull.Value);
        Assert.Equal("Inform: 成功保存到数据库!", Save(binding));
        Assert.Equal("a,Ann, b,Bob,2", Rows(db));

        binding.Keys = new ArrayList { "Code" };
        // With Code as the key, clearing the not-null Name fails. The save message carries no
        // RowNo entry, and the table keeps its earlier values.
        Set(binding, 1, "Name", DBNull.Value);
        Assert.DoesNotContain("RowNo", Save(binding));
        Assert.Equal("a,Ann, b,Bob,2", Rows(db));
    }

    [Fact]
    public void WithKeysRemovingEveryRowEmptiesTheTable()
    {
        CDatabase db = Db("a,Ann,1", "b,Bob,1");
        var binding = new CBindingData(db, "Person", "");
        binding.Keys = new ArrayList { "Code" };
        binding.RemoveAt(1);
        binding.RemoveAt(0);
        Assert.Equal("Inform: 成功保存到数据库!", Save(binding));
        // Removing both rows and saving leaves an empty table, which Rows prints as "".
        Assert.Equal("", Rows(db));
    }

    [Fact]
    public void ARowThatFailsToInsertIsReportedAndTheOthersAreSaved()
    {
        CDatabase db = Db("a,Ann,1");
        var binding = new CBindingData(db, "Person", "");
        binding.Keys = new ArrayList { "Code" };
        // A null Name breaks the not-null rule, so this insert fails while c is still saved.
        Add(binding, "b", null, 1);
        Add(binding, "c", "Cid", 1);
        // RowNo=0 points at the failing row, the first one added.
        Assert.StartsWith("Error: \r\nRowNo=0 ErrMsg=", Save(binding));
        Assert.Equal("a,Ann,1 c,Cid,1", Rows(db));
    }
}
