/*
 * Tests how DisplayColumnsBySql reads a select list. Only the grid columns named in the list stay
 * visible, in the grid's own order, and an AS alias becomes the column's header.
 */
using System.Linq;
using System.Windows.Forms;
using WinGeneral;
using Xunit;

public class DataGridViewExtTests
{
    static DataGridView Grid()
    {
        var grid = new DataGridView();
        grid.Columns.Add("id", "id");
        grid.Columns.Add("name", "name");
        grid.Columns.Add("memo", "memo");
        return grid;
    }

    /// <summary>The visible columns with their captions (Mono keeps the columns' own order).</summary>
    static string Shown(DataGridView grid)
    {
        return string.Join(",", grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible)
            .Select(c => c.Name + "=" + c.HeaderText));
    }

    [Fact]
    public void ShowsOnlyTheSelectedColumns()
    {
        DataGridView grid = Grid();
        // Listing "name, id" does not reorder the columns, and memo is hidden.
        DataGridViewExt.DisplayColumnsBySql("name, id", grid);
        Assert.Equal("id=id,name=name", Shown(grid));
        // A table prefix is dropped, so "t.memo" matches memo, while the alias n matches no column
        // and shows nothing.
        DataGridViewExt.DisplayColumnsBySql("t.memo, count(*) as n", grid);
        Assert.Equal("memo=memo", Shown(grid));
    }

    [Fact]
    public void AsGivesTheColumnItsCaption()
    {
        DataGridView grid = Grid();
        // AS is matched in either case, and the alias becomes the header text.
        DataGridViewExt.DisplayColumnsBySql("memo AS Note, id as Code", grid);
        Assert.Equal("id=Code,memo=Note", Shown(grid));
    }
}
