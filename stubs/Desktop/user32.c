/* Stand-in for the window functions of user32.dll that TtgPasswordDaemon calls (FindWindowEx and
 * SendMessage); Linux has no such desktop. Here the desktop is the folder "desktop" in the
 * temporary folder ($TMPDIR, else /tmp): a program that shows a window writes a file there named by
 * its process id, with the window's title on the first line and a line "class text" for each child
 * window. A window's handle is that process id, the handle of its n-th child (from 1) id * 16 + n;
 * a window goes with its process. SendMessage appends "n message text" to the file
 * <id>.messages, which the program reads and carries out (PasswordPrompt.cs). Mono finds this
 * library, libuser32.so, beside the assembly that imports user32.dll. */
#include <dirent.h>
#include <fcntl.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static void desktop_file(char *path, size_t size, const char *name)
{
	const char *tmp = getenv("TMPDIR");
	snprintf(path, size, "%s/desktop/%s", tmp && *tmp ? tmp : "/tmp", name);
}

/* Line n (0: the title) of window id, without its newline; 0 when the window or line is not there. */
static int window_line(long id, int n, char *line, size_t size)
{
	char path[4096], name[32];
	int found = 0;
	if (kill((pid_t)id, 0) != 0)
		return 0;
	snprintf(name, sizeof name, "%ld", id);
	desktop_file(path, sizeof path, name);
	FILE *file = fopen(path, "r");
	if (!file)
		return 0;
	for (int i = 0; i <= n && (found = fgets(line, size, file) != NULL); i++)
		;
	fclose(file);
	if (found)
		line[strcspn(line, "\n")] = 0;
	return found;
}

/* The next window after `after` of the parent (0: the desktop) whose class and title fit (NULL: any). */
intptr_t FindWindowEx(intptr_t parent, intptr_t after, const char *class_name, const char *title)
{
	char line[1024];
	if (parent != 0) {
		for (int n = after ? (int)(after % 16) + 1 : 1; n < 16 && window_line(parent, n, line, sizeof line); n++) {
			char *text = strchr(line, ' ');
			if (text)
				*text++ = 0;
			if ((!class_name || !strcmp(class_name, line)) && (!title || (text && !strcmp(title, text))))
				return parent * 16 + n;
		}
		return 0;
	}
	char path[4096];
	long next = 0;
	desktop_file(path, sizeof path, "");
	DIR *dir = opendir(path);
	if (!dir)
		return 0;
	struct dirent *entry;
	while ((entry = readdir(dir))) {
		char *end;
		long id = strtol(entry->d_name, &end, 10);
		if (*end || id <= after || (next && id >= next))
			continue;
		if (window_line(id, 0, line, sizeof line) && (!title || !strcmp(title, line)))
			next = id;
	}
	closedir(dir);
	return next;
}

/* Hands the message to the window's program; the program carries it out on its own time. */
intptr_t SendMessage(intptr_t window, unsigned int message, intptr_t wparam, const char *lparam)
{
	char path[4096], name[48], line[1100];
	snprintf(name, sizeof name, "%ld.messages", (long)(window / 16));
	desktop_file(path, sizeof path, name);
	int file = open(path, O_WRONLY | O_APPEND | O_CREAT, 0666);
	if (file < 0)
		return 0;
	int length = snprintf(line, sizeof line, "%d %u %s\n", (int)(window % 16), message, lparam ? lparam : "");
	write(file, line, length);
	close(file);
	return 0;
}
