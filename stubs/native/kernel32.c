/*
 * Stand-in for the Windows kernel32 library's DLL loading calls, which Mono on Linux lacks:
 * LoadLibrary, FreeLibrary and SetDllDirectory, as UlpbtUtils.EmbeddedDll declares them
 * (CharSet.Unicode, so the W forms take UTF-16 strings; the plain names are exported too).
 *
 * A loaded module is kept in a list with a reference count; its handle is the list entry.
 * A real shared object is loaded with dlopen. An empty file is a blank placeholder for a Windows
 * binary that is absent here (Mono binds the DllImports by name to their own stand-ins); it is
 * recorded as loaded. Any other file that dlopen refuses, or a missing file, fails with NULL.
 * A relative name is looked for first in the directory set by SetDllDirectory.
 * Failures set errno, which Mono keeps as the last error (SetLastError=true).
 */
#include <dlfcn.h>
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <stdio.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

struct module
{
	struct module *next;
	char path[PATH_MAX];
	void *so;
	int refs;
};

static struct module *modules;
static char dll_directory[PATH_MAX];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* UTF-16 to UTF-8 (the BMP is enough for paths). */
static void from_utf16(const uint16_t *w, char *out, size_t size)
{
	size_t n = 0;
	for (; w && *w && n + 4 < size; w++)
	{
		uint16_t c = *w;
		if (c < 0x80)
			out[n++] = (char)c;
		else if (c < 0x800)
		{
			out[n++] = (char)(0xC0 | (c >> 6));
			out[n++] = (char)(0x80 | (c & 0x3F));
		}
		else
		{
			out[n++] = (char)(0xE0 | (c >> 12));
			out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			out[n++] = (char)(0x80 | (c & 0x3F));
		}
	}
	out[n] = 0;
}

static void *load(const char *name)
{
	char path[PATH_MAX];
	struct stat st;
	struct module *m;

	if (name[0] != '/' && dll_directory[0])
	{
		snprintf(path, sizeof path, "%s/%s", dll_directory, name);
		if (stat(path, &st) != 0)
			snprintf(path, sizeof path, "%s", name);
	}
	else
		snprintf(path, sizeof path, "%s", name);
	if (stat(path, &st) != 0)
		return NULL;	/* errno from stat */

	pthread_mutex_lock(&lock);
	for (m = modules; m; m = m->next)
		if (strcmp(m->path, path) == 0)
		{
			m->refs++;
			pthread_mutex_unlock(&lock);
			return m;
		}
	m = calloc(1, sizeof *m);
	snprintf(m->path, sizeof m->path, "%s", path);
	m->so = dlopen(path, RTLD_NOW);
	if (!m->so && st.st_size != 0)
	{
		free(m);
		pthread_mutex_unlock(&lock);
		errno = ENOEXEC;
		return NULL;
	}
	m->refs = 1;
	m->next = modules;
	modules = m;
	pthread_mutex_unlock(&lock);
	return m;
}

static int unload(void *handle)
{
	struct module **p;
	pthread_mutex_lock(&lock);
	for (p = &modules; *p; p = &(*p)->next)
		if (*p == handle)
		{
			struct module *m = *p;
			if (--m->refs == 0)
			{
				*p = m->next;
				if (m->so)
					dlclose(m->so);
				free(m);
			}
			pthread_mutex_unlock(&lock);
			return 1;
		}
	pthread_mutex_unlock(&lock);
	errno = EINVAL;
	return 0;
}

void *LoadLibraryW(const uint16_t *file)
{
	char name[PATH_MAX];
	from_utf16(file, name, sizeof name);
	if (!name[0])
	{
		errno = EINVAL;
		return NULL;
	}
	return load(name);
}

void *LoadLibrary(const uint16_t *file)
{
	return LoadLibraryW(file);
}

int FreeLibrary(void *handle)
{
	return unload(handle);
}

int SetDllDirectoryW(const uint16_t *path)
{
	pthread_mutex_lock(&lock);
	if (path)
		from_utf16(path, dll_directory, sizeof dll_directory);
	else
		dll_directory[0] = 0;
	pthread_mutex_unlock(&lock);
	return 1;
}

int SetDllDirectory(const uint16_t *path)
{
	return SetDllDirectoryW(path);
}
