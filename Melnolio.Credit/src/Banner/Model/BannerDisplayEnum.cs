/*
 * Enumerates three banner display kinds: Image, IconText and Web.
 */
namespace Melnolio.Credit.Banner.Model
{
    enum BannerDisplayEnum
    {
        Image,
        IconText,
        Web
    }
}
