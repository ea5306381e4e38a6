/*
 * Stand-in for the Windows user-region (geo) functions of Kernel32.dll that 001's checkMUI imports:
 * GetUserGeoID and GetGeoInfoA. Windows is not here, so the user's nation is taken from the locale
 * environment (LC_ALL, else LANG: the territory after '_', as in pt_BR.UTF-8) and its values come
 * from a small table of nations with their Windows geo ids.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define GEO_NATION 0x1
#define GEO_ISO2 0x4
#define GEO_ISO3 0x5
#define GEO_RFC1766 0x6
#define GEO_FRIENDLYNAME 0x8
#define GEO_OFFICIALNAME 0x9
#define GEOCLASS_NATION 0x10
#define GEOID_NOT_AVAILABLE -1

struct nation
{
    int geoid;
    const char *iso2;
    const char *iso3;
    const char *rfc1766;
    const char *friendlyName;
    const char *officialName;
};

static const struct nation nations[] =
{
    { 244, "US", "USA", "en-US", "United States", "United States of America" },
    { 94, "DE", "DEU", "de-DE", "Germany", "Federal Republic of Germany" },
    { 32, "BR", "BRA", "pt-BR", "Brazil", "Federative Republic of Brazil" },
    { 193, "PT", "PRT", "pt-PT", "Portugal", "Portuguese Republic" },
    { 9, "AO", "AGO", "pt-AO", "Angola", "Republic of Angola" },
    { 45, "CN", "CHN", "zh-CN", "China", "People's Republic of China" },
    { 237, "TW", "TWN", "zh-TW", "Taiwan", "Taiwan" },
    { 104, "HK", "HKG", "zh-HK", "Hong Kong SAR", "Hong Kong Special Administrative Region" },
    { 151, "MO", "MAC", "zh-MO", "Macao SAR", "Macao Special Administrative Region" },
    { 177, "NO", "NOR", "nb-NO", "Norway", "Kingdom of Norway" },
    { 241, "UA", "UKR", "uk-UA", "Ukraine", "Ukraine" },
    { 110, "IS", "ISL", "is-IS", "Iceland", "Republic of Iceland" },
};

static const struct nation *findById(int geoid)
{
    size_t i;
    for (i = 0; i < sizeof(nations) / sizeof(nations[0]); i++)
        if (nations[i].geoid == geoid)
            return &nations[i];
    return NULL;
}

int GetUserGeoID(int geoClass)
{
    const char *locale = getenv("LC_ALL");
    const char *territory;
    size_t i;

    if (geoClass != GEOCLASS_NATION)
        return GEOID_NOT_AVAILABLE;
    if (locale == NULL || *locale == '\0')
        locale = getenv("LANG");
    if (locale == NULL || (territory = strchr(locale, '_')) == NULL)
        return GEOID_NOT_AVAILABLE;
    territory++;
    for (i = 0; i < sizeof(nations) / sizeof(nations[0]); i++)
    {
        /* the territory is two letters, ended by the string's end, a codeset or a modifier */
        if (strncmp(territory, nations[i].iso2, 2) == 0
            && (territory[2] == '\0' || territory[2] == '.' || territory[2] == '@'))
            return nations[i].geoid;
    }
    return GEOID_NOT_AVAILABLE;
}

int GetGeoInfoA(int geoid, int geoType, char *lpGeoData, int cchData, int langId)
{
    const struct nation *n = findById(geoid);
    char number[16];
    const char *value = NULL;
    int length;

    (void)langId;
    if (lpGeoData != NULL && cchData > 0)
        lpGeoData[0] = '\0';
    if (n == NULL)
        return 0;
    switch (geoType)
    {
    case GEO_NATION:
        snprintf(number, sizeof(number), "%d", n->geoid);
        value = number;
        break;
    case GEO_ISO2: value = n->iso2; break;
    case GEO_ISO3: value = n->iso3; break;
    case GEO_RFC1766: value = n->rfc1766; break;
    case GEO_FRIENDLYNAME: value = n->friendlyName; break;
    case GEO_OFFICIALNAME: value = n->officialName; break;
    default: return 0;
    }
    length = (int)strlen(value) + 1;
    if (lpGeoData == NULL || length > cchData)
        return 0;
    memcpy(lpGeoData, value, (size_t)length);
    return length;
}
