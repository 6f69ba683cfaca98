namespace OverClock
{
    /// <summary>
    /// A value proposed for one tuning control. OCPipeClient.Tuning writes Id, Value and Reboot in
    /// 4, 4 and 1 bytes, and Result after them; the service sends the proposal back with Result
    /// set when the value was applied.
    /// </summary>
    public class CruiserTuningProposal
    {
        public uint Id { get; set; }
        public float Value { get; set; }
        public bool Reboot { get; set; }
        public bool Result { get; set; }

        public CruiserTuningProposal(uint id, float value, bool reboot)
        {
            Id = id;
            Value = value;
            Reboot = reboot;
        }
    }
}
