/*
 * Checks HelperUtils.GetForegroundWindowCaptureString by opening an xterm with a unique title and
 * focusing it with xdotool. It expects the window's title, class and instance names joined by
 * colons. A second test expects null when no window is focused.
 */
using System;
using System.Diagnostics;
using Xunit;

namespace LORDELIN.Shared.Tests
{
    /// <summary>
    /// Runs under Xvfb (xvfb-run), where the user32.dll stand-in answers from the focused X window.
    /// </summary>
    public class HelperUtilsTests
    {
        [Fact]
        public void GetForegroundWindowCaptureString_DescribesTheFocusedWindow()
        {
            // A GUID suffix keeps the title unique, so the xdotool name search matches only this
            // window.
            var title = "Capture test " + Guid.NewGuid().ToString("N");
            using var xterm = Process.Start("xterm", new[] { "-T", title });
            try
            {
                using (var xdotool = Process.Start("xdotool", new[] { "search", "--sync", "--name", title, "windowfocus", "--sync" }))
                {
                    Assert.True(xdotool.WaitForExit(20000));
                }

                Assert.Equal($"{title}:XTerm:xterm", HelperUtils.GetForegroundWindowCaptureString());
            }
            finally
            {
                // Run in finally so the xterm is closed even when an assertion fails.
                xterm.Kill();
                xterm.WaitForExit();
            }
        }

        [Fact]
        public void GetForegroundWindowCaptureString_IsNullWithNoWindowFocused()
        {
            Assert.Null(HelperUtils.GetForegroundWindowCaptureString());
        }
    }
}
