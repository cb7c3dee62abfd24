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
            Shell32.SHChangeNotify(EHChangeNotifyEventID.SHCNE_ASSOCCHANGED, EHChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
