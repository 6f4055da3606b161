namespace RENLAVO.FM
{
    /// <summary>
    /// Icons type for pop-up's messages boxes.
    ///	part of IFunctionsProvider_Generation_01.xml file.
    /// </summary>
    public enum MsgIco
    {
        /// <summary>
        /// Icône d'exlamation
        /// </summary>
        Exclamation,

        /// <summary>
        /// Icône d'information
        /// </summary>
        Information,

        /// <summary>
        /// Icône de question
        /// </summary>
        Question,

        /// <summary>
        /// Icône d'arrêt
        /// </summary>
        Stop,
    }
}
