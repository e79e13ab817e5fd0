/*
 * Runs both ends in one process. It opens a hidden window of the console's class whose procedure
 * prints every WM_COPYDATA it receives. It then loads the add-in into a messenger client, prints
 * the add-in's properties, and feeds each typed line in as an incoming message, so the add-in's
 * forwarding shows up in that window's output.
 */
namespace MSN_Call_in
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Messenger;

    /// <summary>
    /// The start: plays the companion console's hidden window, then does the messenger's part. It
    /// loads the add-in, shows its properties, and delivers each line typed as `Sender: text`.
    /// </summary>
    public static class Program
    {
        public const string ConsoleWindowClass = "BRIVERIA_DirectConsole_MSNCallin_HidenWindowClass";
        private const int WM_COPYDATA = 0x004A;

        public delegate int WndProc(int hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("User32.dll")]
        public static extern int CreateWindow(string lpClassName, WndProc lpfnWndProc);
        [DllImport("User32.dll")]
        public static extern void DestroyWindow(int hWnd);

        public static void Main()
        {
            // Kept in a local so the same delegate instance stays reachable until the KeepAlive
            // below, while native code may still call it.
            WndProc consoleProc = ConsoleProc;
            int hwnd = CreateWindow(ConsoleWindowClass, consoleProc);

            MessengerClient messenger = new MessengerClient();
            new Addin().Initialize(messenger);
            AddInProperties properties = messenger.AddInProperties;
            Console.WriteLine("FriendlyName: " + properties.FriendlyName);
            Console.WriteLine("Creator: " + properties.Creator);
            Console.WriteLine("Description: " + properties.Description);
            Console.WriteLine("PersonalStatusMessage: " + properties.PersonalStatusMessage);
            Console.WriteLine("Status: " + properties.Status);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // IndexOf finds the first separator, so "Alice: hi: there" gives sender "Alice"
                // and text "hi: there". Lines with no separator, or starting with one (colon 0),
                // are skipped.
                int colon = line.IndexOf(": ");
                if (colon > 0)
                {
                    messenger.ReceiveTextMessage(line.Substring(0, colon), line.Substring(colon + 2));
                }
            }

            DestroyWindow(hwnd);
            GC.KeepAlive(consoleProc);
        }

        public static int ConsoleProc(int hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg != WM_COPYDATA)
            {
                return 0;
            }

            // The lParam holds a COPYDATASTRUCT, and its lpData points to an INNERINFO block. For
            // the Unicode layout that block is 4608 bytes: (256 + 2048) chars × 2.
            COPYDATASTRUCT data = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
            INNERINFO info = (INNERINFO)Marshal.PtrToStructure(data.lpData, typeof(INNERINFO));
            Console.WriteLine("WM_COPYDATA dwData {0}, cbData {1}, from \"{2}\": {3}", data.dwData, data.cbData, info.cSender, info.cContent);
            // Returning 1 marks the copy as handled; all other messages get 0.
            return 1;
        }
    }
}
