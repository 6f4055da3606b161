#region Class's using
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Informations;
using ArchitectureLayer.Services;
//--------------
using GUIManager.Architecture;
#endregion

namespace RENLAVO.FM.Information
{

    #region Class's signature
    /// <summary>
    /// Information Classe in charge of communicating between the brick FunctionManager and the pop-up borders DLL
    /// </summary>
    #endregion
    public class PrivateDialogBorderStyleInfo : ArchitectureLayer.Informations.Information
    {
        #region const
        // VALEURS
        /// <summary>
        /// Bordered mode
        /// </summary>
        public const string BORDERED_VALUE = "true";

        /// <summary>
        /// Borderless mode
        /// </summary>
        public const string BORDERLESS_VALUE = "false";

        /// <summary>
        ///  Private Information identifier.
        /// </summary>
        private const string INFORMATION_ID = "PrivateDialogBorderStyle";
        #endregion

        #region Constructeur
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="informationOwner">Information's owner (a brick)</param>
        public PrivateDialogBorderStyleInfo(IArchitectureElement informationOwner) : base(INFORMATION_ID, informationOwner, InformationVisibility.Private)
        {
            // On met par defaut en bordered
            NotifyInformationChanged(this.currentBorderStyle);
        }
        #endregion Constructeur

        #region attributs

        // Mode d'affichage des pop-ups, true=avec des borders et log FM pour l'IAT, false pour toutes les autre application (Solution, Run time standard)
        private string currentBorderStyle = BORDERED_VALUE;
        #endregion attributs

        #region Methods

        /// <summary>
        /// The style is stored as the string "true" or "false", not as a bool. A notification is
        /// sent only when the stored value actually changes. The field starts bordered, and the
        /// constructor has already published that value. So a first call with true sends nothing,
        /// and a later call with false sends "false" once. Repeating the same flag never sends
        /// anything.
        /// </summary>
        public void DisplayBorderStyle(bool newValue)
        {
            bool hasChanged = false;
            if (newValue &&
                 this.currentBorderStyle != PrivateDialogBorderStyleInfo.BORDERED_VALUE)
            {
                hasChanged = true;
                currentBorderStyle = PrivateDialogBorderStyleInfo.BORDERED_VALUE;                
            }
            else if (!newValue && this.currentBorderStyle != PrivateDialogBorderStyleInfo.BORDERLESS_VALUE)
            {
                hasChanged = true;
                currentBorderStyle = PrivateDialogBorderStyleInfo.BORDERLESS_VALUE;
            }

            // The field is updated before notifying, so listeners that read the information
            // receive the new value.
            if (hasChanged)
            {
                // On change l'information                
                NotifyInformationChanged(this.currentBorderStyle);
            }
        }
        #endregion Methods
    }
}
