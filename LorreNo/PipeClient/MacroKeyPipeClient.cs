using System;

namespace LorreNo.PipeClient
{
    public enum MacroKeyCommand : ushort
    {
        /// <summary>
        /// A message from the keyboard service; the module takes no action on it yet.
        /// </summary>
        COMMAND_YOUR_COMMAND = 1,
        /// <summary>
        /// Tells the keyboard service that the key assignments or the macros in the registry
        /// changed, so it reloads them.
        /// </summary>
        COMMAND_MACRO_KEY_CHANGED = 2,
    }

    /// <summary>
    /// The client of the keyboard service's pipe.
    /// </summary>
    public class MacroKeyPipeClient : global::PipeClient.PipeClientBase
    {
        public const string PipeName = "CruiserPipeMacroKey";

        public MacroKeyPipeClient(string path) : base(path)
        {
        }

        public bool SendMacroKey(byte[] data)
        {
            global::PipeClient.PipeData command = new global::PipeClient.PipeData();
            command.commandId = (UInt16)MacroKeyCommand.COMMAND_MACRO_KEY_CHANGED;
            command.Data = data;

            return protocol != null && protocol.Write(command);
        }
    }
}
