/*
 * Two forms a cookie result can take: a plain string or a CookieCollection.
 */
namespace Updater.DORNEVIO
{
    /// <summary>
    /// X-Cookie类型枚举
    /// </summary>
    public enum ResultCookieType
    {
        String,

        CookieCollection
    }
}
