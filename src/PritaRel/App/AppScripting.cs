/*
 * Exposes the board tab's three reset options to scripts and socket clients; each method forwards
 * one bool to the matching setter of the AppBoardTab given at construction.
 */
using PritaRel.Scripting;

namespace PritaRel.App
{
    public class AppScripting : UFE_PritaRel.Scripting.UFE_BaseSynchronization
    {
        AppBoardTab m_appBoardTab;

        public AppScripting(AppBoardTab x_appBoardTab)
        {
            m_appBoardTab = x_appBoardTab;
        }

        [VisibleFromScript]
        [VisibleFromSocket]
        public void ResetFifosBeforeStart(bool x_enable)
        {
            // The constructor accepts null, so each call checks the tab first and throws a
            // NullReferenceException with its own message when it is missing.
            if (m_appBoardTab != null) m_appBoardTab.EnableResetFifos = x_enable;
            else throw new System.NullReferenceException("Application Board Tab is not defined");
        }

        [VisibleFromScript]
        [VisibleFromSocket]
        public void ResetCountersBeforeStart(bool x_enable)
        {
            if (m_appBoardTab != null) m_appBoardTab.EnableResetCounters = x_enable;
            else throw new System.NullReferenceException("Application Board Tab is not defined");
        }

        [VisibleFromScript]
        [VisibleFromSocket]
        public void ResetReadoutSignalStartBeforeStart(bool x_enable)
        {
            if (m_appBoardTab != null) m_appBoardTab.EnableResetSigStartReadout = x_enable;
            else throw new System.NullReferenceException("Application Board Tab is not defined");
        }
    }

}
