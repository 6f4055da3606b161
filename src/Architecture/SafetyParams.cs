/*
 * Carries the texts and options of one safety pop-up; DisplaySafetyPopup passes an instance as the
 * only user-data item to the borderless SafetyPopup.GenericSafetyDialogBox panel.
 */
namespace RENLAVO.FM.Architecture
{
    public class SafetyParams
    {
        public SafetyParams.eSafetyType SafetyType;
        public string Title;
        public SafetyParams.ePopupButtonType PopupButtonType;
        public string StatementOfHazard;
        public string StatementOfAvoidance;
        public string StatementOfConsequence;
        public string StatementOfUserAction;
        /// <summary>
        /// Copies each argument into the matching public field without any check, so null
        /// statements stay null and callers may still change fields afterwards.
        /// </summary>
        public SafetyParams(SafetyParams.eSafetyType safetyType, string title, SafetyParams.ePopupButtonType popupButtonType, string statementOfHazard, string statementOfAvoidance, string statementOfConsequence, string statementOfUserAction)
        {
            this.SafetyType = safetyType;
            this.Title = title;
            this.PopupButtonType = popupButtonType;
            this.StatementOfHazard = statementOfHazard;
            this.StatementOfAvoidance = statementOfAvoidance;
            this.StatementOfConsequence = statementOfConsequence;
            this.StatementOfUserAction = statementOfUserAction;
        }
        /// <summary>
        /// Values number from zero in declaration order, so Ok_Cancel is 0 and Ok is 2.
        /// </summary>
        public enum ePopupButtonType
        {
            Ok_Cancel,
            AltF_Cancel,
            Ok
        }
        public enum eSafetyType
        {
            Danger,
            Warning,
            Caution,
            CautionWithoutExclam
        }
    }
}
