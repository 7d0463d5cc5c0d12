/*
 * Stand-in for the Windows API (kernel32.dll) on this machine: the three functions that Risuhen
 * imports, GetShortPathName, GetLongPathName and GetDiskFreeSpaceEx, done on a POSIX file system.
 * Paths arrive with backslashes (at times mixed with '/'); a leading drive "X:" is not looked up,
 * since this machine has one root. App.config maps kernel32.dll to this library (libkernel32.so).
 */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/statvfs.h>

#define MAX_PATH_LEN 4096

static int cmp_names(const void *a, const void *b)
{
	return strcmp(*(char *const *)a, *(char *const *)b);
}

/* The entries of a folder, in name order; NULL when it cannot be read. */
static char **read_folder(const char *dir, int *count)
{
	DIR *d = opendir(dir);
	if (!d)
		return NULL;
	int n = 0, cap = 16;
	char **names = malloc(cap * sizeof(char *));
	struct dirent *e;
	while ((e = readdir(d)) != NULL)
	{
		if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, ".."))
			continue;
		if (n == cap)
			names = realloc(names, (cap *= 2) * sizeof(char *));
		names[n++] = strdup(e->d_name);
	}
	closedir(d);
	qsort(names, n, sizeof(char *), cmp_names);
	*count = n;
	return names;
}

static void free_folder(char **names, int count)
{
	for (int i = 0; i < count; i++)
		free(names[i]);
	free(names);
}

/* A plain 8.3 name: at most 8 characters, at most one dot with at most 3 after it, no spaces, ASCII. */
static int is_83(const char *name)
{
	const char *dot = strchr(name, '.');
	if (strlen(name) > 12 || (dot && strchr(dot + 1, '.')))
		return 0;
	for (const char *p = name; *p; p++)
		if (*p == ' ' || (unsigned char)*p >= 0x80)
			return 0;
	if (dot)
		return dot - name <= 8 && strlen(dot + 1) <= 3;
	return strlen(name) <= 8;
}

/* Copies at most max usable characters of src[0..len) upper-cased into dst: spaces and dots are
 * dropped, other unusable characters (a multi-byte UTF-8 character counting as one) become '_'. */
static int short_chars(char *dst, const char *src, size_t len, int max)
{
	int n = 0;
	for (size_t i = 0; i < len && n < max; i++)
	{
		unsigned char c = (unsigned char)src[i];
		if (c == ' ' || c == '.' || (c & 0xC0) == 0x80)
			continue;
		if (isalnum(c) || strchr("!#$%&'()-@^_`{}~", c))
			dst[n++] = (char)toupper(c);
		else
			dst[n++] = '_';
	}
	dst[n] = '\0';
	return n;
}

/* The six characters and the extension that the alias of name is made of. */
static void alias_key(const char *name, char *six, char *ext)
{
	const char *dot = strrchr(name, '.');
	size_t base = dot ? (size_t)(dot - name) : strlen(name);
	short_chars(six, name, base, 6);
	ext[0] = '\0';
	if (dot)
		short_chars(ext, dot + 1, strlen(dot + 1), 3);
}

/* The 8.3 alias of names[index]: SIXCHR~N.EXT, N counting among the entries before it in name
 * order that need an alias and give the same six characters and extension. */
static void alias_of(char **names, int index, char *alias)
{
	char six[8], ext[4], other_six[8], other_ext[4];
	alias_key(names[index], six, ext);
	int n = 1;
	for (int i = 0; i < index; i++)
	{
		if (is_83(names[i]))
			continue;
		alias_key(names[i], other_six, other_ext);
		if (!strcmp(six, other_six) && !strcmp(ext, other_ext))
			n++;
	}
	sprintf(alias, "%s~%d%s%s", six, n, ext[0] ? "." : "", ext);
}

/* Follows src component by component on disk and writes the on-disk names (or, with shortnames,
 * their 8.3 aliases) joined with backslashes, with src's root. Returns as the Windows API does. */
static int find_path(const char *src, char *buf, int size, int shortnames)
{
	char result[MAX_PATH_LEN], current[MAX_PATH_LEN], part[MAX_PATH_LEN], alias[32];
	size_t rlen = 0;
	const char *p = src;

	if (!src)
		return 0;
	if (isalpha((unsigned char)p[0]) && p[1] == ':')
	{
		result[rlen++] = p[0];
		result[rlen++] = ':';
		p += 2;
	}
	if (*p == '\\' || *p == '/')
	{
		result[rlen++] = '\\';
		strcpy(current, "/");
	}
	else
		strcpy(current, ".");
	result[rlen] = '\0';

	while (*p)
	{
		while (*p == '\\' || *p == '/')
			p++;
		size_t len = strcspn(p, "\\/");
		if (len == 0)
			break;
		if (len >= sizeof(part))
			return 0;
		memcpy(part, p, len);
		part[len] = '\0';
		p += len;

		const char *name = part;
		char **names = NULL;
		int count = 0, found = -1;
		if (strcmp(part, ".") && strcmp(part, ".."))
		{
			names = read_folder(current, &count);
			if (!names)
				return 0;
			for (int i = 0; i < count && found < 0; i++)
				if (!strcmp(names[i], part))
					found = i;
			for (int i = 0; i < count && found < 0; i++)
				if (!strcasecmp(names[i], part))
					found = i;
			for (int i = 0; i < count && found < 0; i++)
			{
				if (is_83(names[i]))
					continue;
				alias_of(names, i, alias);
				if (!strcasecmp(alias, part))
					found = i;
			}
			if (found < 0)
			{
				free_folder(names, count);
				return 0;
			}
			name = names[found];
			if (shortnames && !is_83(name))
			{
				alias_of(names, found, alias);
				name = alias;
			}
		}

		/* current follows the real entry, whatever name the result shows */
		const char *real = names ? names[found] : part;
		if (strlen(current) + strlen(real) + 2 > sizeof(current) || rlen + strlen(name) + 2 > sizeof(result))
		{
			if (names)
				free_folder(names, count);
			return 0;
		}
		strcat(strcat(current, "/"), real);
		if (rlen > 0 && result[rlen - 1] != '\\')
			result[rlen++] = '\\';
		strcpy(result + rlen, name);
		rlen += strlen(name);
		if (names)
			free_folder(names, count);
	}

	if ((int)rlen + 1 > size)
		return (int)rlen + 1;
	memcpy(buf, result, rlen + 1);
	return (int)rlen;
}

int GetLongPathName(const char *src, char *buf, int size)
{
	return find_path(src, buf, size, 0);
}

int GetShortPathName(const char *src, char *buf, int size)
{
	return find_path(src, buf, size, 1);
}

int GetDiskFreeSpaceEx(const char *dir, uint64_t *avail, uint64_t *total, uint64_t *total_free)
{
	char path[MAX_PATH_LEN];
	struct statvfs st;

	if (!dir)
		return 0;
	if (isalpha((unsigned char)dir[0]) && dir[1] == ':')
		dir += 2;
	if (strlen(dir) >= sizeof(path))
		return 0;
	strcpy(path, *dir ? dir : ".");
	for (char *p = path; *p; p++)
		if (*p == '\\')
			*p = '/';
	if (statvfs(path, &st) != 0)
		return 0;
	*avail = (uint64_t)st.f_bavail * st.f_frsize;
	*total = (uint64_t)st.f_blocks * st.f_frsize;
	*total_free = (uint64_t)st.f_bfree * st.f_frsize;
	return 1;
}
