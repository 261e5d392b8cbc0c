// Stand-in for the maker's board library (menus): the File, Util and Help menus of the main window.
using System;
using Gtk;
using PritaRel.Config;

namespace PritaRel.GuiTools
{
    public class LibMenu
    {
        public event Action<string, DataTreeRoot> ConfigLoaded;
        public event Action<string> ConfigSaved;
        public bool FileChanged { get; set; }

        private readonly IGuiApplication m_guiApp;
        private readonly AccelGroup m_accelGroup;
        private readonly ConfigFileExtension m_extension;

        public LibMenu(IGuiApplication x_guiApp, AccelGroup x_accelGroup, ConfigFileExtension x_extension)
        {
            m_guiApp = x_guiApp;
            m_accelGroup = x_accelGroup;
            m_extension = x_extension;
        }

        public MenuItem CreateFileMenu()
        {
            GuiMenu.AddSubMenu("File", out var l_item);
            return l_item;
        }

        public MenuItem CreateUtilMenu()
        {
            GuiMenu.AddSubMenu("Util", out var l_item);
            return l_item;
        }

        public MenuItem CreateHelpMenu()
        {
            GuiMenu.AddSubMenu("Help", out var l_item);
            return l_item;
        }

        public void SetGuiEnable(GuiEnable x_en)
        {
        }

        public bool CheckQuit()
        {
            return true;
        }
    }
}
