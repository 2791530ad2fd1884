using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Welvidor.BelviLix.GUI.Dialogs
{
    /// <summary>
    /// Picks one classification code from a list: a row a code (classification, class, code, type,
    /// abbreviation), OK takes the selected row.
    /// </summary>
    public class CRevClassificationDlg : Form
    {
        public CRevClassificationDlg(List<string[]> codes, string[] current)
        {
            Text = "Select Classification";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(480, 300);

            m_codes = codes;
            m_list = new ListBox { Location = new Point(12, 12), Size = new Size(456, 240) };
            m_list.Items.AddRange(codes.Select(c => (object)String.Join("  ", c.Where(v => !String.IsNullOrEmpty(v)))).ToArray());
            m_list.SelectedIndex = current == null ? 0 : codes.IndexOf(current);
            m_okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(302, 262), Size = new Size(80, 26) };
            m_cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(388, 262), Size = new Size(80, 26) };
            Controls.Add(m_list);
            Controls.Add(m_okButton);
            Controls.Add(m_cancelButton);
            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
        }

        /// <summary>
        /// The row selected, or null.
        /// </summary>
        public string[] selected
        {
            get { return m_list.SelectedIndex < 0 ? null : m_codes[m_list.SelectedIndex]; }
        }

        private readonly List<string[]> m_codes;

        private readonly ListBox m_list;

        private readonly Button m_okButton;

        private readonly Button m_cancelButton;
    }
}
