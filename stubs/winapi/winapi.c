/*
 * Stand-in for the Windows API calls the project makes through P/Invoke, for running under Mono on
 * Linux (mapped by the dllmap in each assembly's .dll.config):
 *   kernel32 GetPrivateProfileString  - reads one key of a real INI file (strings in UTF-16, as the
 *                                       callers declare it CharSet.Unicode)
 *   kernel32 WritePrivateProfileString - sets one key of a real INI file, adding the section, the key
 *                                       or the file when missing (strings in UTF-8, Mono's ANSI)
 *   user32   SendMessage               - does nothing and returns 0
 * Sections and keys match without regard to ASCII case; the INI file is read and written as UTF-8.
 * Built by ZaldetorIOLib.csproj: gcc -shared -fPIC -o libwinapi.so winapi.c
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

/* UTF-16 (NUL-terminated) to a new UTF-8 string. */
static char *u16_to_u8(const uint16_t *s)
{
    size_t n = 0, i = 0, o = 0;
    char *out;
    if (!s) return NULL;
    while (s[n]) n++;
    out = malloc(n * 3 + 1);
    while (i < n) {
        uint32_t c = s[i++];
        if (c >= 0xD800 && c < 0xDC00 && i < n && s[i] >= 0xDC00 && s[i] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i++] - 0xDC00);
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | (c >> 18); out[o++] = 0x80 | ((c >> 12) & 0x3F); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
    return out;
}

/* UTF-8 into a UTF-16 buffer of nSize units, always terminated; returns the units written. */
static int u8_to_u16(const char *s, uint16_t *dst, int nSize)
{
    const unsigned char *p = (const unsigned char *)s;
    int o = 0;
    if (nSize < 1) return 0;
    while (*p) {
        uint32_t c = *p++;
        if (c >= 0xF0 && p[0] && p[1] && p[2]) { c = ((c & 0x07) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
        else if (c >= 0xE0 && p[0] && p[1]) { c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = ((c & 0x1F) << 6) | (p[0] & 0x3F); p += 1; }
        if (c >= 0x10000) {
            if (o + 2 > nSize - 1) break;
            c -= 0x10000;
            dst[o++] = 0xD800 + (c >> 10);
            dst[o++] = 0xDC00 + (c & 0x3FF);
        } else {
            if (o + 1 > nSize - 1) break;
            dst[o++] = (uint16_t)c;
        }
    }
    dst[o] = 0;
    return o;
}

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    long n;
    char *buf;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(n + 1);
    n = (long)fread(buf, 1, n, f);
    buf[n] = 0;
    fclose(f);
    return buf;
}

/* Copies the line [b, e) trimmed of blanks and CR into a new string. */
static char *trimmed(const char *b, const char *e)
{
    char *r;
    while (b < e && isspace((unsigned char)*b)) b++;
    while (e > b && isspace((unsigned char)e[-1])) e--;
    r = malloc(e - b + 1);
    memcpy(r, b, e - b);
    r[e - b] = 0;
    return r;
}

/*
 * Walks the lines of text. On return *pSectEnd is the offset just past the last non-blank line of
 * the section (or -1 when the section is absent), and the result is the offset of the key's line
 * (or -1); *pLineEnd is the offset just past that line's text.
 */
static long find_key(const char *text, const char *sect, const char *key, long *pSectEnd, long *pLineEnd)
{
    const char *p = text;
    int in = 0;
    *pSectEnd = -1;
    while (*p) {
        const char *e = strchr(p, '\n');
        char *line;
        if (!e) e = p + strlen(p);
        line = trimmed(p, e);
        if (line[0] == '[') {
            char *close = strchr(line, ']');
            if (close) *close = 0;
            {
                char *name = trimmed(line + 1, line + strlen(line));
                in = strcasecmp(name, sect) == 0;
                if (in) *pSectEnd = (*e ? e + 1 : e) - text;
                free(name);
            }
        } else if (in && line[0]) {
            char *eq = strchr(line, '=');
            *pSectEnd = (*e ? e + 1 : e) - text;
            if (eq) {
                char *name = trimmed(line, eq);
                int hit = strcasecmp(name, key) == 0;
                free(name);
                if (hit) {
                    free(line);
                    *pLineEnd = e - text;
                    return p - text;
                }
            }
        }
        free(line);
        p = *e ? e + 1 : e;
    }
    return -1;
}

int GetPrivateProfileString(const uint16_t *sect, const uint16_t *key, const uint16_t *def,
                            uint16_t *val, int size, const uint16_t *file)
{
    char *s = u16_to_u8(sect), *k = u16_to_u8(key), *d = u16_to_u8(def), *f = u16_to_u8(file);
    char *text = (s && k && f) ? read_file(f) : NULL;
    char *value = NULL;
    int n;
    if (text) {
        long sectEnd, lineEnd, at = find_key(text, s, k, &sectEnd, &lineEnd);
        if (at >= 0) {
            const char *eq = strchr(text + at, '=');
            value = trimmed(eq + 1, text + lineEnd);
        }
    }
    n = u8_to_u16(value ? value : (d ? d : ""), val, size);
    free(value); free(text); free(s); free(k); free(d); free(f);
    return n;
}

long WritePrivateProfileString(const char *sect, const char *key, const char *val, const char *file)
{
    char *text, *line;
    FILE *out;
    long sectEnd, lineEnd, at;
    size_t len;
    if (!sect || !key || !val || !file) return 0;
    text = read_file(file);
    if (!text) text = calloc(1, 1);
    len = strlen(text);
    at = find_key(text, sect, key, &sectEnd, &lineEnd);
    line = malloc(strlen(key) + strlen(val) + 2);
    sprintf(line, "%s=%s", key, val);
    out = fopen(file, "wb");
    if (!out) { free(line); free(text); return 0; }
    if (at >= 0) {
        /* Keeps a CR that ended the old line. */
        long keep = (lineEnd > at && text[lineEnd - 1] == '\r') ? lineEnd - 1 : lineEnd;
        fwrite(text, 1, at, out);
        fputs(line, out);
        fwrite(text + keep, 1, len - keep, out);
    } else if (sectEnd >= 0) {
        fwrite(text, 1, sectEnd, out);
        if (sectEnd > 0 && text[sectEnd - 1] != '\n') fputs("\n", out);
        fprintf(out, "%s\n", line);
        fwrite(text + sectEnd, 1, len - sectEnd, out);
    } else {
        fwrite(text, 1, len, out);
        if (len > 0 && text[len - 1] != '\n') fputs("\n", out);
        fprintf(out, "[%s]\n%s\n", sect, line);
    }
    fclose(out);
    free(line);
    free(text);
    return 1;
}

uint32_t SendMessage(void *hWnd, uint32_t msg, uint32_t wParam, uint32_t lParam)
{
    (void)hWnd; (void)msg; (void)wParam; (void)lParam;
    return 0;
}
