// The host's user at a modal WinForms dialog: prints what the dialog shows and presses its default button,
// as TaskDialog in the stand-in answers with its default button.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RevitHost
{
    public static class Dialogs
    {
        private static readonly HashSet<Form> s_answered = new HashSet<Form>();

        public static void AnswerModalForms()
        {
            Application.Idle += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.Visible || !form.Modal || !s_answered.Add(form)) continue;
                    Console.WriteLine("[Dialog] " + form.Text + ": " + string.Join(" | ", Texts(form)));
                    if (form.AcceptButton is Button ok) { Console.WriteLine("[Dialog] pressed " + ok.Text); ok.PerformClick(); }
                    else form.Close();
                }
            };
        }

        private static IEnumerable<string> Texts(Control control)
        {
            foreach (Control c in control.Controls)
            {
                if ((c is Label || c is Button || c is CheckBox) && !string.IsNullOrEmpty(c.Text)) yield return c.Text;
                foreach (string t in Texts(c)) yield return t;
            }
        }
    }
}
