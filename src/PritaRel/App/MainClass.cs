/*
 * Starts the GTK application: a start window is shown, the main window replaces it shortly after
 * the loop begins, and any exception escaping startup or the loop is written to a crash log.
 */
using System;
using System.IO;
using Gtk;
using PritaRel.GuiTools; using PritaRel.Graphics;


namespace PritaRel.App
{
    class MainClass
    {
        public static void Main(string[] args)
        {
            try
            {
                Application.Init();

                var startWindow = new StartWindow();
                startWindow.Show();

                //Hide the start window
                GLib.Timeout.Add(100, () =>
                {
                    var app = new MainWindow();
                    app.Show();

                    startWindow.Hide();
                    startWindow = null;

                    return false;
                });

                Application.Run();
            }
            catch (Exception e)
            {
                var exceptionLog = new System.Text.StringBuilder();
                Exception exception = e;
                // Walks the InnerException chain and writes each message and stack trace; the
                // first entry gets the "occurred" prefix and later ones are marked as inner.
                do
                {
                    if (exceptionLog.Length == 0)
                    {
                        exceptionLog.Append("An exception has occurred: ");
                    }
                    else
                    {
                        exceptionLog.Append("\nInner exception: ");
                    }

                    exceptionLog.Append(exception.Message);
                    exceptionLog.Append("\n");
                    exceptionLog.Append(exception.StackTrace);

                    exception = exception.InnerException;
                } while (exception != null);

                // The file is named after the current local time, in a fixed form without path
                // separators, colons or spaces.
                File.WriteAllText("Crash_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".log", exceptionLog.ToString());
            }
        }
    }
}
