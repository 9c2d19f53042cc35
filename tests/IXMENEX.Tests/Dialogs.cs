/*
 * A Windows Forms timer ticks every 100 ms on the thread that created it, including while a modal
 * dialog runs its own message loop. Each tick looks at every open modal form. A form whose exact
 * type has a registered answer gets that answer once; otherwise a frmTestStopped or a message box
 * has its text recorded in Texts and is closed. Dispose stops the polling.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IXMENEX.Tests
{
    /// <summary>
    /// Answers the modal dialogs a test brings up (message boxes, the "Tests are complete"
    /// notice) by closing them, and keeps their text.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        private readonly Timer m_Timer = new Timer();
        public readonly List<string> Texts = new List<string>();
        private readonly Dictionary<Type, Action<Form>> m_Answers = new Dictionary<Type, Action<Form>>();

        /// <summary>
        /// Fills in the next dialog of type T the way a user would, once.
        /// </summary>
        public void Answer<T>(Action<T> Fill) where T : Form
        {
            // Keyed by exact type, so a second Answer for the same T before that dialog appears
            // replaces the first.
            m_Answers[typeof(T)] = Form => Fill((T)Form);
        }

        public Dialogs()
        {
            m_Timer.Interval = 100;
            m_Timer.Tick += delegate
            {
                // OpenForms is copied first because closing a form while enumerating the
                // collection would change it.
                List<Form> Open = new List<Form>();
                foreach (Form Form in Application.OpenForms)
                    Open.Add(Form);
                foreach (Form Form in Open)
                {
                    Action<Form> Fill;
                    if (Form.Modal && m_Answers.TryGetValue(Form.GetType(), out Fill))
                    {
                        m_Answers.Remove(Form.GetType());
                        Fill(Form);
                    }
                    else if (Form.Modal && (Form is frmTestStopped || Form.GetType().Name.Contains("MessageBox")))
                    {
                        Texts.Add(AllText(Form));
                        Form.Close();
                    }
                }
            };
            m_Timer.Start();
        }

        private static string AllText(Control Parent)
        {
            string Text = Parent.Text;
            // For a form whose type name contains MessageBox, each non-public instance string
            // field is appended too; the rest comes from recursing through the child controls'
            // Text.
            foreach (System.Reflection.FieldInfo Field in Parent.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance))
                if (Field.FieldType == typeof(string) && Parent.GetType().Name.Contains("MessageBox"))
                    Text += "\n" + Field.GetValue(Parent);
            foreach (Control Child in Parent.Controls)
                Text += "\n" + AllText(Child);
            return Text;
        }

        public string All
        {
            get { return string.Join("\n", Texts); }
        }

        public void Dispose()
        {
            m_Timer.Dispose();
        }
    }
}
