/*
 * Language codes numbered from en (0) to pt_BR (9).
 */
namespace Ixtelin.GameCaster.Common.Models
{
    public enum LanguageType
    {
        en,
        zh_CN,
        zh_TW,
        fr,
        de,
        ko,
        ja, 
        ru,
        es,
        pt_BR
    }
}
