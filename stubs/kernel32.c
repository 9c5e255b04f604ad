/*
 * Stand-in for Windows' kernel32.dll on Linux: the three calls that Remember11Manager imports,
 * OpenProcess, ReadProcessMemory and CloseHandle. Built as kernel32.dll.so (stubs/setup.sh), a name
 * that .NET tries for [DllImport("kernel32.dll")], next to the app or on LD_LIBRARY_PATH.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <sys/uio.h>

/* The handle is the process id itself. */
intptr_t OpenProcess(int desiredAccess, int inheritHandle, int processId)
{
	return processId;
}

/* Reads size bytes of the other process's memory at baseAddress; nonzero when something was read. */
int ReadProcessMemory(int process, int baseAddress, unsigned char *buffer, int size, int *bytesRead)
{
	struct iovec local = { buffer, (size_t)size };
	struct iovec remote = { (void *)(intptr_t)baseAddress, (size_t)size };
	ssize_t count = process_vm_readv(process, &local, 1, &remote, 1, 0);

	*bytesRead = count < 0 ? 0 : (int)count;
	return count > 0;
}

/* The handle is the process id, so there is nothing to release. */
int CloseHandle(intptr_t object)
{
	return 1;
}
