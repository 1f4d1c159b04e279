/* Stands in for Windows's KERNEL32.DLL, for the two INI file calls OBVITIX.Config.PrivateProfile makes:
 * GetPrivateProfileString and GetPrivateProfileInt. Mono maps KERNEL32.DLL to this library through the
 * dllmap in OBVITIX.Common.dll.config. Reads the file on each call as Windows does: [section] and key=value
 * lines, names matched without regard to case, blanks around names and values dropped, one pair of enclosing
 * quotes dropped, ';' comment lines; the default when the file, section or key is missing. Text is UTF-8
 * (Mono's string marshalling), with or without a byte order mark. Listing all sections or keys (a NULL
 * section or key) is not done: every caller names both. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
    return s;
}

/* Finds the value of key in section; copies it into out (size n) and returns 1, or returns 0. */
static int find_value(const char *section, const char *key, const char *file, char *out, size_t n)
{
    char line[4096];
    int in_section = 0, found = 0;
    FILE *f;

    if (section == NULL || key == NULL || file == NULL) return 0;
    f = fopen(file, "r");
    if (f == NULL) return 0;
    while (!found && fgets(line, sizeof line, f) != NULL) {
        char *s = line, *eq, *v;
        size_t len;
        if ((unsigned char)s[0] == 0xEF && (unsigned char)s[1] == 0xBB && (unsigned char)s[2] == 0xBF) s += 3;
        s = trim(s);
        if (*s == '\0' || *s == ';') continue;
        if (*s == '[') {
            char *end = strchr(s, ']');
            if (end != NULL) *end = '\0';
            in_section = strcasecmp(trim(s + 1), section) == 0;
            continue;
        }
        if (!in_section || (eq = strchr(s, '=')) == NULL) continue;
        *eq = '\0';
        if (strcasecmp(trim(s), key) != 0) continue;
        v = trim(eq + 1);
        len = strlen(v);
        if (len >= 2 && (v[0] == '"' || v[0] == '\'') && v[len - 1] == v[0]) {
            v[len - 1] = '\0';
            v++;
        }
        snprintf(out, n, "%s", v);
        found = 1;
    }
    fclose(f);
    return found;
}

/* Copies the value (or the default, trailing blanks dropped) into buffer, cut to size - 1 bytes;
 * returns the number of bytes copied, not counting the terminating zero. */
unsigned int GetPrivateProfileString(const char *section, const char *key, const char *def,
                                     char *buffer, unsigned int size, const char *file)
{
    char value[4096];
    size_t len;

    if (buffer == NULL || size == 0) return 0;
    if (!find_value(section, key, file, value, sizeof value)) {
        snprintf(value, sizeof value, "%s", def != NULL ? def : "");
        len = strlen(value);
        while (len > 0 && value[len - 1] == ' ') value[--len] = '\0';
    }
    len = strlen(value);
    if (len > size - 1) {
        len = size - 1;
        while (len > 0 && ((unsigned char)value[len] & 0xC0) == 0x80) len--; /* no cut inside a UTF-8 character */
    }
    memcpy(buffer, value, len);
    buffer[len] = '\0';
    return (unsigned int)len;
}

/* The value as an integer (decimal, or hexadecimal after 0x; a leading sign; reading stops at the first
 * other character); the default when the key is missing or empty. */
unsigned int GetPrivateProfileInt(const char *section, const char *key, int def, const char *file)
{
    char value[4096];
    const char *s;
    long result;
    int negative = 0;

    if (!find_value(section, key, file, value, sizeof value) || value[0] == '\0') return (unsigned int)def;
    s = value;
    if (*s == '-' || *s == '+') negative = *s++ == '-';
    if (s[0] == '0' && (s[1] == 'x' || s[1] == 'X'))
        result = isxdigit((unsigned char)s[2]) ? strtol(s + 2, NULL, 16) : 0;
    else
        result = isdigit((unsigned char)*s) ? strtol(s, NULL, 10) : 0;
    return (unsigned int)(negative ? -result : result);
}
