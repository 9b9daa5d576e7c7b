using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using flickr_Mobile;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace flickrMobile.Tests
{
    /// <summary>
    /// The photo service stand-in of stubs/, run as the start command runs it, on a free
    /// 127.0.0.1 port that the program reaches through a proxy.
    /// </summary>
    public sealed class PhotoServiceFixture : IDisposable
    {
        private readonly Process server;

        public PhotoServiceFixture()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = Process.Start(new ProcessStartInfo("mono", "PhotoService.exe " + port)
                { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
            FormRunner.Wait(() =>
            {
                try { new TcpClient("127.0.0.1", port).Close(); return true; }
                catch (SocketException) { return false; }
            }, "the photo service");
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            server.Kill();
            server.Dispose();
        }
    }

    [CollectionDefinition("form")]
    public class FormCollection : ICollectionFixture<PhotoServiceFixture> { }

    /// <summary>
    /// Starts Form1 as Program does, on an STA thread that runs Application.Run, in a working
    /// folder of its own, and lets a test act on it on that thread.
    /// </summary>
    public sealed class FormRunner : IDisposable
    {
        /// <summary>
        /// Search tags change this static, which a new Form1 reads when there is no flickr.ini.
        /// </summary>
        private static readonly string defaultTags = flickrApplicationData.flickrSearchString;
        public readonly string Folder;
        private readonly bool ownFolder;
        private Form1 form;
        private Control pump;
        private readonly Thread thread;

        public FormRunner(string folder = null)
        {
            ownFolder = (folder == null);
            Folder = folder ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            Directory.SetCurrentDirectory(Folder);
            flickrApplicationData.flickrSearchString = defaultTags;
            ManualResetEventSlim ready = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                // Invokes reach the thread through pump, before the form exists and during its dialogs.
                pump = new Control();
                pump.CreateControl();
                ready.Set();
                form = new Form1();
                if (!form.IsDisposed)
                    Application.Run(form);
                pump.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
        }

        public Form1 Form { get { return form; } }

        public bool Ended() { return thread.Join(20000); }

        public T Ui<T>(Func<T> f) { return (T)pump.Invoke(f); }

        public void Ui(Action a) { pump.Invoke(a); }

        /// <summary>
        /// For what opens a modal dialog: the call returns at once.
        /// </summary>
        private void Post(Action a) { pump.BeginInvoke(a); }

        public T Field<T>(string name)
        {
            return Ui(() => (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
        }

        /// <summary>
        /// Posted, since a menu item may open a modal dialog; later calls run after it.
        /// </summary>
        public void Click(string menuItem) { Post(() => Field<MenuItem>(menuItem).PerformClick()); }

        public void ClickOn(Control c) { Ui(() => Call(c, "OnClick", EventArgs.Empty)); }

        public void Key(Keys key) { Ui(() => Call(form, "OnKeyDown", new KeyEventArgs(key))); }

        /// <summary>
        /// Calls a non-public instance method of the target, chosen by the types of the arguments.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null,
                args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
        }

        public string PhotoNumber { get { return Ui(() => Field<Label>("labelPhotoNumber").Text); } }
        public string Caption { get { return Ui(() => Field<PhotoInfoLabel>("labelPicture").Visible ? Field<PhotoInfoLabel>("labelPicture").Text : ""); } }
        public string MosaicNumber { get { return Ui(() => Field<Label>("labelMosaicNumber").Text); } }

        /// <summary>
        /// Waits until the caption of the photo with this title shows.
        /// </summary>
        public void WaitForPhoto(string title)
        {
            Until(() => Caption.StartsWith(title + "\n") || Caption == title, "photo " + title);
        }

        public void WaitForMosaic()
        {
            Until(() => Field<int>("iconsStillBeingFetched") == 0 && Field<Panel>("panelMosaic").Visible, "mosaic");
        }

        public void Until(Func<bool> done, string what)
        {
            Wait(() => Ui(done), what);
        }

        public static void Wait(Func<bool> done, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("waiting for " + what + "; open: " + string.Join(" | ", Application.OpenForms.Cast<Form>()
                        .Select(f => f.Text + " " + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f))));
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The open dialog (or message box) with this caption, once it shows.
        /// </summary>
        public Form Dialog(string caption)
        {
            Form dialog = null;
            Until(() => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Text == caption && f.Visible)) != null, caption);
            return dialog;
        }

        /// <summary>
        /// Clicks the button until the dialog closes: a click before its modal loop runs is lost.
        /// </summary>
        public void Press(Form dialog, string button)
        {
            Wait(() =>
            {
                try
                {
                    return Ui(() =>
                    {
                        if (!dialog.Visible)
                            return true;
                        dialog.Controls.OfType<Button>().First(c => c.Text == button).PerformClick();
                        return false;
                    });
                }
                catch (InvalidOperationException)
                {
                    return !thread.IsAlive;     // the click ended the form's thread
                }
            }, button);
        }

        public string MessageText(Form messageBox)
        {
            return Ui(() => (string)messageBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(messageBox));
        }

        public void Dispose()
        {
            if (thread.IsAlive && form != null)
                Ui(() => form.Dispose());
            Ended();
            Directory.SetCurrentDirectory(Path.GetTempPath());
            if (ownFolder)
                Directory.Delete(Folder, true);
        }
    }
}
