namespace EduLock
{
    /// <summary>
    /// EduLock oturum içi rol değerleri.
    /// </summary>
    public enum EduLockRole
    {
        /// <summary>
        /// Zero is the default value, so an unset role reads as None.
        /// </summary>
        None = 0,
        Admin = 1,
        Board = 2
    }
}
