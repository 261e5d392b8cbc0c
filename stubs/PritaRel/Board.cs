// Stand-in for the maker's board library (board link): drives the board through UFE_Protocol and
// raises the events that the application follows.
using System;
using PritaRel.Config;
using PritaRel.GuiTools;
using PritaRel.Tools;
using UFE_PritaRel.Protocol;
using UFE_PritaRel.USB;

namespace PritaRel.Board
{
    public enum ConfigureMode { AsyncAll }

    public class BoardLink : IDisposable
    {
        public DataTreeRoot DataTree { get; }
        public MainThread MainThread { get; }
        public UserInput UserInput { get; }
        public UFE_Protocol Protocol { get; }

        public event Action OnDaqBeforeStart;
        public event Action OnDaqEnded;
        public event Action<GuiEnable> OnGuiEnabled;
        public event Action<string> OnFx3UpgradeDone;
        public event Action<byte, string> OnFx3UpgradeStatus;

        private readonly Func<bool> m_autoBoardId;

        public BoardLink(DataTreeRoot x_dataTree, BoardLibSettings x_settings, Func<UFE_USB, UFE_Protocol> x_protocol,
            MainThread x_mainThread, UserInput x_userInput, Func<bool> x_autoBoardId)
        {
            DataTree = x_dataTree;
            MainThread = x_mainThread;
            UserInput = x_userInput;
            m_autoBoardId = x_autoBoardId;
            Protocol = x_protocol(new UFE_USB());
        }

        // Not implemented until the "Board link", "DAQ" and "FX3 upgrade" issues.
        public void BoardConfigure(ConfigureMode x_mode, DataTreeArray[] x_arrays = null, bool x_readBack = false, bool x_arraysOnly = false) => throw new NotImplementedException();
        public void UpdateUserParameters(DataTreeVar x_var) => throw new NotImplementedException();
        public string GetFirmwareVersion(out string x_mezzanine) => throw new NotImplementedException();
        public void SetDirectParameters() => throw new NotImplementedException();

        public void Dispose()
        {
        }
    }
}
