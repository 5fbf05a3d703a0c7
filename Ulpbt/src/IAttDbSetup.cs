namespace Ulpbt
{
    /// <summary>
    /// Configures the database: it sets the link state that permissions are checked against and
    /// adds rows by handle.
    /// </summary>
    public interface IAttDbSetup
    {
        #region Properties
        /// <summary>
        /// The ATT link state.
        /// </summary>
        AttDbLinkState LinkState { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Adds a row to the attribute database.
        /// </summary>
        /// <param name="head">The head for the Information</param>
        /// <param name="handle">A combination for the Information</param>
        /// <param name="uuid">A combination off the Information</param>
        /// <param name="value">The Information we want to store</param>
        void AddRow(AttDbHead head, ushort handle, BtUuid uuid, byte[] value);
        #endregion
    }
}
