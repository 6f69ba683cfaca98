/*
 * Carries the tutorial step for TutorialChanged, and Mode is set only through the constructor.
 */
namespace OverClock
{
    public class TutorialChangedEventArgs
    {
        public TUTORIAL_MODE Mode
        {
            get;
            private set;
        }

        public TutorialChangedEventArgs(TUTORIAL_MODE mode)
        {
            Mode = mode;
        }
    }
}
