// Stand-in for the keyboard service that LorreNo tells of changed macro keys. The keyboard is a
// device and is not driven: on each change the stand-in reads the key assignments and each
// assigned macro's Data from the registry keys the module writes, and records (and prints) which
// keys now play which macro.
using System;
using System.Collections.Generic;
using LorreNo.PipeClient;
using Microsoft.Win32;
using PipeClient;

namespace Services
{
    public class KeyboardService
    {
        private const string AssignmentsKey = @"Software\ExampleVendor\GameCenter\KeyboardMacro\Profiles\Current Profile\Key Assignments";
        private const string MacrosKey = @"SOFTWARE\ExampleVendor\GameCenter\KeyboardMacro\Macros";

        public class PlayedMacro
        {
            public string Name;
            public byte[] Data;
        }

        /// <summary>
        /// Each assigned key and the macro it plays, as of the last change. Replaced whole on each
        /// change.
        /// </summary>
        public volatile Dictionary<string, PlayedMacro> Playing = new Dictionary<string, PlayedMacro>();

        public void Handle(PipeData request, PipeProtocol connection)
        {
            if (request.commandId != (ushort)MacroKeyCommand.COMMAND_MACRO_KEY_CHANGED)
            {
                return;
            }

            Dictionary<string, PlayedMacro> playing = new Dictionary<string, PlayedMacro>();
            using (RegistryKey assignments = Registry.CurrentUser.OpenSubKey(AssignmentsKey))
            using (RegistryKey macros = Registry.CurrentUser.OpenSubKey(MacrosKey))
            {
                if (assignments == null || macros == null)
                {
                    return;
                }
                foreach (string keyName in assignments.GetValueNames())
                {
                    string macroName = Convert.ToString(assignments.GetValue(keyName));
                    using (RegistryKey macro = macroName.Length == 0 ? null : macros.OpenSubKey(macroName))
                    {
                        if (macro != null)
                        {
                            playing[keyName] = new PlayedMacro { Name = macroName, Data = (byte[])macro.GetValue("Data") };
                            Console.WriteLine("{0} plays {1}", keyName, macroName);
                        }
                    }
                }
            }
            this.Playing = playing;
        }
    }
}
