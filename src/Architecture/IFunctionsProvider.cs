using System.Collections.Generic;
//------------------------
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.ElementsProvider;
using ArchitectureLayer.Services;
//------------------------
using GUIManager.Architecture;
using GUILibraryInterfaces.DialogBox;

namespace RENLAVO.FM.Architecture
{
    /// <summary>
    /// Contract between callers and the functions manager. It also carries the members of
    /// IFunctionalPort and IAccessible. Several overloads differ only in how many arguments they
    /// take. LoadFunctionsModelBuffer takes either four strings (model id, module id, then two file
    /// paths) or three strings (model id, then two documents held in memory). All its parameters
    /// are strings, so putting an argument in the wrong position still compiles. The same holds for
    /// DisplaySafetyPopupParameter, whose parameters are all object. ExecuteFunctionId only starts
    /// the function and returns before it ends. Its bool result says whether the function may run,
    /// not whether it succeeded. Changing the arity of any overload can silently rebind existing
    /// calls to the other overload.
    /// </summary>
    public interface IFunctionsProvider : IFunctionalPort, IAccessible
    {
        /// <summary>
        /// Change functions state. To change displayed text to the user.
        /// </summary>
        /// <param name="modelId">The model identifier.</param>
        /// <param name="functionModelId">The function model id.</param>
        /// <param name="attributePath">The attribute path.</param>
        /// <param name="newState">The new state.</param>
        void ChangeFunctionState(string modelId, string functionModelId, string attributePath, string newState);

        /// <summary>
        /// Gets the function state.
        /// </summary>
        /// <param name="modelId">The model identifier.</param>
        /// <param name="functionModelId">The function model id.</param>
        /// <param name="attributePath">The attribute path.</param>
        /// <returns></returns>
        object GetFunctionState(string modelId, string functionModelId, string attributePath);

        /// <summary>
        /// Gets the list of the functions in their execution order for a given operation phase.
        /// </summary>
        /// <param name="operationPhase">Operation phase datas</param>
        /// <returns>List of the functions in their execution order for the given operation phase</returns>
        string GetFunctionsList(string operationPhase);

        /// <summary>
        /// Loads the functions model file
        /// </summary>
        /// <param name="modelId">Model identifier</param>
        /// <param name="functionsModelFilePath">Functions model file path</param>
        /// <param name="dependenciesFilePath">Dependencies file path</param>
        /// <returns>If no errors : functions model identifier</returns>
        string LoadFunctionsModelFile(string modelId, string functionsModelFilePath, string dependenciesFilePath);

        /// <summary>
        /// Loads the functions model buffer
        /// </summary>
        /// <param name="modelId">Model identifier</param>
        /// <param name="moduleId">Module identifier</param>
        /// <param name="functionsModelFilePath">Functions model file path</param>
        /// <param name="dependenciesFilePath">Dependencies file path</param>
        /// <returns>If no errors : functions model identifier</returns>
        string LoadFunctionsModelBuffer(string modelId, string moduleId, string functionsModelFilePath, string dependenciesFilePath);

        /// <summary>
        /// Loads the functions model buffer
        /// </summary>
        /// <param name="modelId">Model identifier</param>
        /// <param name="functionsModelBuffer">Functions model file as a xml document</param>
        /// <param name="dependenciesBuffer">Dependencies file as a dtm document</param>
        /// <returns>If no errors : functions model identifier</returns>
        string LoadFunctionsModelBuffer(string modelId, string functionsModelBuffer, string dependenciesBuffer);

        /// <summary>
        /// Registers the function service.
        /// </summary>
        /// <param name="modelId">The model identifier.</param>
        /// <param name="functionModelId">The function model id.</param>
        /// <param name="serviceId">The service id.</param>
        void RegisterFunctionService(string modelId, string functionModelId, string serviceId);

        /// <summary>
        /// Request the execution of a function
        /// </summary>
        /// <param name="functionDtmId">Function dtm id</param>
        /// <param name="operationPhase">Operation phase</param>
        /// <returns>The ordered list of parameters for the manageFunction2 DTM</returns>
        string RequestFunctionExecution(int functionDtmId, string operationPhase);

        /// <summary>
        /// Sets the user profile.
        /// </summary>
        /// <param name="userProfile">User Profile</param>
        void SetUserProfile(string userProfile);

        /// <summary>
        /// Unloads a functions Model
        /// </summary>
        /// <param name="modelId">Model identifier</param>
        void UnloadFunctionsModel(string modelId);

        /// <summary>
        /// Unregisters the function service.
        /// </summary>
        /// <param name="modelId">The model identifier.</param>
        /// <param name="functionModelId">The function model id.</param>
        void UnregisterFunctionService(string modelId, string functionModelId);

        //------
        /// <summary>
        /// Gets the function service.
        /// </summary>
        /// <param name="functionDtmId">The function DTM id.</param>
        string GetFunctionService(int functionDtmId);

        /// <summary>
        /// Enables the notifications.
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        void EnableNotifications(bool enabled);

        /// <summary>
        /// Disables all function.
        /// </summary>
        void DisableAllFunctions();

        /// <summary>
        /// Prohibits all function.
        /// </summary>
        void ProhibitAllFunctions();

        /// <summary>
        /// Registers the dialog box functions.
        /// </summary>
        /// <param name="modelId">The model identifier.</param>
        /// <param name="uiOwner">The UI owner.</param>
        void RegisterDialogBoxFunctions(string modelId, OwnerUI uiOwner);

        /// <summary>
        /// Unregisters the dialog box functions.
        /// </summary>
        /// <param name="modelId">The model identifier.</param>
        /// <param name="uiOwner">The UI owner.</param>
        void UnregisterDialogBoxFunctions(string modelId, OwnerUI uiOwner);
        
        /// <summary>
        /// Displays the complex dialog box.
        /// </summary>
        /// <param name="panelId">The panel's identifier.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        object[] DisplayComplexDialogBox(string panelId, params object[] userData);

        /// <summary>
        /// Takes the same panel id and user data as DisplayComplexDialogBox. Here the border choice
        /// is set by which method is called, whereas the safety popups take a showBorder argument.
        /// Because userData is a params array, a call with no extra arguments passes an empty
        /// array.
        /// </summary>
        object[] DisplayComplexDialogBoxNoBorder(string panelId, params object[] userData);

        /// <summary>
        /// Display a message dialog box.
        /// </summary>
        /// <param name="settings">Message's settings</param>
        /// <param name="textLinesList">Message's lines of text</param>
        MsgBt DisplayMessageDialogBox(MsgConf settings, List<string> textLinesList);

        /// <summary>
        /// Display a safety popup.
        /// </summary>
        /// <param name="safetyParams">Safety's params</param>
        [System.Obsolete("Use the method object[] DisplaySafetyPopup(object showBorder, SafetyParams safetyParams)")]
        object[] DisplaySafetyPopup(SafetyParams safetyParams);
        /// <summary>
        /// Like the other dialog methods, it returns an untyped object array, so callers must agree
        /// with the implementation on the order and types of its elements.
        /// </summary>
        object[] DisplayFileDialogBox(FileDialogSettings fileDialogSettings);

        /// <summary>
        /// Display a safety popup.
        /// </summary>
        /// <param name="showBorder">Show the border of the pop-up</param>
        /// <param name="safetyParams">Safety's params</param>
        object[] DisplaySafetyPopup(object showBorder, SafetyParams safetyParams);

        /// <summary>
        /// Display a safety popup.
        /// </summary>
        /// <param name="safetyMessagesSafetyParameter">Safety messages safety parameter</param>
        /// <param name="ePopupButtonType">Popup button type</param>
        [System.Obsolete("Use the method object[] DisplaySafetyPopupParameter(object showBorder, SafetyParams safetyParams, object ePopupButtonType)")]
        object[] DisplaySafetyPopupParameter(object safetyMessagesSafetyParameter, object ePopupButtonType);

        /// <summary>
        /// Display a safety popup.
        /// </summary>
        /// <param name="showBorder">Show the border of the pop-up</param>
        /// <param name="safetyMessagesSafetyParameter">Safety messages safety parameter</param>
        /// <param name="ePopupButtonType">Popup button type</param>
        object[] DisplaySafetyPopupParameter(object showBorder, object safetyMessagesSafetyParameter, object ePopupButtonType);

        /// <summary>
        /// Disables the functions, i.e they are not displayed and cannot be executed.
        /// </summary>
        /// <param name="functionsNames">The functions names.</param>
        void DisableFunctions(string[] functionsNames);

        /// <summary>
        /// Enables the functions.
        /// </summary>
        /// <param name="functionsNames">The functions names.</param>
        void EnableFunctions(string[] functionsNames);

        /// <summary>
        /// Hides the functions states.i.e. they are disabled and not displayed.
        /// </summary>
        /// <param name="functionsNames">The functions names.</param>
        void HideFunctions(string[] functionsNames);

        /// <summary>
        /// Shows the functions, i.e ths become visible depending of their conditions, and can be executed.
        /// </summary>
        /// <param name="functionsNames">The functions names (if null, takes all).</param>
        void ShowFunctions(string[] functionsNames);

        /// <summary>
        /// Suspends all functions.
        /// </summary>
        void SuspendAllFunctions();

        /// <summary>
        /// Restores all functions.
        /// </summary>
        void RestoreAllFunctions();

        /// <summary>
        /// Execute a function with id "functionId" and the parameters defined as input in its input parameter file 
        /// fft file.
        /// WARNING : operation is done asynchronously, so calling this function will just launch the execution of the
        /// function, but doesn't wait for the end of the function to execute all parameters.
        /// </summary>
        /// <param name="functionId">Function id as defined in settings</param>
        /// <param name="asynchronousServiceLauncher">Associated asynchronous service launcher</param>
        bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher asynchronousServiceLauncher);

        /// <summary>
        /// Execute a function with id "functionId" and the parameters defined as input in its input parameter file 
        /// fft file.
        /// WARNING : operation is done asynchronously, so calling this function will just launch the execution of the
        /// function, but doesn't wait for the end of the function to execute all parameters.
        /// </summary>
        /// <param name="functionId">Function id as defined in settings</param>
        /// <param name="asynchronousServiceLauncher">Associated asynchronous service launcher</param>
        /// <param name="serviceResult">Associated function service result</param>
        /// <returns>True if it is ok to execute the function, false otherwise.</returns>
        bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher asynchronousServiceLauncher, out ServiceResult serviceResult);

        /// <summary>
        /// Notifies The Functions List Change.
        /// </summary>
        void NotifyFunctionsListChange();
    }
}
