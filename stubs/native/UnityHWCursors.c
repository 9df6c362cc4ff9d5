/* Stand-in for the native plugin UnityHWCursors, which sets the operating system's hardware cursor:
   that cursor is not rebuilt. It keeps the cursors added by name after init and says on the console
   which cursor and file would now be shown. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

struct cursor {
  char *name;
  char *path;
  struct cursor *next;
};

static int initialized;
static struct cursor *cursors;

static struct cursor *find(const char *name) {
  struct cursor *c;
  for (c = cursors; c; c = c->next)
    if (strcmp(c->name, name) == 0)
      return c;
  return NULL;
}

void InitHWCursors(void) {
  initialized = 1;
  printf("UnityHWCursors: hardware cursors started\n");
  fflush(stdout);
}

void AddCursor(const char *name, const char *path) {
  FILE *file = fopen(path, "rb");
  struct cursor *c;
  if (!initialized) {
    printf("UnityHWCursors: cursor %s not added, InitHWCursors was not called\n", name);
  } else if (!file) {
    printf("UnityHWCursors: cursor %s not added, cannot read %s\n", name, path);
  } else {
    c = find(name);
    if (!c) {
      c = calloc(1, sizeof *c);
      c->name = strdup(name);
      c->next = cursors;
      cursors = c;
    }
    free(c->path);
    c->path = strdup(path);
    printf("UnityHWCursors: cursor %s added from %s\n", name, path);
  }
  if (file)
    fclose(file);
  fflush(stdout);
}

void SetHWCursor(const char *name) {
  struct cursor *c = find(name);
  if (c)
    printf("UnityHWCursors: now showing cursor %s (%s)\n", name, c->path);
  else
    printf("UnityHWCursors: no cursor named %s was added\n", name);
  fflush(stdout);
}
