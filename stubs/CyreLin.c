/* Stand-in for the audio driver's library CyreLin.dll, for VersionInfo under Mono (built as
   libCyreLin.so). Driver_GetVersion answers the version that the environment variable
   CYRELIN_DRIVER_VERSIONS sets for a catalog file ("a.cat=4.0.0.0;b.cat=3.1"), and "" for any
   other file. Strings are UTF-16, as the DllImport declares; the answer is allocated with malloc,
   and Mono frees it. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static uint16_t *to_utf16(const char *text, size_t length)
{
    uint16_t *result = malloc((length + 1) * sizeof(uint16_t));
    for (size_t i = 0; i < length; i++)
        result[i] = (unsigned char)text[i];
    result[length] = 0;
    return result;
}

uint16_t *Driver_GetVersion(const uint16_t *catFilename)
{
    char name[260];
    size_t length = 0;
    while (catFilename[length] && length < sizeof(name) - 1)
    {
        name[length] = (char)catFilename[length];
        length++;
    }
    name[length] = 0;

    /* Catalog file names are matched regardless of case, as Windows does. */
    const char *entry = getenv("CYRELIN_DRIVER_VERSIONS");
    while (entry && *entry)
    {
        const char *end = strchr(entry, ';');
        if (!end)
            end = entry + strlen(entry);
        const char *equals = memchr(entry, '=', end - entry);
        if (equals && (size_t)(equals - entry) == length && strncasecmp(entry, name, length) == 0)
            return to_utf16(equals + 1, end - equals - 1);
        entry = *end ? end + 1 : end;
    }
    return to_utf16("", 0);
}
