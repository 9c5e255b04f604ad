/*
 * Stand-in for the game Remember11, which can't be had here: it holds the bytes of its first
 * argument (text in code page 932; ASCII is the same), zero-terminated, at address 15208288, where
 * Remember11Manager reads the current text, says so on standard output, and waits until killed.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#define TEXT_ADDRESS 15208288UL

int main(int argc, char **argv)
{
	if (argc != 2) {
		fprintf(stderr, "usage: Remember11 text\n");
		return 2;
	}
	uintptr_t start = TEXT_ADDRESS & ~(uintptr_t)(getpagesize() - 1);
	size_t length = TEXT_ADDRESS - start + strlen(argv[1]) + 1;
	if (mmap((void *)start, length, PROT_READ | PROT_WRITE,
			MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0) == MAP_FAILED) {
		perror("mmap");
		return 1;
	}
	strcpy((char *)TEXT_ADDRESS, argv[1]);
	printf("Remember11 holds the text at %lu\n", TEXT_ADDRESS);
	fflush(stdout);
	pause();
	return 0;
}
