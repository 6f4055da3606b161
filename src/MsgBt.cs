namespace RENLAVO.FM
{
    /// <summary>
    /// Buttons type for pop-up's messages boxes.
    ///	part of IFunctionsProvider_Generation_01.xml file.
    /// </summary>
    public enum MsgBt
    {
        /// <summary>
        /// Abort
        /// </summary>
        Abort,

        /// <summary>
        /// Retry
        /// </summary>
        Retry,

        /// <summary>
        /// Ignore
        /// </summary>
        Ignore,

        /// <summary>
        /// OK
        /// </summary>
        Ok,

        /// <summary>
        /// Cancel
        /// </summary>
        Cancel,

        /// <summary>
        /// Yes
        /// </summary>
        Yes,

        /// <summary>
        /// No
        /// </summary>
        No,
    }
}
