namespace RENLAVO.FM
{
    /// <summary>
    /// Represents a mixture of message type etc.
    /// to try to unify all the styles that dialogs, messages
    /// and messageboxes can take.
    /// </summary>
    public struct MsgConf
    {
        #region Fields

        /// <summary>
        /// Describes which icon the message will be dislpayed
        /// with, if any.
        /// </summary>
        public MsgIco iconType;

        /// <summary>
        /// Represents which buttons and in which disposal
        /// the message will be displayed with.
        /// </summary>
        public MsgStyle buttonsList;

        /// <summary>
        /// Specifies which button the message should be initially
        /// focused on.
        /// </summary>
        public MsgBt defaultResultButton;

        /// <summary>
        /// Represents the title of the message or dialog.
        /// </summary>
        public string title;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// All four fields are set with no checks, so a null titleText or any enum value passes
        /// through. A default MsgConf skips this constructor and leaves title null and each enum at
        /// zero.
        /// </summary>
        public MsgConf(MsgIco icon, MsgStyle buttons, MsgBt defaultButton,
            string titleText)
        {
            // As a struct, MsgConf is copied on assignment, so changing a copy's fields leaves the
            // original unchanged.
            this.iconType = icon;
            this.buttonsList = buttons;
            this.defaultResultButton = defaultButton;
            this.title = titleText;
        }

        #endregion Constructors
    }
}
