using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WindowsFormsApplication3.Tests
{
    static class Ui
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static Ui()
        {
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (var action in work.GetConsumingEnumerable()) action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Runs a test on the one thread that owns every form, as the program's own UI thread does: Mono's
        /// WindowsFormsSynchronizationContext posts to a control of the first thread that used it.
        /// </summary>
        public static void Run(Action test)
        {
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { test(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>Runs the forms' messages, as the program's loop would, until done or the time limit.</summary>
        public static void Pump(Func<bool> done, int seconds = 60)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < until, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Waits for a call while running the messages its continuations are posted to.</summary>
        public static T Wait<T>(System.Threading.Tasks.Task<T> task)
        {
            Pump(() => task.IsCompleted);
            return task.Result;
        }

        /// <summary>Closes each message box once it is open, as a user clicking OK.</summary>
        public static System.Windows.Forms.Timer CloseMessageBoxes()
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "MessageBoxForm").ToList())
                {
                    box.Close();
                }
            };
            timer.Start();
            return timer;
        }

        public static void SaveSettings(PacdServer server, string serverType)
        {
            AppCommon.SaveToBinaryFile(new PACASettings { Hostname = server.Url, UserID = PacdServer.UserID, Password = PacdServer.Password, ServerType = serverType });
        }

        public static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "paca-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>An import CSV in the given encoding, with a card image in img/ for each record named in images.</summary>
        public static string WriteCsv(string folder, Encoding encoding, string[] lines, params string[] images)
        {
            Directory.CreateDirectory(Path.Combine(folder, "img"));
            foreach (var image in images)
            {
                File.WriteAllBytes(Path.Combine(folder, "img", image), Jpeg());
            }
            var path = Path.Combine(folder, "cards.csv");
            File.WriteAllLines(path, lines, encoding);
            return path;
        }

        public static byte[] Jpeg()
        {
            using (var bitmap = new System.Drawing.Bitmap(8, 8))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
