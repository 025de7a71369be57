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
        /// A private field of the window, or of one of its panels: "userControlStartup.labelStatus".
        /// </summary>
        public T Get<T>(string path)
        {
            object o = Form;
            foreach (string name in path.Split('.'))
            {
                o = o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
            }
            return (T)o;
        }

        public string Text(string path)
        {
            return Ui(() => Get<Control>(path).Text);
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

        public void Dispose()
        {
            Ui(() => Form.ExitApp());
            thread.Join();
        }
    }
}
