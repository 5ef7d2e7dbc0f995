/*
 * Stand-in for the two Win32 profile-string functions that DrareLix.IniFile imports from
 * "kernel32". Built as libkernel32.so beside DrareLix.exe, where Mono finds it. A backslash in
 * the file path counts as a folder separator, and a missing folder is made on write. The file
 * is plain INI: "[section]" lines, then "key=value" lines.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

static char *unix_path(const char *path)
{
    char *p = strdup(path);
    for (char *c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

static void make_folders(char *path)
{
    for (char *c = path + 1; *c; c++) {
        if (*c == '/') {
            *c = 0;
            mkdir(path, 0755);
            *c = '/';
        }
    }
}

static void trim(char *s)
{
    size_t n = strlen(s);
    while (n > 0 && (s[n - 1] == '\n' || s[n - 1] == '\r' || s[n - 1] == ' '))
        s[--n] = 0;
}

/* Is this line "[section]"? */
static int is_section(const char *line, const char *section)
{
    size_t n = strlen(section);
    return line[0] == '[' && strncasecmp(line + 1, section, n) == 0 && line[n + 1] == ']';
}

/* The value when this line is "key=value", else NULL. */
static const char *value_of(const char *line, const char *key)
{
    size_t n = strlen(key);
    return strncasecmp(line, key, n) == 0 && line[n] == '=' ? line + n + 1 : NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *file)
{
    const char *found = def ? def : "";
    char line[4096], value[4096];
    char *path = unix_path(file);
    FILE *f = fopen(path, "r");
    free(path);
    if (f) {
        int inside = 0;
        while (fgets(line, sizeof line, f)) {
            trim(line);
            if (line[0] == '[')
                inside = is_section(line, section);
            else if (inside && value_of(line, key)) {
                strcpy(value, value_of(line, key));
                found = value;
                break;
            }
        }
        fclose(f);
    }
    if (size <= 0)
        return 0;
    strncpy(ret, found, size - 1);
    ret[size - 1] = 0;
    return (int)strlen(ret);
}

long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *file)
{
    char *path = unix_path(file);
    char line[4096];
    char *old = NULL;
    size_t length = 0;
    FILE *f = fopen(path, "r");
    FILE *out;
    int inside = 0, written = 0;

    make_folders(path);
    if (f) {
        fseek(f, 0, SEEK_END);
        length = (size_t)ftell(f);
        rewind(f);
        old = calloc(length + 1, 1);
        length = fread(old, 1, length, f);
        fclose(f);
    }
    out = fopen(path, "w");
    free(path);
    if (!out) {
        free(old);
        return 0;
    }
    /* Copies the file line by line, putting the key in place, or at the end of its section. */
    for (char *next = old; next && *next;) {
        char *end = strchr(next, '\n');
        size_t n = end ? (size_t)(end - next) : strlen(next);
        if (n >= sizeof line)
            n = sizeof line - 1;
        memcpy(line, next, n);
        line[n] = 0;
        trim(line);
        next = end ? end + 1 : next + strlen(next);
        if (line[0] == '[') {
            if (inside && !written) {
                fprintf(out, "%s=%s\n", key, val);
                written = 1;
            }
            inside = is_section(line, section);
        } else if (inside && value_of(line, key)) {
            if (!written)
                fprintf(out, "%s=%s\n", key, val);
            written = 1;
            continue;
        }
        if (line[0])
            fprintf(out, "%s\n", line);
    }
    if (!written) {
        if (!inside)
            fprintf(out, "[%s]\n", section);
        fprintf(out, "%s=%s\n", key, val);
    }
    fclose(out);
    free(old);
    return 1;
}
