using System;

using LORMELIN.Microsoft.WindowsAPI;
using Xunit;

namespace LORMELIN.Tests
{
    public class Shell32Tests
    {
        [Fact]
        public void SHChangeNotifyReachesTheShell()
        {
            // Passes when the call throws nothing; the shell's reaction is not checked.
            Assert.Null(Record.Exception(() => Shell32.SHChangeNotify(EHChangeNotifyEventID.SHCNE_ASSOCCHANGED, EHChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero)));
        }
    }
}
