/*
 * Forwards each incoming instant message to another local window identified by a fixed window
 * class name. When the messenger host calls Initialize, the add-in stores the client, sets its
 * add-in properties and subscribes to incoming text messages. For each message, the handler finds
 * the receiving window and, if a registry flag is set, replaces face codes in the text with one
 * face string. It then packs the sender name and text into unmanaged memory and delivers them with
 * a synchronous WM_COPYDATA send. Nothing is sent when the window is absent.
 */
namespace MSN_Call_in
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Messenger;
    using Microsoft.Win32;

    /// <summary>
    /// Laid out to match the Win32 structure that WM_COPYDATA expects in lParam: a caller-chosen
    /// tag, a byte count and a pointer to those bytes.
    /// </summary>
    public struct COPYDATASTRUCT
    {
        public int dwData;
        public int cbData;
        public IntPtr lpData;
    }
    
    public class Addin : IMessengerAddIn
    {
        private const int WM_COPYDATA = 0x004A;

        private MessengerClient client;
        private string strSmileFace = ":)";
        /// <summary>
        /// Codes replaced by strSmileFace when filtering is on, applied in array order; for example
        /// "See you :D" becomes "See you :)".
        /// </summary>
        private string[] strFaceIcon = {
            "(h5)",
            ":-)",
            ":D",
            ":d",
            ":-D",
            ":-d",
            ":-O",
            ":-o",
            ":O",
            ":o",
            ":-P",
            ":-p",
            ":P",
            ":p",
            ";)",
            ";-)",
            ":(",
            ":-(",
            ":S",
            ":s",
            ":-S",
            ":-s",
            ":|",
            ":-|",
            ":'(",
            ":$",
            ":-$",
            "(H)",
            "(h)",
            ":@",
            ":-@",
            "(A)",
            "(a)",
            "(6)",
            ":-#",
            "8o|",
            "8-|",
            "^o)",
            ":-*",
            "+o(",
            ":^)",
            "*-)",
            "<:o)",
            "8-)",
            "|-)",
            "(C)",
            "(c)",
            "(Y)",
            "(y)",
            "(N)",
            "(n)",
            "(B)",
            "(U)",
            "(D)",
            "(d)",
            "(X)",
            "(x)",
            "(Z)",
            "(z)",
            "({)",
            "(})",
            ":-[",
            ":[",
            "(^)",
            "(L)",
            "(l)",
            "(U)",
            "(u)",
            "(K)",
            "(k)",
            "(G)",
            "(g)",
            "(F)",
            "(f)",
            "(W)",
            "(w)",
            "(P)",
            "(p)",
            "(~)",
            "(@)",
            "(&)",
            "(T)",
            "(t)",
            "(I)",
            "(i)",
            "(8)",
            "(S)",
            "(*)",
            "(E)",
            "(e)",
            "(0)",
            "(O)",
            "(o)",
            "(M)",
            "(m)",
            "(sn)",
            "(bah)",
            "(pl)",
            "(||)",
            "(pi)",
            "(so)",
            "(au)",
            "(ap)",
            "(um)",
            "(ip)",
            "(co)",
            "(mp)",
            "(st)",
            "(li)",
            "(mo)",
            "(#)",
            "(R)",
            "(r)",
            "(tu)",
            "(brb)",
            "<:))"
        };

        #region IMessengerAddIn Members
        
        [DllImport("User32.dll")]
        static extern int FindWindow(string lpClassName,string lpWindowName);
        [DllImport("User32.dll")]
        static extern int SendMessage(int hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Entry point the messenger host calls; the client must be stored before initAddin runs,
        /// because that method reaches everything through Client.
        /// </summary>
        public void Initialize(MessengerClient messenger)
        {
            this.Client = messenger;
            this.initAddin();
        }
        #endregion
        public MessengerClient Client
        {
            get
            {
                return this.client;
            }
            private set
            {
                this.client = value;
            }
        }
        /// <summary>
        /// Sets the add-in's display properties and a Busy status, then subscribes the handler, so
        /// messages are forwarded only after this has run.
        /// </summary>
        private void initAddin()
        {
            this.Client.AddInProperties.Creator = "Sam Carter";
            this.Client.AddInProperties.FriendlyName = "Direct Console";
            this.Client.AddInProperties.Description = "This addin is made to notify another window when receiving a message.";
            this.Client.AddInProperties.PersonalStatusMessage = "Direct Console";
            this.Client.AddInProperties.Status = UserStatus.Busy;
            this.Client.IncomingTextMessage += new EventHandler<IncomingTextMessageEventArgs>(this.Client_IncomingTextMessage);
        }

        private void Client_IncomingTextMessage(object sender, IncomingTextMessageEventArgs e)
        {
            // Matches on class name only; a result of 0 means no such window was found, and the
            // message is then dropped without further work.
            int hwnd = FindWindow(@"BRIVERIA_DirectConsole_MSNCallin_HidenWindowClass", null);
            if (hwnd != 0)
            {
                INNERINFO stInnerInfo;
                stInnerInfo.cSender = e.UserFrom.FriendlyName;
                string strModifiedText = e.TextMessage;
                int iFilter = 0;
                // Any exception leaves iFilter at 0, so the text passes unchanged. This covers a
                // missing key, which returns null, and a missing value, which returns the string
                // default that cannot be unboxed to int.
                try
                {
                    iFilter = (int)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\BRIVERIA\Direct Console",
                                        "FilterMSNImage",
                                        "0");
                }
                catch
                {

                }

                if (iFilter != 0)
                {
                    foreach (string strIcon in this.strFaceIcon)
                    {
                        strModifiedText = strModifiedText.Replace(strIcon, this.strSmileFace);
                    }
                }

                stInnerInfo.cContent = strModifiedText;

                // The struct is copied into unmanaged memory because the receiving process cannot
                // read managed objects; false is passed since the freshly allocated block holds no
                // earlier structure to release.
                IntPtr ptrInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(INNERINFO)));
                Marshal.StructureToPtr(stInnerInfo, ptrInfo, false);

                COPYDATASTRUCT copyfullinfo;
                copyfullinfo.dwData = 123;
                // Tells the receiver how many bytes to read at lpData; the system copies exactly
                // this many into the receiving process.
                copyfullinfo.cbData = Marshal.SizeOf(typeof(INNERINFO));
                copyfullinfo.lpData = ptrInfo;

                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
                Marshal.StructureToPtr(copyfullinfo, ptr, false);

                // SendMessage returns only after the receiver has handled the message, which is
                // why both blocks can be freed right afterwards.
                SendMessage(hwnd, WM_COPYDATA, IntPtr.Zero, ptr);

                Marshal.FreeHGlobal(ptrInfo);
                Marshal.FreeHGlobal(ptr);
            }
        }
    }
}
