/*
 * Delegate types for callbacks and events, such as the GET_STARTED callback that MainControl hands
 * to PageWelcome.
 */
using System;

namespace OverClock
{
    public delegate void GET_STARTED();
    public delegate void EULA_ACCEPT();

    public delegate void LayoutChangedEventHandler(object sender, LayoutChangedEventArgs e);
    public delegate void TutorialChangedEventHandler(object sender, TutorialChangedEventArgs e);

    public delegate void CpuCoreSelected(UInt32 id);
}
