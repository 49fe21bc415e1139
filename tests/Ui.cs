// Test helper: one UI thread with a message loop for all the tests' controls, and the ways to reach it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share static state (the site, the camera stand-ins on their ports, the registry): one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telvonex.Tests
{
    internal static class Ui
    {
        /// <summary>Exceptions that reached the UI thread's message loop (shown when a wait fails).</summary>
        public static readonly List<string> Errors = new List<string>();
        private static readonly Form Host = Start();

        private static Form Start()
        {
            Form form = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                Application.ThreadException += (s, e) => Errors.Add(e.Exception.ToString());
                form = new Form { Name = "host", ShowInTaskbar = false, Size = new Size(200, 100) };
                form.Shown += (s, e) => ready.Set();
                Application.Run(form);
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return form;
        }

        public static void Run(Action action) => Host.Invoke(action);

        /// <summary>Runs without waiting (an action that opens a modal dialog).</summary>
        public static void Post(Action action) => Host.BeginInvoke(action);

        public static T Get<T>(Func<T> func) => (T)Host.Invoke(func);

        /// <summary>The root and every control below it that is a T.</summary>
        public static IEnumerable<T> All<T>(Control root) where T : Control =>
            (root is T t ? new[] { t } : new T[0]).Concat(root.Controls.Cast<Control>().SelectMany(All<T>));

        public static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        /// <summary>The open form of a type (e.g. a modal dialog), once it is shown.</summary>
        public static T WaitFor<T>() where T : Form
        {
            T found = null;
            WaitUntil(() => (found = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null);
            return found;
        }

        /// <summary>Polls the condition on the UI thread until it holds, or fails after the timeout.</summary>
        public static void WaitUntil(Func<bool> condition, int timeoutMs = 15000, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                if (Get(() => { try { return condition(); } catch (Exception) { return false; } })) return;
                Thread.Sleep(100);
            }
            Assert.Fail("Condition at line " + line + " not met within " + timeoutMs + " ms " + string.Join("\n", Errors));
        }
    }
}
