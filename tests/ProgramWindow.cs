using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace PririRen.Tests
{
    /// <summary>
    /// Runs FormMain on its own message loop, joined the way Program.Main joins it, and lets a test
    /// act on that thread and wait for what the window shows.
    /// </summary>
    class ProgramWindow : IDisposable
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        public FormMain Form;
        readonly Thread thread;

        public ProgramWindow()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            thread = new Thread(() =>
            {
                ApplicationContext appContext = new ApplicationContext();
                Form = new FormMain();
                appContext.MainForm = Form;
                AppData.Instance.ApplicationContext = appContext;
                ready.Set();
                Application.Run(appContext);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
        }

        /// <summary>
        /// Starts detection on the window's thread and returns the status that Start sets, before
        /// any result of the background work can come back.
        /// </summary>
        public string Start()
        {
            return Ui(() =>
            {
                Form.Start();
                return Get<Control>("userControlStartup.labelStatus").Text;
            });
        }

        public T Ui<T>(Func<T> f)
        {
            return (T)Form.Invoke(f);
        }

        public void Ui(Action a)
        {
            Form.Invoke(a);
        }

        /// <summary>
        /// Queues the action on the window's thread without waiting, for one that opens a message box.
        /// </summary>
        public void Post(Action a)
        {
            Form.BeginInvoke(a);
        }

        /// <summary>
        /// A private field of the window, or of one of its panels: "userControlStartup.labelStatus".
        /// </summary>
        public T Get<T>(string path)
        {
            object o = Form;
            foreach (string name in path.Split('.'))
            {
                o = o.GetType().GetField(name, Private).GetValue(o);
            }
            return (T)o;
        }

        public string Text(string path)
        {
            return Ui(() => Get<Control>(path).Text);
        }

        public void Click(string path)
        {
            Ui(() => Get<Button>(path).PerformClick());
        }

        /// <summary>
        /// Whether the window shows the panel, a field name such as "userControlMain".
        /// </summary>
        public bool Shows(string panel)
        {
            return Ui(() => Form.Controls.Count == 1 && Form.Controls[0] == Get<Control>(panel));
        }

        /// <summary>
        /// Waits until the window shows the panel, with the text in the control of the path.
        /// </summary>
        public void WaitFor(string panel, string path, string text)
        {
            WaitFor(() => Shows(panel) && Get<Control>(path).Text == text, panel + " with " + text);
        }

        /// <summary>
        /// Waits until the condition, read on the window's thread, holds; fails after 20 seconds.
        /// </summary>
        public void WaitFor(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!Ui(condition))
            {
                if (DateTime.Now > end) throw new TimeoutException("waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Waits for the message box that the window opens, answers it and returns its text.
        /// </summary>
        public string AnswerMessageBox(DialogResult answer)
        {
            string text = null;
            WaitFor(() =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.GetType().Name != "MessageBoxForm") continue;
                    text = (string)f.GetType().GetField("msgbox_text", Private).GetValue(f);
                    f.DialogResult = answer;
                    return true;
                }
                return false;
            }, "a message box");
            return text;
        }

        /// <summary>
        /// Whether the message loop has ended, waiting up to 20 seconds.
        /// </summary>
        public bool Ended()
        {
            return thread.Join(20000);
        }

        public void Dispose()
        {
            if (thread.IsAlive) Ui(() => Form.ExitApp());
            thread.Join();
        }
    }
}
