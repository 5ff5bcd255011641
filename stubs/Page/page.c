/* Stand-in for the page's JavaScript functions that the WebGL build imports from "__Internal". Built as
   lib__Internal.so beside the assemblies, it answers from the environment variables PAGE_CREATOR_CORPS and
   PAGE_MOODLE_DETAILS (the page's query), "false" and "{}" when they are unset. The caller frees the copy. */
#include <stdlib.h>
#include <string.h>

static char *page_value(const char *name, const char *fallback)
{
    const char *value = getenv(name);
    return strdup(value ? value : fallback);
}

char *CheckIfCreatorCorps(void)
{
    return page_value("PAGE_CREATOR_CORPS", "false");
}

char *GetMoodleDetails(void)
{
    return page_value("PAGE_MOODLE_DETAILS", "{}");
}
