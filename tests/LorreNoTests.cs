using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using LorreNo;
using LorreNo.PipeClient;
using Microsoft.Win32;
using Services;
using Xunit;

namespace Tests
{
    public class LorreNoTests
    {
        /// <summary>
        /// A recorded "A" tap then "B" tap, as the editor records it: a delay before each key
        /// after the first.
        /// </summary>
        private static KeyCollection Recorded()
        {
            return new KeyCollection(new List<KeyInfo>
            {
                new KeyInfo { Type = KeyInfoType.KeyDown, VKey = Key.A, ScanCode = 0x1E, Timestamp = 1000 },
                new KeyInfo { Type = KeyInfoType.DelayTime, DelayTime = 120 },
                new KeyInfo { Type = KeyInfoType.KeyUp, VKey = Key.A, ScanCode = 0x1E, Timestamp = 1120 },
                new KeyInfo { Type = KeyInfoType.DelayTime, DelayTime = 2050 },
                new KeyInfo { Type = KeyInfoType.KeyDown, VKey = Key.B, ScanCode = 0x30, Timestamp = 3170 },
                new KeyInfo { Type = KeyInfoType.DelayTime, DelayTime = 95 },
                new KeyInfo { Type = KeyInfoType.KeyUp, VKey = Key.B, ScanCode = 0x30, Timestamp = 3265 },
            });
        }

        private static string Describe(IEnumerable<KeyInfo> keys)
        {
            // Timestamp is left out, so the comparisons pass whether or not a round trip keeps it.
            return string.Join(" ", keys.Select(k => k.Type + ":" + k.VKey + ":" + k.ScanCode + ":" + k.DelayTime));
        }

        [Fact]
        public void KeyCollectionBytesRoundTripInMillisecondsAndTenMillisecondUnits()
        {
            KeyCollection recorded = Recorded();

            KeyCollection loaded = new KeyCollection();
            loaded.GetBytesFromEC(recorded.SetBytesToEC());
            Assert.Equal(Describe(recorded), Describe(loaded));

            KeyCollection played = new KeyCollection();
            played.GetBytesFromEC(recorded.SetBytesToEC10MsBase());
            // Delays are stored in 10 ms units with the remainder dropped: 120 gives 12, 2050
            // gives 205 and 95 gives 9. Key entries carry 0.
            Assert.Equal(new[] { 0, 12, 0, 205, 0, 9, 0 }, played.Select(k => k.DelayTime).ToArray());
            // Apart from the delays, the 10 ms form keeps every type, key and scan code.
            Assert.Equal(Describe(recorded.Select(k => new KeyInfo { Type = k.Type, VKey = k.VKey, ScanCode = k.ScanCode, DelayTime = k.DelayTime / 10 })),
                         Describe(played));

            // The collection still holds the keys loaded above, so this shows that a load replaces
            // the contents. Empty input leaves no keys.
            loaded.GetBytesFromEC(new byte[0]);
            Assert.Empty(loaded);
        }

        [Fact]
        public void CloneIsASeparateListOfCopies()
        {
            KeyCollection keys = Recorded();
            KeyCollection copy = (KeyCollection)keys.Clone();
            // This is changed before the removal, so index 1 is still the 120 ms delay in both
            // lists.
            copy[1].DelayTime = 5;
            copy.RemoveAt(0);
            // The original keeps all seven entries and its own delay, so neither the list nor the
            // entries are shared.
            Assert.Equal(7, keys.Count);
            Assert.Equal(120, keys[1].DelayTime);
        }

        [Fact]
        public void SendMacroKeyReachesTheKeyboardService()
        {
            // A fresh name on each run means no existing macro is overwritten, and a failed run
            // leaves nothing to clash with the next.
            string macroName = "tests-" + Guid.NewGuid().ToString("N");
            string macroPath = @"SOFTWARE\ExampleVendor\GameCenter\KeyboardMacro\Macros\" + macroName;
            string assignmentsPath = @"Software\ExampleVendor\GameCenter\KeyboardMacro\Profiles\Current Profile\Key Assignments";
            byte[] data = Recorded().SetBytesToEC10MsBase();
            object userP6;
            // The values UcSingleMacroKey writes when a macro is saved and assigned to P6.
            using (RegistryKey macro = Registry.CurrentUser.CreateSubKey(macroPath))
            using (RegistryKey assignments = Registry.CurrentUser.CreateSubKey(assignmentsPath))
            {
                // This is read before the overwrite so the finally block can restore it. Null
                // means the user had no P6 value.
                userP6 = assignments.GetValue("P6");
                macro.SetValue("Data", data, RegistryValueKind.Binary);
                assignments.SetValue("P6", macroName, RegistryValueKind.String);
            }

            try
            {
                KeyboardService service = new KeyboardService();
                MacroKeyPipeClient client = new MacroKeyPipeClient(Replies.Serve(service.Handle));
                client.Connect();
                Assert.True(client.SendMacroKey(null));

                Stopwatch waited = Stopwatch.StartNew();
                // The request is handled on the server's connection thread, so playback may start
                // after SendMacroKey returns. The wait gives up after 10 s, and the lookups below
                // then fail.
                while (!service.Playing.ContainsKey("P6") && waited.ElapsedMilliseconds < 10000)
                {
                    Thread.Sleep(20);
                }
                Assert.Equal(macroName, service.Playing["P6"].Name);
                Assert.Equal(data, service.Playing["P6"].Data);
                client.Disconnect();
            }
            finally
            {
                // Puts the user's own P6 assignment back.
                Registry.CurrentUser.DeleteSubKeyTree(macroPath, false);
                using (RegistryKey assignments = Registry.CurrentUser.CreateSubKey(assignmentsPath))
                {
                    if (userP6 == null)
                    {
                        // With false, no exception is raised when P6 is already absent, as with
                        // the DeleteSubKeyTree call above.
                        assignments.DeleteValue("P6", false);
                    }
                    else
                    {
                        assignments.SetValue("P6", userP6);
                    }
                }
            }
        }
    }
}
