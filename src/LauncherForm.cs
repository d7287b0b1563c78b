/*
 * Shows a fixed-size setup dialog whose Launch button can write an internet shortcut to the user's
 * desktop, then opens the web client and closes the dialog. Opening the client tries a fixed list
 * of Edge and Chrome install paths in order. It starts the first one found in app mode with a set
 * window size, and falls back to the shell's default handler for the URL if none starts. The
 * repository button and the fallback both hand a URL to the shell. Every launch or file failure is
 * swallowed, so the dialog never shows an error.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

namespace RetroChatPreAlpha
{
    public class LauncherForm : Form
    {
        /// <summary>
        /// APP_URL is both the shortcut target and the launch target, so changing it moves both
        /// together.
        /// </summary>
        private const string APP_URL = "https://chat.example/app.html";
        private const string GITHUB_URL = "https://github.com/example-dev/RetroChat";

        private CheckBox chkDesktopShortcut;
        private Button btnLaunch;
        private Button btnGitHub;
        private Button btnClose;

        public LauncherForm()
        {
            this.Text = "RetroChat (Pre-Alpha v0.1.0) - Setup & Desktop Client";
            this.Size = new Size(480, 325);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.BackColor = Color.FromArgb(242, 249, 253);
            this.Font = new Font("Tahoma", 9f, FontStyle.Regular);

            // The header is docked to the top and 76 pixels high; the other controls use absolute
            // positions that start below it, from y = 92.
            var panelHeader = new Panel { Dock = DockStyle.Top, Height = 76, BackColor = Color.FromArgb(0, 175, 240) };
            var lblTitle = new Label { Text = "RetroChat Pre-Alpha v0.1.0", Font = new Font("Tahoma", 15f, FontStyle.Bold), ForeColor = Color.White, AutoSize = true, Location = new Point(18, 14) };
            panelHeader.Controls.Add(lblTitle);
            var lblSub = new Label { Text = "Classic 2010 Messenger && VoIP Desktop Client", Font = new Font("Tahoma", 9f, FontStyle.Regular), ForeColor = Color.FromArgb(230, 248, 255), AutoSize = true, Location = new Point(20, 44) };
            panelHeader.Controls.Add(lblSub);
            this.Controls.Add(panelHeader);

            var lblDesc = new Label
            {
                Text = "Welcome to the RetroChat Pre-Alpha Desktop Client!\r\n\r\n" +
                       "• Launches the standalone 2010 RetroChat Messenger window\r\n" +
                       "• Two-way Voice, Video, Screen Share, Friends && Servers\r\n" +
                       "• Official GitHub: github.com/example-dev/RetroChat",
                Location = new Point(22, 92),
                Size = new Size(430, 88),
                ForeColor = Color.FromArgb(27, 53, 71)
            };
            this.Controls.Add(lblDesc);

            // Checked starts as true, so a launch writes the shortcut unless the user clears the
            // box.
            chkDesktopShortcut = new CheckBox
            {
                Text = "Create a 'RetroChat (Pre-Alpha)' shortcut on my Desktop",
                Checked = true,
                AutoSize = true,
                Location = new Point(24, 186),
                ForeColor = Color.FromArgb(14, 95, 138),
                Font = new Font("Tahoma", 9f, FontStyle.Bold)
            };
            this.Controls.Add(chkDesktopShortcut);

            btnLaunch = new Button
            {
                Text = "Launch RetroChat Client",
                Size = new Size(205, 38),
                Location = new Point(24, 224),
                BackColor = Color.FromArgb(110, 184, 0),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Tahoma", 9.5f, FontStyle.Bold)
            };
            btnLaunch.Click += OnLaunchClick;
            this.Controls.Add(btnLaunch);

            btnGitHub = new Button
            {
                Text = "GitHub Repo ↗",
                Size = new Size(115, 38),
                Location = new Point(238, 224),
                BackColor = Color.FromArgb(0, 155, 226),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Tahoma", 8.5f, FontStyle.Bold)
            };
            // Errors from starting the shell are caught and ignored, and the dialog stays open
            // after this button.
            btnGitHub.Click += (s, e) => {
                try { Process.Start(new ProcessStartInfo { FileName = GITHUB_URL, UseShellExecute = true }); } catch {}
            };
            this.Controls.Add(btnGitHub);

            btnClose = new Button
            {
                Text = "Cancel",
                Size = new Size(85, 38),
                Location = new Point(362, 224)
            };
            // Closing the form passed to Application.Run ends the message loop and with it the
            // program.
            btnClose.Click += (s, e) => this.Close();
            this.Controls.Add(btnClose);
        }

        private void OnLaunchClick(object sender, EventArgs e)
        {
            // The shortcut is written before launching, and any failure while writing it is
            // ignored so the launch still happens.
            if (chkDesktopShortcut.Checked)
            {
                try
                {
                    string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    string shortcutPath = Path.Combine(desktop, "RetroChat (Pre-Alpha).url");
                    // A .url file is an INI-style text file: an [InternetShortcut] section holding
                    // a URL key. WriteAllText replaces any existing file of this name, so repeated
                    // launches leave one shortcut.
                    string content = "[InternetShortcut]\r\nURL=" + APP_URL + "\r\n";
                    File.WriteAllText(shortcutPath, content);
                }
                catch {}
            }

            LaunchStandaloneWindow(APP_URL);
            // Close runs once the launch call returns, whether or not any browser actually
            // started.
            this.Close();
        }

        public static void LaunchStandaloneWindow(string url)
        {
            // Array order sets the preference: both Edge locations first, then both Chrome
            // locations.
            string[] browsers = new string[] {
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Microsoft\\Edge\\Application\\msedge.exe"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Microsoft\\Edge\\Application\\msedge.exe"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Google\\Chrome\\Application\\chrome.exe"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Google\\Chrome\\Application\\chrome.exe")
            };

            foreach (string b in browsers)
            {
                // A missing path is skipped. A path that exists but throws on start falls through
                // to the next candidate.
                if (File.Exists(b))
                {
                    try
                    {
                        // --app opens the URL in a window without browser toolbars, and
                        // --window-size asks for 1060 by 740. The URL is appended unquoted, so it
                        // stays one argument only while it has no spaces.
                        ProcessStartInfo psi = new ProcessStartInfo
                        {
                            FileName = b,
                            Arguments = "--app=" + url + " --window-size=1060,740",
                            UseShellExecute = true
                        };
                        Process.Start(psi);
                        // Returning on the first successful start means at most one browser window
                        // opens.
                        return;
                    }
                    catch { continue; }
                }
            }
            // This line is reached only when no candidate exists or every start failed. The shell
            // then opens the URL with the default handler for its scheme, and a failure here is
            // ignored too.
            try { Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true }); } catch {}
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // Visual styles must be enabled before any control is created, so this runs before the
            // form is constructed.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new LauncherForm());
        }
    }
}
