using System.Collections.Generic;

namespace LorreNo
{
    /// <summary>
    /// A key press, a key release, or the delay between two of them.
    /// </summary>
    public enum KeyInfoType
    {
        KeyDown,
        KeyUp,
        DelayTime,
    }

    /// <summary>
    /// Stored as a DWORD, so the order of the members must stay.
    /// </summary>
    public enum DelayOptions
    {
        RecordedDelay,
        FixedDelay,
        NoDelay,
    }

    public enum ContentChangedEventActions
    {
        KeyClicked,
        ModifyDelayTime,
        DeleteKey,
    }

    /// <summary>
    /// What the user did in a KeyDisplayPanel, at which item positions.
    /// </summary>
    public class ContentChangedEventArgs
    {
        public ContentChangedEventActions Action { get; set; }
        public List<int> ItemIndices { get; set; }
        public int DelayTime { get; set; }
    }

    /// <summary>
    /// What the record button does when clicked next, and so what it shows.
    /// </summary>
    public enum RecordButtonStatus
    {
        Record,
        Stop,
        Resume,
    }

    public enum MacroKeyEditorMode
    {
        CREATE,
        MODIFY,
    }

    public class MacroKeySavedEventArgs
    {
        public MacroKeyEditorMode mode;
        public CbxItemSrc item;
    }
}
