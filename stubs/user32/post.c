/*
 * Stand-in sender for the programs that message RALLALIA: the pop-up (pop_out), which hands
 * it installers (2012) and BIOS packages (2013), and the updater that sends it error codes.
 * Usage: post TITLE MESSAGE WPARAM, e.g. post RALLALIA pintobar 1003
 * It calls FindWindow, RegisterWindowMessage and PostMessage of the user32.dll stand-in.
 */
#include <stdio.h>
#include <stdint.h>
#include <stdlib.h>

intptr_t FindWindow(const char *class_name, const char *title);
unsigned int RegisterWindowMessage(const char *name);
int PostMessage(intptr_t hwnd, unsigned int msg, uintptr_t wparam, intptr_t lparam);

int main(int argc, char **argv)
{
    intptr_t hwnd;
    if (argc != 4) {
        fprintf(stderr, "usage: post TITLE MESSAGE WPARAM\n");
        return 2;
    }
    hwnd = FindWindow(NULL, argv[1]);
    if (!hwnd) {
        fprintf(stderr, "post: no window titled %s\n", argv[1]);
        return 1;
    }
    return PostMessage(hwnd, RegisterWindowMessage(argv[2]), strtoul(argv[3], NULL, 10), 0) ? 0 : 1;
}
