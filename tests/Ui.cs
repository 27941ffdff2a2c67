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
    /// Runs test bodies on one UI thread and answers the modal boxes they open, as a person
    /// would: a UI-thread timer records each message box's text and closes it with Answer (OK
    /// unless the test sets it before Run), and opens FileToOpen in a file dialog.
    /// </summary>
    public static class Ui
    {
        public static readonly List<string> Messages = new List<string>();
        public static DialogResult Answer = DialogResult.OK;
        public static string FileToOpen;

        static Control host;

        /// <summary>
        /// Runs the body on the one UI thread, as the program runs its windows, and closes the
        /// windows it left open.
        /// </summary>
        public static void Run(Action body)
        {
            if (host == null) StartUiThread();
            Messages.Clear();
            Exception failure = null;
            host.Invoke((MethodInvoker)(() =>
            {
                try { body(); }
                catch (Exception ex) { failure = ex; }
                finally
                {
                    foreach (Form form in new List<Form>(OpenForms())) form.Dispose();
                }
            }));
            Answer = DialogResult.OK;
            FileToOpen = null;
            if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
        }

        static void StartUiThread()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                Control control = new Control();
                control.CreateControl();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => AnswerOpenBoxes();
                timer.Start();
                host = control;
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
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
                    // On the box's own thread: a background worker may have opened it.
                    DialogResult answer = Answer;
                    // The box's modal loop looks at the answer when its next message comes: send one.
                    form.BeginInvoke((MethodInvoker)(() => { form.DialogResult = answer; form.BeginInvoke((MethodInvoker)(() => { })); }));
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

        /// <summary>Lets the UI thread run until the condition holds; fails after 30 s.</summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException("the window did not finish");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>An open window of that type.</summary>
        public static T Open<T>() where T : Form
        {
            foreach (Form form in OpenForms())
            {
                if (form is T) return (T)form;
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
            try
            {
                target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(target, new object[] { null, args ?? EventArgs.Empty });
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}
