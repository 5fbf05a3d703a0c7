namespace Ulpbt
{
    #region AttDb caller role
    /// <summary>
    /// Beginning of a call sequence that leads eventually
    /// into AttDb. Can be from either App or Att. This is
    /// to set the appropriate permissions, since the App
    /// has higher privilleges than does the Att class.
    /// </summary>
    public enum AttDbCallerRole
    {
        /// <summary>
        /// Tells AttDb which layer started the call, so it can apply the right permissions; App
        /// gets more than Att.
        /// </summary>
        Att = 0x00,                     // AttEngine (and all other Att funcitons)
        App = 0x01                      // App layer
    };
    #endregion

    #region AttDbLinkState enum
    /// <summary>
    /// Link states used in the atribute's table
    /// </summary>
    public enum AttDbLinkState
    {
        /// <summary>
        /// Numbered 0, 1, 2 as plain states, unlike the AttHeadLinkStates bit flags 1, 2, 4; the
        /// two types cannot be cast into each other.
        /// </summary>
        PlainTextLink = 0x00,
        AuthenticatedLink = 0x01,
        EncryptedLink = 0x02
    }
    #endregion

    #region AttDbHead struct
    /// <summary>
    /// The head's flag structure. Each flag is a bit if the converted
    /// struct is used to create a WWW payload.
    /// </summary>
    public struct AttDbHead
    {
        /// <summary>
        /// CurrentLength is not expected to exceed MaxLength.
        /// </summary>
        public int MaxLength;                   // Max length allowed in the value
        public int CurrentLength;               // Current length of value

        /// <summary>
        /// These are AttHeadLinkStates flags, so one permission may allow several link states at
        /// once.
        /// </summary>
        public AttHeadLinkStates Read;          // What is the att read permission
        public AttHeadLinkStates Write;         // What is the att write permission
        public bool AuthRead;                   // Read needs authorization
        public bool AuthWrite;                  // Write needs authorization
        public bool Broadcast;
        public bool Notify;
        public bool Indicate;
        public bool Flighty;                    //After a device disconnects, does the value chnage
        public bool Valid;                      // Is the attribut valid
        public bool Locked;                     // Is it currently Locked
    }
    #endregion
}
