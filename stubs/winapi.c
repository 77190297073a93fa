/* Stand-in under Mono for the few Windows API calls the program makes through DllImport
 * (kernel32.dll and user32.dll are mapped here with dllmap): INI file reading and writing as
 * GetPrivateProfileString / WritePrivateProfileString do, and no-op SendMessage / ReleaseCapture.
 * Build: gcc -shared -fPIC -o libwinapi.so winapi.c */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

/* Copies path with backslashes turned into slashes; caller frees. */
static char *unix_path(const char *path)
{
    size_t n = strlen(path) + 1;
    char *p = malloc(n);
    if (p)
        for (size_t i = 0; i < n; i++)
            p[i] = path[i] == '\\' ? '/' : path[i];
    return p;
}

/* Reads the whole file into a NUL-terminated buffer; NULL if it cannot be opened. */
static char *read_file(const char *path, size_t *len)
{
    FILE *f = fopen(path, "rb");
    char *buf;
    long n;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(n > 0 ? (size_t)n + 1 : 1);
    if (buf) {
        *len = n > 0 ? fread(buf, 1, (size_t)n, f) : 0;
        buf[*len] = '\0';
    }
    fclose(f);
    return buf;
}

/* Trims [*s, *e) of surrounding whitespace. */
static void trim(const char **s, const char **e)
{
    while (*s < *e && isspace((unsigned char)**s)) (*s)++;
    while (*e > *s && isspace((unsigned char)(*e)[-1])) (*e)--;
}

/* Case-insensitive (ASCII) compare of the span [s, e) with the string name. */
static int span_eq(const char *s, const char *e, const char *name)
{
    size_t n = strlen(name);
    if ((size_t)(e - s) != n) return 0;
    for (size_t i = 0; i < n; i++)
        if (tolower((unsigned char)s[i]) != tolower((unsigned char)name[i])) return 0;
    return 1;
}

/* One line of the file: [start, end) without the newline, next = start of the following line. */
typedef struct { const char *start, *end, *next; } line_t;

static int next_line(const char **pos, line_t *ln)
{
    const char *p = *pos;
    if (!*p) return 0;
    ln->start = p;
    while (*p && *p != '\n') p++;
    ln->end = (p > ln->start && p[-1] == '\r') ? p - 1 : p;
    ln->next = *p ? p + 1 : p;
    *pos = ln->next;
    return 1;
}

/* If the line is "[name]", sets [*s, *e) to the trimmed name and returns 1. */
static int section_name(const line_t *ln, const char **s, const char **e)
{
    const char *a = ln->start, *b = ln->end, *close;
    trim(&a, &b);
    if (a >= b || *a != '[') return 0;
    close = memchr(a, ']', (size_t)(b - a));
    if (!close) return 0;
    *s = a + 1;
    *e = close;
    trim(s, e);
    return 1;
}

/* If the line is "key=value", sets the trimmed key and value spans and returns 1. */
static int key_value(const line_t *ln, const char **ks, const char **ke, const char **vs, const char **ve)
{
    const char *eq = memchr(ln->start, '=', (size_t)(ln->end - ln->start));
    if (!eq) return 0;
    *ks = ln->start; *ke = eq; trim(ks, ke);
    *vs = eq + 1; *ve = ln->end; trim(vs, ve);
    return *ks < *ke;
}

EXPORT int GetPrivateProfileString(const char *section, const char *key, const char *def,
                                   char *buf, int size, const char *path)
{
    const char *value = def ? def : "", *vend = value + strlen(value);
    char *file = NULL, *upath;
    size_t len = 0, n;

    if (!buf || size <= 0) return 0;
    if (section && key && path && (upath = unix_path(path))) {
        file = read_file(upath, &len);
        free(upath);
    }
    if (file) {
        const char *pos = file, *s, *e, *ks, *ke, *vs, *ve;
        int in_section = 0;
        line_t ln;
        while (next_line(&pos, &ln)) {
            if (section_name(&ln, &s, &e)) in_section = span_eq(s, e, section);
            else if (in_section && key_value(&ln, &ks, &ke, &vs, &ve) && span_eq(ks, ke, key)) {
                value = vs; vend = ve;
                break;
            }
        }
    }
    n = (size_t)(vend - value);
    if (n > (size_t)size - 1) {                   /* truncate, not inside a UTF-8 sequence */
        n = (size_t)size - 1;
        while (n > 0 && ((unsigned char)value[n] & 0xC0) == 0x80) n--;
    }
    memmove(buf, value, n);
    buf[n] = '\0';
    free(file);
    return (int)n;
}

EXPORT int WritePrivateProfileString(const char *section, const char *key, const char *value,
                                     const char *path)
{
    char *upath, *file;
    size_t len = 0;
    FILE *out;
    const char *pos, *s, *e, *ks, *ke, *vs, *ve;
    const char *sec_start = NULL;  /* first line of the section, its header included */
    const char *sec_end = NULL;    /* after the last non-blank line of the section */
    const char *key_line = NULL, *key_next = NULL;
    const char *nl;                /* the file's line ending, CRLF for a new file */
    int in_section = 0, found = 0;
    line_t ln;

    if (!section || !path || !(upath = unix_path(path))) return 0;
    file = read_file(upath, &len);
    if (!file) file = calloc(1, 1);
    out = file ? fopen(upath, "wb") : NULL;
    free(upath);
    if (!out) { free(file); return 0; }
    nl = (len > 0 && !strstr(file, "\r\n")) ? "\n" : "\r\n";

    /* Locate the section (first match) and, inside it, the key. */
    pos = file;
    while (next_line(&pos, &ln)) {
        if (section_name(&ln, &s, &e)) {
            if (found) break;
            in_section = found = span_eq(s, e, section);
            if (found) sec_start = ln.start, sec_end = ln.next;
        } else if (in_section) {
            const char *a = ln.start, *b = ln.end;
            trim(&a, &b);
            if (a < b) sec_end = ln.next;
            if (key && !key_line && key_value(&ln, &ks, &ke, &vs, &ve) && span_eq(ks, ke, key))
                key_line = ln.start, key_next = ln.next;
        }
    }

    if (!key) {                                   /* delete the whole section */
        if (found) {
            fwrite(file, 1, (size_t)(sec_start - file), out);
            fputs(sec_end, out);
        } else fputs(file, out);
    } else if (key_line) {                        /* replace or delete the key in place */
        fwrite(file, 1, (size_t)(key_line - file), out);
        if (value) fprintf(out, "%s=%s%s", key, value, nl);
        fputs(key_next, out);
    } else if (!value) {                          /* deleting a key that is not there */
        fputs(file, out);
    } else if (found) {                           /* append the key at the end of its section */
        fwrite(file, 1, (size_t)(sec_end - file), out);
        if (sec_end > file && sec_end[-1] != '\n') fputs(nl, out);
        fprintf(out, "%s=%s%s", key, value, nl);
        fputs(sec_end, out);
    } else {                                      /* append a new section at the end */
        fputs(file, out);
        if (len > 0 && file[len - 1] != '\n') fputs(nl, out);
        fprintf(out, "[%s]%s%s=%s%s", section, nl, key, value, nl);
    }
    free(file);
    return fclose(out) == 0;
}

EXPORT int SendMessage(void *hwnd, int msg, int wparam, int lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0;  /* no window drag under Mono */
}

EXPORT int ReleaseCapture(void)
{
    return 1;
}
