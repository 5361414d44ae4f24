/*
 * Three forms a post body can take: text, raw bytes, or a file path.
 */
namespace Updater.DORNEVIO
{
    /// <summary>
    /// Post的数据类型
    /// </summary>
    public enum PostDataType
    {
        String,
        Byte,
        FilePath
    }
}
