/*
 * Thirteen culture values numbered from en = 0 to id = 12, so default(SuiteCulture) is en.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public enum SuiteCulture
    {
        en,
        de,
        cs,
        es,
        fr,
        it,
        ja,
        ko,
        pl,
        pt,
        zh,
        vi,
        id
    }
}
