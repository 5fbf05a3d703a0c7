namespace Ulpbt
{
    public enum MemoryAccess
    {
        /// <summary>
        /// 0 is the default, which means no access.
        /// </summary>
        NoAccess = 0,		/// No access to the stated memory	
        ReadOnly = 1,		/// Read-only access to the stated memory.
        FullAccess = 2,      /// Read-write access to the stated memory.
    }

}
