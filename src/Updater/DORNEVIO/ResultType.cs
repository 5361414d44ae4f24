namespace Updater.DORNEVIO
{
    /// <summary>
    /// 返回类型
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// String is 0, so an unassigned field of this type holds String.
        /// </summary>
        String,
        Byte
    }
}
