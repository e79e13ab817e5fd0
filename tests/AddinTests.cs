namespace MSN_Call_in
{
    using System;
    using System.IO;
    using Microsoft.Messenger;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// The add-in as the example joins it: the stand-in client, and the console's window opened
    /// through the User32 stand-in. The tests of one class share the window table and the
    /// registry and do not run in parallel.
    /// </summary>
    public class AddinTests
    {
        [Fact]
        public void InitializeSetsPropertiesAndBusyStatus()
        {
            MessengerClient messenger = new MessengerClient();
            Addin addin = new Addin();
            addin.Initialize(messenger);

            AddInProperties properties = messenger.AddInProperties;
            Assert.Same(messenger, addin.Client);
            Assert.Equal("Sam Carter", properties.Creator);
            Assert.Equal("Direct Console", properties.FriendlyName);
            Assert.Equal("This addin is made to notify another window when receiving a message.", properties.Description);
            Assert.Equal("Direct Console", properties.PersonalStatusMessage);
            Assert.Equal(UserStatus.Busy, properties.Status);
        }

        [Fact]
        public void ForwardsMessageToConsoleWindow()
        {
            Assert.Equal("WM_COPYDATA dwData 123, cbData 4608, from \"Alice\": hello :-) (h5)", this.Deliver("hello :-) (h5)", true));
        }

        [Fact]
        public void FilterReplacesCodesOnlyWhenValueIsNonzeroInteger()
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BRIVERIA\Direct Console");
            try
            {
                key.SetValue("FilterMSNImage", 1);
                Assert.EndsWith(": hello :) :) :)", this.Deliver("hello :-) (h5) <:o)", true));
                key.SetValue("FilterMSNImage", "1");
                Assert.EndsWith(": hello :-)", this.Deliver("hello :-)", true));
                key.SetValue("FilterMSNImage", 0);
                Assert.EndsWith(": hello :-)", this.Deliver("hello :-)", true));
            }
            finally
            {
                key.DeleteValue("FilterMSNImage", false);
                key.Close();
            }
        }

        [Fact]
        public void MessageWithoutConsoleWindowIsDropped()
        {
            Assert.Equal(string.Empty, this.Deliver("hello", false));
        }

        /// <summary>
        /// Delivers a message from Alice to a freshly loaded add-in and returns what the example's
        /// console window printed of it.
        /// </summary>
        private string Deliver(string text, bool consoleOpen)
        {
            MessengerClient messenger = new MessengerClient();
            new Addin().Initialize(messenger);
            Program.WndProc proc = Program.ConsoleProc;
            int hwnd = consoleOpen ? Program.CreateWindow(Program.ConsoleWindowClass, proc) : 0;
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                messenger.ReceiveTextMessage("Alice", text);
            }
            finally
            {
                Console.SetOut(stdout);
                Program.DestroyWindow(hwnd);
                GC.KeepAlive(proc);
            }

            return output.ToString().TrimEnd();
        }
    }
}
