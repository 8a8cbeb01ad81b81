using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Answers the modal dialogs that an action opens: a timer on the test thread (it ticks inside
/// the dialogs' own message loops) hands each new dialog to the next step, or closes it when no
/// step is left, and closes every dialog after 15 seconds so that no test can hang.
/// </summary>
static class Ui
{
    public static List<string> Run(Action action, params Action<Form>[] steps)
    {
        var seen = new List<string>();
        var handled = new HashSet<Form>();
        var queue = new Queue<Action<Form>>(steps);
        int ticks = 0;
        using (var timer = new Timer { Interval = 100 })
        {
            timer.Tick += (s, e) =>
            {
                var modal = Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList();
                if (++ticks > 150)
                {
                    seen.Add("timeout");
                    modal.ForEach(f => f.Close());
                    return;
                }
                var form = modal.LastOrDefault();
                if (form == null || !handled.Add(form)) return;
                var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                seen.Add(form.Text + ": " + (text != null ? text.GetValue(form) : ""));
                if (queue.Count > 0) queue.Dequeue()(form); else form.Close();
            };
            timer.Start();
            action();
        }
        Assert.DoesNotContain("timeout", seen);
        return seen;
    }

    public static Action<Form> Click(string button)
    {
        return f => Find<Button>(f, button).PerformClick();
    }

    /// <summary>The control of that type whose Name or Text (without '&amp;') is given.</summary>
    public static T Find<T>(Control parent, string nameOrText) where T : Control
    {
        foreach (Control c in parent.Controls)
        {
            if (c is T && (c.Name == nameOrText || c.Text.Replace("&", "") == nameOrText)) return (T)c;
            T inner = Find<T>(c, nameOrText);
            if (inner != null) return inner;
        }
        return null;
    }
}
