/* Stand-in for Windows CE's coredll.dll, the device's own library. KernelIoControl answers
   IOCTL_HAL_GET_DEVICEID with a DEVICE_ID record made from the DEVICE_ID setting (see README). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define IOCTL_HAL_GET_DEVICEID ((0x101 << 16) | (21 << 2))

int KernelIoControl(int code, void *in, int inSize, unsigned char *out, int outSize, int *bytesReturned)
{
	const char *hex = getenv("DEVICE_ID");
	int n = hex ? (int)strlen(hex) / 2 : 0, i;
	int head[5] = { 20 + n, 20, 16, 36, n - 16 };
	if (code != IOCTL_HAL_GET_DEVICEID || n < 16 || 20 + n > outSize)
	{
		return 0;
	}
	memcpy(out, head, sizeof head);
	for (i = 0; i < n; i++)
	{
		if (sscanf(hex + 2 * i, "%2hhx", out + 20 + i) != 1)
		{
			return 0;
		}
	}
	*bytesReturned = 20 + n;
	return 1;
}
