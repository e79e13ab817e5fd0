namespace MSN_Call_in
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The block that lpData of the WM_COPYDATA points to. The console reads cbData bytes of it in
    /// its own process, so both strings are held inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct INNERINFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string cSender;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string cContent;
    }
}
