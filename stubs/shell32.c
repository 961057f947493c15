/* Stand-in for the Windows shell's SHFileOperation (shell32.dll), which Mono loads from
 * libshell32.so: FO_DELETE only. With FOF_ALLOWUNDO the path is moved into the user's trash
 * folder (freedesktop layout, with its .trashinfo); without it the path is removed. Backslashes
 * in the path are read as separators. Returns non-zero on failure. */
#define _XOPEN_SOURCE 700
#include <ftw.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define FO_DELETE 3
#define FOF_ALLOWUNDO 64

#pragma pack(push, 1)
typedef struct {
	void *hwnd;
	unsigned int wFunc;
	const char *pFrom;
	const char *pTo;
	short fFlags;
	int fAnyOperationsAborted;
	void *hNameMappings;
	const char *lpszProgressTitle;
} SHFILEOPSTRUCT;
#pragma pack(pop)

static int remove_entry(const char *path, const struct stat *st, int type, struct FTW *ftw)
{
	return remove(path);
}

static void make_dirs(char *path)
{
	for (char *p = path + 1; *p; p++) {
		if (*p == '/') {
			*p = '\0';
			mkdir(path, 0700);
			*p = '/';
		}
	}
	mkdir(path, 0700);
}

int SHFileOperation(SHFILEOPSTRUCT *op)
{
	char path[PATH_MAX], full[PATH_MAX], trash[PATH_MAX], target[PATH_MAX * 2], info[PATH_MAX * 2];
	if (op->wFunc != FO_DELETE || op->pFrom == NULL)
		return 1;
	snprintf(path, sizeof path, "%s", op->pFrom);
	for (char *p = path; *p; p++)
		if (*p == '\\')
			*p = '/';
	if (!(op->fFlags & FOF_ALLOWUNDO))
		return nftw(path, remove_entry, 16, FTW_DEPTH | FTW_PHYS) != 0;

	if (realpath(path, full) == NULL)
		return 1;
	const char *data = getenv("XDG_DATA_HOME");
	if (data != NULL && *data)
		snprintf(trash, sizeof trash, "%s/Trash", data);
	else
		snprintf(trash, sizeof trash, "%s/.local/share/Trash", getenv("HOME"));
	const char *name = strrchr(full, '/') + 1;
	snprintf(target, sizeof target, "%s/files", trash);
	make_dirs(target);
	snprintf(info, sizeof info, "%s/info", trash);
	make_dirs(info);
	snprintf(target, sizeof target, "%s/files/%s", trash, name);
	for (int i = 2; access(target, F_OK) == 0; i++)
		snprintf(target, sizeof target, "%s/files/%s.%d", trash, name, i);
	if (rename(full, target) != 0)
		return 1;

	char stamp[32];
	time_t now = time(NULL);
	strftime(stamp, sizeof stamp, "%Y-%m-%dT%H:%M:%S", localtime(&now));
	snprintf(info, sizeof info, "%s/info/%s.trashinfo", trash, strrchr(target, '/') + 1);
	FILE *f = fopen(info, "w");
	if (f != NULL) {
		fprintf(f, "[Trash Info]\nPath=%s\nDeletionDate=%s\n", full, stamp);
		fclose(f);
	}
	return 0;
}
