/*
 * Supplies the App menu and the DAQ-file helpers behind it. CreateAppMenu builds the submenu and
 * must run before SetGuiEnable, which uses the menu that CreateAppMenu stores. The Version item
 * asks the board link for firmware text and shows it. ProcessDaqFileWithChannelSelection wraps a
 * caller's action: a file is first resolved or picked, then a channel selection dialog runs, and
 * the action receives both.
 */
using System;
using PritaRel.Board;
using PritaRel.GuiTools;
using PritaRel.Tools;
using PritaRel.Graphics;
using Gtk;

namespace PritaRel.App
{
    class AppMenu
    {
        readonly IGuiApplication m_guiApp;
        readonly AppSettings.Application m_appSettings;

        Menu m_appMenu;

        public AppMenu(IGuiApplication x_guiApp, AppSettings.Application x_appSettings)
        {
            if (x_guiApp == null) throw new ArgumentNullException(nameof(x_guiApp));
            if (x_appSettings == null) throw new ArgumentNullException(nameof(x_appSettings));
            m_appSettings = x_appSettings;
            m_guiApp = x_guiApp;
        }

        public void SetGuiEnable(GuiEnable x_en)
        {
            // Ready, Measuring and Doing leave the menu usable; every other state greys it out.
            switch (x_en)
            {
                case GuiEnable.Ready:
                case GuiEnable.Measuring:
                case GuiEnable.Doing:
                    m_appMenu.Sensitive = true;
                    break;
                default:
                    m_appMenu.Sensitive = false;
                    break;
            }
        }

        public MenuItem CreateAppMenu()
        {
            MenuItem appMenuItem;
            m_appMenu = GuiMenu.AddSubMenu("App", out appMenuItem);
            
            GuiMenu.AddMenuItem(m_appMenu, "Version", () => OnVersion());

            return appMenuItem;
        }

        private void OnVersion()
        {
            string mezzanine;
            string fwVersion = m_guiApp.Link.GetFirmwareVersion(out mezzanine);

            // A null version means nothing is shown; a non-empty mezzanine string is appended with
            // no separator.
            if (fwVersion != null)
            {
                if (!string.IsNullOrEmpty(mezzanine)) fwVersion += mezzanine;
                m_guiApp.Link.UserInput.Show(fwVersion, "Application versions");
            }
        }

        private void GetDaqFile(Action<string> x_action, string x_filename = null, bool x_openDirectly = false)
        {
            string filename = x_filename;
            // A supplied name that does not exist on disk is dropped, so it neither opens directly
            // nor seeds the picker.
            if (x_filename != null && !System.IO.File.Exists(x_filename)) filename = null;

            // The picker is skipped only when opening directly with an existing file; for example,
            // openDirectly true with a missing file still shows the picker, which starts in the
            // last DAQ directory.
            if (!x_openDirectly || filename == null)
            {                
                string lastDir = m_guiApp.LibSettings.GetLastDirectory(DirectoryCategory.DaqReadFile);
                filename = GuiHelpers.PickFileToRead("Choose DAQ File To Process", new[] { "DAQ file", "*.daq" }, filename, null, lastDir);

                if (filename != null)
                {
                    // Remembers the chosen file's folder for the next pick; a cancelled picker
                    // leaves the stored directory alone, and the action is not run.
                    m_guiApp.LibSettings.SetLastDirectory(DirectoryCategory.DaqReadFile, System.IO.Path.GetDirectoryName(filename));
                }
            }

            if (filename != null) x_action(filename);
        }

        public void ProcessDaqFileWithChannelSelection(Action<string, Tools.AmplHistoPlot.ChannelsSelection> x_action, string x_filename = null, bool x_openDirectly = false)
        {
            Action<string> fileAction = (x_file) =>
            {
                Tools.AmplHistoPlot.ChannelsSelection selection = null;
                // The dialog is built, run and destroyed inside the delegate given to
                // RunOnMainThread; selection stays null unless the user answers Ok.
                m_guiApp.Link.MainThread.RunOnMainThread(() =>
                {
                    using (var select = new ChannelSelectDialog(64, null))
                    {
                        try
                        {
                            if (select.Run() == (int)ResponseType.Ok)
                                selection = select.SelectedChannels;
                        }
                        finally
                        {
                            select.Destroy();
                        }
                    }
                });


                if (selection != null)
                {
                    // Copies up to the first four selected channels.
                    uint[] l_channels = new uint[4];
                    for (uint l_index = 0; l_index < l_channels.Length && l_index < selection.Channels.Length; l_index++)
                        l_channels[l_index] = selection.Channels[l_index];

                    x_action(x_file, selection);
                }
            };

            GetDaqFile(fileAction, x_filename, x_openDirectly);
        }
    }

}
