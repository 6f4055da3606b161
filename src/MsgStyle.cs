namespace RENLAVO.FM
{
    /// <summary>
    /// Style type for pop-up's messages boxes.
    ///	part of IFunctionsProvider_Generation_01.xml file.
    /// </summary>
    public enum MsgStyle
    {
        /// <summary>
        /// Boutons Abandonner, Reprendre, Ignorer
        /// </summary>
        AbortRetryIgnore,
        
        /// <summary>
        /// Bouton OK
        /// </summary>
        Ok,
        
        /// <summary>
        /// Boutons OK, Annuler
        /// </summary>
        OkCancel,
        
        /// <summary>
        /// Boutons Réessayer, Annuler
        /// </summary>
        RetryCancel,
        
        /// <summary>
        /// Boutons Oui, Non
        /// </summary>
        YesNo,
        
        /// <summary>
        /// Boutons Oui, Non, Annuler
        /// </summary>
        YesNoCancel,
    }
}
