/*
 * Exercises LauncherForm inside a fresh temporary working folder. The constructor points
 * XDG_DESKTOP_DIR at a Desktop subfolder and changes into the working folder, and Dispose changes
 * out of it and deletes it. Tests use Place to copy the browser program from the test output
 * folder to candidate browser paths, then drive the form or call LaunchStandaloneWindow.
 * BrowserLog reads browser.log to see which command line was started, and the tests also check for
 * any .url shortcut.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RetroChatPreAlpha.Tests
{
    // One class, so xunit runs these one at a time: they share the working folder and environment.
    public class LauncherFormTests : IDisposable
    {
        // Program Files is empty under Mono, so these are the candidate paths, relative to the working folder.
        private const string Edge = "Microsoft\\Edge\\Application\\msedge.exe";
        private const string Chrome = "Google\\Chrome\\Application\\chrome.exe";
        /// <summary>
        /// The leading space lets this be appended straight to a browser path in the EndsWith
        /// assertions.
        /// </summary>
        private const string AppArgs = " --app=https://chat.example/app.html --window-size=1060,740";
        /// <summary>
        /// xunit creates a new instance for each test, so a random name gives every test its own
        /// empty folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string desktop;

        public LauncherFormTests()
        {
            desktop = Path.Combine(dir, "Desktop");
            Directory.CreateDirectory(desktop);
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            // Moves out of the folder before the recursive delete, so the process no longer holds
            // it as its working directory.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(dir, true);
        }

        // File.Exists looks for the literal path; Mono starts the one with slashes, unless it is left out.
        private static void Place(string path, bool startable = true)
        {
            string browser = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser");
            File.Copy(browser, path);
            // When not startable, only the backslash-named file exists, so File.Exists finds the
            // browser but starting it fails.
            if (!startable) return;
            Directory.CreateDirectory(Path.GetDirectoryName(path.Replace('\\', '/')));
            File.Copy(browser, path.Replace('\\', '/'));
        }

        private static string[] BrowserLog()
        {
            // Polls up to 100 times at 100 ms, about ten seconds, for the log to appear, then
            // waits 300 ms more before reading it.
            for (int i = 0; i < 100 && !File.Exists("browser.log"); i++) Thread.Sleep(100);
            Thread.Sleep(300);
            return File.ReadAllLines("browser.log");
        }

        private static LauncherForm Shown()
        {
            var form = new LauncherForm();
            form.Show();
            return form;
        }

        private static void Click(Form form, string text)
        {
            // Single throws unless exactly one button's text starts with the given prefix.
            form.Controls.OfType<Button>().Single(b => b.Text.StartsWith(text)).PerformClick();
        }

        [Fact]
        public void MainRunsTheDialogUntilItIsClosed()
        {
            LauncherForm shown = null;
            // Idle fires once the message loop in Main is running, and closing the form there lets
            // Main return.
            EventHandler close = (s, e) => { shown = Application.OpenForms.OfType<LauncherForm>().Single(); shown.Close(); };
            Application.Idle += close;
            try { LauncherForm.Main(new string[0]); }
            finally { Application.Idle -= close; }
            // Also fails with a null reference if Idle never found the form.
            Assert.True(shown.IsDisposed);
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void LaunchWritesTheCheckedShortcutStartsTheBrowserAndCloses(bool check, bool desktopExists)
        {
            // With the Desktop folder removed, no shortcut may be written, but the browser must
            // still start.
            if (!desktopExists) Directory.Delete(desktop);
            Place(Edge);
            var form = Shown();
            form.Controls.OfType<CheckBox>().Single().Checked = check;
            Click(form, "Launch");
            // Searches the whole temporary folder, so a shortcut written anywhere is caught, not
            // only one on the Desktop.
            string[] shortcuts = Directory.GetFiles(dir, "*.url", SearchOption.AllDirectories);
            if (check && desktopExists)
                Assert.Equal("[InternetShortcut]\r\nURL=https://chat.example/app.html\r\n", File.ReadAllText(Assert.Single(shortcuts)));
            else
                Assert.Empty(shortcuts);
            // The slash form is expected because that is the copy Mono actually starts.
            Assert.EndsWith("/Microsoft/Edge/Application/msedge.exe" + AppArgs, Assert.Single(BrowserLog()));
            Assert.True(form.IsDisposed);
        }

        [Theory]
        [InlineData(true, true, true, "Microsoft/Edge/Application/msedge.exe")]
        [InlineData(false, false, true, "Google/Chrome/Application/chrome.exe")]
        [InlineData(true, false, true, "Google/Chrome/Application/chrome.exe")]
        [InlineData(false, false, false, null)]
        public void LaunchStandaloneWindowStartsTheFirstBrowserThatStarts(bool edge, bool edgeStarts, bool chrome, string started)
        {
            // In the third row Edge is found but cannot start, so the launch must fall through to
            // Chrome.
            if (edge) Place(Edge, edgeStarts);
            if (chrome) Place(Chrome);
            LauncherForm.LaunchStandaloneWindow("https://test.example/chat");
            if (started == null)
            {
                // With no browser placed, waits a second before checking that no browser.log was
                // written.
                Thread.Sleep(1000);
                Assert.False(File.Exists("browser.log"));
            }
            else
                Assert.EndsWith("/" + started + " --app=https://test.example/chat --window-size=1060,740", Assert.Single(BrowserLog()));
        }

        [Fact]
        public void GitHubLeavesTheDialogOpen()
        {
            var form = Shown();
            Click(form, "GitHub");
            // The form is still visible after the click, so the GitHub button did not close it,
            // and the test closes it itself.
            Assert.True(form.Visible);
            form.Close();
        }

        [Fact]
        public void CancelClosesTheDialog()
        {
            var form = Shown();
            Click(form, "Cancel");
            Assert.True(form.IsDisposed);
        }
    }
}
