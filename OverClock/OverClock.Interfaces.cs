/*
 * Declares the contracts between the module's parts. IOverclockCommand is the request set that
 * OCPipeClient implements, with each method reporting only whether its request was written.
 * ILayoutMode and ITutorial pair switching methods with a change event, and IPageChanged carries a
 * single notification.
 */
using System;

namespace OverClock
{
    public interface ILayoutMode
    {
        event LayoutChangedEventHandler LayoutChanged;
        void LayoutAdvanceMode();
        void LayoutNormalMode();
        void LayoutRestoreToDefaultMode();
        void LayoutDisableTunningPage();
        void LayoutEnableTunningPage();
    }

    public interface IOverclockCommand
    {
        bool StartBenchmark();
        bool StopBenchmark(bool userCancel);
        bool GetMonitoringValue(UInt64 monitorId);
        bool GetPhysicalCores();
        bool GetTuningControl(UInt64 controlId);
        bool Tuning(CruiserTuningProposal proposal);
        bool GetCpuUsage();
        bool GetWatchdogFailed();
        bool GetXtuServiceStatus();
    }

    public interface ITutorial
    {
        event TutorialChangedEventHandler TutorialChanged;
        void FirstRunBenchmarkStart();
        void FirstRunBenchmarkFinished();
        void TuningFinished();
        void SecondRunBenchmarkFinished();
    }

    public interface IPageChanged
    {
        void PageChanged();
    }
}
