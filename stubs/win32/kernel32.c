/* Stand-in for kernel32.dll: GetPrivateProfileString / WritePrivateProfileString on INI files. */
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
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Section name when the line is "[name]", else NULL (line is modified). */
static char *section_of(char *line)
{
    char *s = trim(line), *e;
    if (*s != '[' || !(e = strchr(s, ']'))) return NULL;
    *e = 0;
    return trim(s + 1);
}

/* Value when the line is "key=value" for this key, else NULL (line is modified). */
static char *value_of(char *line, const char *key)
{
    char *eq = strchr(line, '=');
    if (!eq) return NULL;
    *eq = 0;
    if (strcasecmp(trim(line), key)) return NULL;
    return trim(eq + 1);
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buf, int size, const char *path)
{
    char line[4096], *s, *v;
    const char *src = def ? def : "";
    int in_sec = 0, n;
    FILE *f = fopen(path, "r");
    if (f) {
        while (fgets(line, sizeof line, f)) {
            char copy[4096];
            strcpy(copy, line);
            if ((s = section_of(copy))) in_sec = !strcasecmp(s, section);
            else if (in_sec && (v = value_of(line, key))) { src = v; break; }
        }
        fclose(f);
    }
    if (size <= 0) return 0;
    n = (int)strlen(src);
    if (n > size - 1) n = size - 1;
    memmove(buf, src, n);
    buf[n] = 0;
    return n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char line[4096], copy[4096], *s, *out = NULL;
    size_t outlen = 0;
    int in_sec = 0, done = 0, last_nl = 1;
    FILE *f = fopen(path, "r"), *m = open_memstream(&out, &outlen);
    if (f) {
        while (fgets(line, sizeof line, f)) {
            strcpy(copy, line);
            if ((s = section_of(copy))) {
                if (in_sec && !done) { fprintf(m, "%s=%s\n", key, value); done = 1; }
                in_sec = !strcasecmp(s, section);
            } else if (in_sec && !done) {
                strcpy(copy, line);
                if (value_of(copy, key)) { fprintf(m, "%s=%s\n", key, value); done = 1; continue; }
            }
            fputs(line, m);
            last_nl = line[strlen(line) - 1] == '\n';
        }
        fclose(f);
    }
    if (!done) {
        if (!last_nl) fputc('\n', m);
        if (!in_sec) fprintf(m, "[%s]\n", section);
        fprintf(m, "%s=%s\n", key, value);
    }
    fclose(m);
    f = fopen(path, "w");
    done = f && fwrite(out, 1, outlen, f) == outlen;
    if (f && fclose(f)) done = 0;
    free(out);
    return done;
}
