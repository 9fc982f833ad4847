/* Stand-in for coredll.dll, the handheld's kernel calls: each call prints one line and flushes.
   A reboot ends the process, as it ends every program on the device. */
#include <stdio.h>
#include <stdlib.h>

#define IOCTL_HAL_REBOOT 0x0101003C

void GwesPowerOffSystem(void)
{
	printf("coredll: GwesPowerOffSystem\n");
	fflush(stdout);
}

void SetCleanRebootFlag(void)
{
	printf("coredll: SetCleanRebootFlag\n");
	fflush(stdout);
}

unsigned int KernelIoControl(unsigned int code, void *in, unsigned int inSize, void *out, unsigned int outSize, unsigned int *returned)
{
	printf("coredll: KernelIoControl 0x%08X\n", code);
	fflush(stdout);
	if (code == IOCTL_HAL_REBOOT)
		exit(0);
	return 0;
}
