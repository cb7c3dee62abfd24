/*
 * 替身: 代替 Windows 外壳的 shell32.dll, 供非 Windows 系统上运行 LORMELIN.Microsoft。
 * SHChangeNotify 只把收到的事件ID与标志 (16进制) 输出一行到标准输出。
 */
#include <stdio.h>

void SHChangeNotify(int wEventId, int uFlags, void *dwItem1, void *dwItem2)
{
    (void)dwItem1;
    (void)dwItem2;
    printf("SHChangeNotify: wEventId=0x%08X, uFlags=0x%04X\n", (unsigned int)wEventId, (unsigned int)uFlags);
    fflush(stdout);
}
