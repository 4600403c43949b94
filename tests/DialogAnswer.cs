using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

// The tests share the host's active document, the registry and the export singleton.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Answers the modal dialogs the code opens, from a WinForms timer that ticks in their message
    /// loop: types the file name into a file dialog, then clicks the first button that is named.
    /// </summary>
    class DialogAnswer : IDisposable
    {
        private readonly Timer m_timer = new Timer { Interval = 200 };
        public int m_nAnswered;

        public DialogAnswer(string sFileName, params string[] sButtons)
        {
            m_timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    List<Control> controls = GetControls(form).ToList();
                    ComboBox fileName = controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                    if (null != fileName)
                    {
                        fileName.Text = sFileName;
                    }
                    Button button = controls.OfType<Button>().FirstOrDefault(b => sButtons.Contains(b.Text));
                    if (null != button)
                    {
                        m_nAnswered++;
                        button.PerformClick();
                    }
                }
            };
            m_timer.Start();
        }

        private static IEnumerable<Control> GetControls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(GetControls(c)));
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }
}
