using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>
    /// Runs a test body on its own UI thread and answers the modal boxes it opens, as a person
    /// would: a UI-thread timer records each message box's text and closes it with Answer, and
    /// opens FileToOpen in a file dialog.
    /// </summary>
    public static class Ui
    {
        public static readonly List<string> Messages = new List<string>();
        public static DialogResult Answer = DialogResult.OK;
        public static string FileToOpen;

        public static void Run(Action body)
        {
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => AnswerOpenBoxes();
                timer.Start();
                try { body(); }
                catch (Exception ex) { failure = ex; }
                finally
                {
                    timer.Dispose();
                    foreach (Form form in new List<Form>(OpenForms())) form.Dispose();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            Messages.Clear();
            Answer = DialogResult.OK;
            FileToOpen = null;
            thread.Start();
            thread.Join();
            if (failure != null) throw new Exception(failure.Message, failure);
        }

        static IEnumerable<Form> OpenForms()
        {
            List<Form> forms = new List<Form>();
            foreach (Form form in Application.OpenForms) forms.Add(form);
            return forms;
        }

        static void AnswerOpenBoxes()
        {
            foreach (Form form in OpenForms())
            {
                string text = form.Visible ? Field(form, "msgbox_text") as string : null;
                if (text != null)
                {
                    Messages.Add(text);
                    form.DialogResult = Answer;
                }
                else if (form.GetType().Name == "DialogForm" && form.Visible)
                {
                    object dialog = Field(form, "owner");
                    ((ComboBox)Field(dialog, "fileNameComboBox")).Text = FileToOpen;
                    ((Button)Field(dialog, "openSaveButton")).PerformClick();
                }
            }
        }

        static object Field(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null) return field.GetValue(owner);
            }
            return null;
        }

        /// <summary>The form's control of that name.</summary>
        public static T Get<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>Calls a form's private event handler, as the control that is wired to it does.</summary>
        public static void Call(object target, string handler, EventArgs args = null)
        {
            target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(target, new object[] { null, args ?? EventArgs.Empty });
        }
    }
}
