using System; //exception
using System.Collections; //ArrayList
using System.Text; //StringBuilder
using System.Xml;//XmlDocument
using System.Globalization;
using System.Collections.Generic;

using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.ElementsProvider;
using ArchitectureLayer.Services;

using RENLAVO.FM.Architecture;
using RENLAVO.FM.Information;
using Tools.Xml;
using GUIManager.Architecture;
using ArchitectureLayer.Bootstrapping.Bricks;

namespace RENLAVO.FM.FunctionsManager
{
    /// <summary>
    /// Functions Manager. Takes the user profile. Dynamically generates function lists depending on user profile
    /// </summary>
    internal class FunctionsManager : FunctionalPort, IFunctionsProvider, IFunctionalPort, IAccessible, IAsynchronousServiceLauncher
    {
        //======================================================================
        // Fields
        //======================================================================

        #region FunctionDatas class
        /// <summary>
        /// Data about each function : for example, the full path of it in the PM
        /// </summary>
        class FunctionDatas
        {
            /// <summary>
            /// False for groups: they get DTM id -1 and are kept only in the per-model map, never
            /// in the function-only collections.
            /// </summary>
            private readonly bool isFunction;
            private readonly int dTMId;
            private readonly string modelId;
            private readonly string functionModelId;
            private readonly string pMFullPath;
            /// <summary>
            /// Null or empty means no service is linked; ResetFunctionService sets it back to
            /// empty.
            /// </summary>
            private string serviceId;

            private string labelId;

            /// <summary>
            /// isFunction
            /// </summary>
            public bool IsFunction
            {
                get
                {
                    return isFunction;
                }
            }

            /// <summary>
            /// dTMId
            /// </summary>
            public int DTMId
            {
                get
                {
                    return dTMId;
                }
            }
            /// <summary>
            /// modelId
            /// </summary>
            public string ModelId
            {
                get
                {
                    return modelId;
                }
            }

            /// <summary>
            /// functionModelId
            /// </summary>
            public string FunctionModelId
            {
                get
                {
                    return functionModelId;
                }
            }

            /// <summary>
            /// pMFullPath
            /// </summary>
            public string PMFullPath
            {
                get
                {
                    return pMFullPath;
                }
            }

            /// <summary>
            /// serviceId
            /// </summary>
            public string ServiceId
            {
                get
                {
                    return serviceId;
                }
                set
                {
                    serviceId = value;
                }
            }

            /// <summary>
            /// labelId
            /// </summary>
            public string LabelId
            {
                get
                {
                    return labelId;
                }
                set
                {
                    labelId = value;
                }
            }


            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="myFunctionModelId">the function model id</param>
            /// <param name="myModelId">the functions model id</param>
            /// <param name="myIsFunction">the function model id</param>
            /// <param name="myPMFullPath">the pMFullPath</param>
            /// <param name="myDtmId">the dtm id</param>
            public FunctionDatas(string myFunctionModelId, string myModelId, bool myIsFunction, string myPMFullPath, int myDtmId)
            {
                functionModelId = myFunctionModelId;
                modelId = myModelId;
                isFunction = myIsFunction;
                pMFullPath = myPMFullPath;
                dTMId = myDtmId;
            }

            /// <summary>
            /// Functions status
            /// </summary>
            public class SFunctionStatus : Dictionary<string, object>
            {

            }
        }
        #endregion

        #region FunctionsModelDatas class
        /// <summary>
        /// function datas of a function model. Uses the function model id as key
        /// </summary>
        private class FunctionsModelDatas : Dictionary<string, FunctionsManager.FunctionDatas>
        {
        }
        #endregion

        #region FunctionsModels class
        /// <summary>
        /// function datas. Uses the models id as key
        /// </summary>
        private class FunctionsModels : Dictionary<string, FunctionsManager.FunctionsModelDatas>
        {
        }
        #endregion

        #region FunctionsDTMIds class
        /// <summary>
        /// function datas. Uses the DTM id as key
        /// </summary>
        private class FunctionsDTMIds : Dictionary<int, FunctionsManager.FunctionDatas>
        {
        }
        #endregion

        #region FunctionsIds class
        /// <summary>
        /// function datas. Uses the function model id as key
        /// </summary>
        private class FunctionsIds : Dictionary<string, FunctionsManager.FunctionDatas>
        {
        }
        #endregion

        #region FunctionsServiceIds class
        /// <summary>
        /// function datas. Uses the service id as key
        /// </summary>
        private class FunctionsServiceIds : Dictionary<string, FunctionsManager.FunctionDatas>
        {
        }
        #endregion

        #region FunctionPathToPmPathConverter class
        /// <summary>
        /// Converts a function attribute path (ex : Status.enabled) to its parameter manager path
        /// </summary>
        private class FunctionPathToPmPathConverter
        {
            /// <summary>
            /// separator between nodes of a function path
            /// </summary>
            private const string _FunctionFmPathSeparator = ".";
            /// <summary>
            /// icon function path
            /// </summary>
            private const string _FunctionIconFmPath = "Icon";
            /// <summary>
            /// icon path function path
            /// </summary>
            private const string _FunctionIconPathFmPath = "Icon.path";
            /// <summary>
            /// status function path
            /// </summary>
            private const string _FunctionStatusFmPath = "Status";
            /// <summary>
            /// status checked function path
            /// </summary>
            private const string _FunctionStatusCheckedFmPath = "Status.checked";
            /// <summary>
            /// status enabled function path
            /// </summary>
            private const string _FunctionStatusEnabledFmPath = "Status.enabled";
            /// <summary>
            /// status hidden function path
            /// </summary>
            private const string _FunctionStatusHiddenFmPath = "Status.hidden";
            /// <summary>
            /// status separator function path
            /// </summary>
            private const string _FunctionStatusSeparatorFmPath = "Status.separator";

            /// <summary>
            /// translations from function path to parameter manager path
            /// </summary>
            private Dictionary<string, string> _Translations;

            /// <summary>
            /// fill the translations table
            /// </summary>
            private void _InitializeFunctionPathToPmPathConverter()
            {
                // Example: "Status.enabled" maps to "PRM#Status|ATB#enabled", and "Icon.path" maps
                // to "PRM#Icon|ATB#path". The keys "helpId" and "labelId" map to attributes placed
                // directly on the function configuration.
                _Translations = new Dictionary<string, string>();
                _Translations.Add(_PMFunctionHelpId, _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionHelpId);
                _Translations.Add(_PMFunctionLabelId, _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionLabelId);
                _Translations.Add(_FunctionIconPathFmPath, _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionIconId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionIconPathId);
                _Translations.Add(_FunctionStatusCheckedFmPath, _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusCheckedId);
                _Translations.Add(_FunctionStatusEnabledFmPath, _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusEnabledId);
                _Translations.Add(_FunctionStatusHiddenFmPath, _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusHiddenId);
                _Translations.Add(_FunctionStatusSeparatorFmPath, _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusSeparatorId);
            }

            /// <summary>
            /// Get the parameter manager path of a function path
            /// </summary>
            /// <param name="fmPath">the function path</param>
            /// <returns>the parameter manager path or string.Empty if unknown</returns>
            public string GetPmPathFromFmPath(string fmPath)
            {
                string result = string.Empty;

                // The table is built on the first lookup.
                if (_Translations == null)
                {
                    _InitializeFunctionPathToPmPathConverter();
                }

                // The match is exact and case-sensitive. Any other path gives string.Empty, which
                // callers treat as "do nothing".
                if (_Translations.ContainsKey(fmPath))
                {
                    result = _Translations[fmPath];
                }

                return result;
            }
        }
        #endregion

        #region StringArrayFindPredicate class
        /// <summary>
        /// Predicate used to find a value in a string array
        /// </summary>
        private class StringArrayFindPredicate
        {
            /// <summary>
            /// the value to find
            /// </summary>
            public string valueToFind;

            /// <summary>
            /// true if the array value is the value to find
            /// </summary>
            /// <param name="arrayValue">the array value</param>
            /// <returns>true or false</returns>
            public bool Matches(string arrayValue)
            {
                bool result = false;

                // Ordinal string equality; a null value to find matches only null entries.
                if (arrayValue == valueToFind)
                {
                    result = true;
                }

                return result;
            }
        }
        #endregion

        /// <summary>
        /// used in FunctionsModels, FunctionsDTMIds and FunctionsIds
        /// </summary>
        private readonly FunctionsModels functionsModels = new FunctionsModels();
        /// <summary>
        /// used in FunctionsModels, FunctionsDTMIds and FunctionsIds
        /// </summary>
        private readonly FunctionsDTMIds functionsDTMIds = new FunctionsDTMIds();
        /// <summary>
        /// used in FunctionsModels, FunctionsDTMIds and FunctionsIds
        /// </summary>
        private readonly FunctionsIds functionsIds = new FunctionsIds();
        /// <summary>
        /// used in FunctionsModels, FunctionsDTMIds and FunctionsIds
        /// </summary>
        private readonly FunctionsServiceIds functionsServiceIds = new FunctionsServiceIds();

        /// <summary>
        /// Size of the PowerMill files model root configurations count
        /// </summary>
        private const int _PMFunctionsModelRootConfigurationsCount = 2;
        /// <summary>
        /// Size of the PowerMill files model root functions count
        /// </summary>
        private const int _PMFunctionsModelRootFunctionsCount = 1;

        /// <summary>
        /// Access to the kernel
        /// </summary>
        private IKernel kernel;

        /// <summary>
        /// Brick ID
        /// </summary>
        private string brickFullId;

        /// <summary>
        /// Service manager
        /// </summary>
        private IServicesManager servicesManager;


        /// <summary>
        /// access to parameter manager
        /// </summary>
        private ParametersManager.Architecture.IParametersManagerPort parametersManager;

        /// <summary>
        /// access to dependencies engine
        /// </summary>
        private DependenciesEngine.IDependenciesEngine dependenciesEngine;

        /// <summary>
        /// access to GUI manager
        /// </summary>
        private GUIManager.Architecture.IGUIManagerPort guiManager;

        /// <summary>
        /// the user profile attribute
        /// </summary>
        private ParametersManager.Valorizations.Attributes.IAttribute userProfileAttribute;

        /// <summary>
        /// the operation phase attribute
        /// </summary>
        private ParametersManager.Valorizations.Attributes.IAttribute operationPhaseAttribute;

        /// <summary>
        /// for lock loading 
        /// </summary>
        object lockerFunctionsLoading = new object();

        /// <summary>
        /// allows the FunctionsManager to notify externally to the change
        /// of the functions like allowed or not allowed
        /// </summary>
        bool notificationsAreExternallyAllowed;

        /// <summary>
        /// if true when a list change is notified, the notification will immediatly trigger
        /// </summary>
        bool isNotifyFunctionsListChangeWaiting;

        /// <summary>
        /// allows the FunctionsManager to notify internally to the change
        /// of the functions like allowed or not allowed
        /// </summary>
        bool notificationsAreInternallyAllowed;

        /// <summary>
        /// id of the model used by the functions manager
        /// </summary>
        private string functionsManagerDatasModelId;

        /// <summary>
        /// increments when creating a new fucntion in PowerMill
        /// define functions DTM id
        /// </summary>
        private int currentNewFunctionDTMid;

        /// <summary>
        /// the list of the DialogBox functions of the functions manager model.
        /// </summary>
        private List<string> dialogBoxList = new List<string>();

        /// <summary>
        /// The dialog box model id
        /// </summary>
        private string dialogBoxModelId = "";

        /// <summary>
        /// definition of PMfunctionModifiableStates around enum.
        /// Reason : enum value can not be an array...
        /// </summary>
        private readonly string[] pMfunctionModifiableStates = new string[]
        {
            _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionLabelId,
            _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionHelpId,
            _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionLabelId,
            _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionHelpId,
            _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionIconId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionIconPathId,
            _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusCheckedId,
            _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusEnabledId,
            _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusHiddenId,
            _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusSeparatorId
        };

        /// <summary>
        /// facilitates the search of a value in a string table
        /// </summary>
        private readonly StringArrayFindPredicate findStringPredicate = new StringArrayFindPredicate();
        /// <summary>
        /// all function type : standard or user
        /// </summary>
        private readonly string[] functionTypes = new string[]
        {
            _FunctionTypeStandard,
            _FunctionTypeUser
        };

        #region static definitions for GFLData

        #region static definitions for GetFunctionsList

        #region functions list file xml definitions

        /// <summary>
        /// functions default id xml tag.
        /// </summary>
        private const string _XmlFunctionsListFunctionDefaultId = "defaultFunctionId";

        #region Functions type
        /// <summary>
        /// Function : used in the xml file
        /// </summary>
        private const string _XmlFunctionTypeUser = "Function";

        /// <summary>
        /// standard function type value
        /// </summary>
        private const string _FunctionTypeStandard = "StandardFunction";

        /// <summary>
        /// user function type value
        /// </summary>
        private const string _FunctionTypeUser = "Function";

        /// <summary>
        /// standard functions group type value
        /// </summary>
        private const string _FunctionTypeStandardGroup = "StandardFunctionsGroup";

        /// <summary>
        /// user functions group type value
        /// </summary>
        private const string _FunctionTypeUserGroup = "FunctionsGroup";
        #endregion

        #region Attributes
        /// <summary>
        /// label function : used in the xml file
        /// </summary>
        private const string _XmlFunctionLabelName = "label";

        /// <summary>
        /// name function : used in the xml file
        /// </summary>
        private const string _XmlFunctionNameName = "name";

        /// <summary>
        /// help function : used in the xml file
        /// </summary>
        private const string _XmlFunctionHelpName = "help";

        /// <summary>
        /// function id xml tag. It will be the DTM id of the function
        /// </summary>
        private const string _XmlFunctionFunctionIdName = "functionId";
        #endregion

        #region Status
        /// <summary>
        /// Status : used in the xml file
        /// </summary>
        private const string _XmlFunctionStatusName = "Status";
        /// <summary>
        /// checked : used in the xml file
        /// </summary>
        private const string _XmlFunctionStatusCheckedName = "checked";
        /// <summary>
        /// enabled : used in the xml file
        /// </summary>
        private const string _XmlFunctionStatusEnabledName = "enabled";
        /// <summary>
        /// hidden : used in the xml file
        /// </summary>
        private const string _XmlFunctionStatusHiddenName = "hidden";
        /// <summary>
        /// separator : used in the xml file
        /// </summary>
        private const string _XmlFunctionStatusSeparatorName = "separator";
        #endregion
        #endregion

        #region Power Mill files definitions

        #region common definitions
        /// <summary>
        /// Separator between nodes in path to access to a parameter : sGetPMElementByPath, 
        /// SetFMParameterValue and GetFMParameterValue PowerMill procedures from the module.mac code
        /// </summary>
        private const string _PMPathNodeSeparator = "|";
        /// <summary>
        /// Separator between nodes in path to access to a parameter : sGetPMElementByPath, 
        /// SetFMParameterValue and GetFMParameterValue PowerMill procedures from the module.mac code
        /// </summary>
        private const string _PMPathTypeSeparator = "#";
        /// <summary>
        /// Structure of the node in the sGetPMElementByPath, SetFMParameterValue and
        /// GetFMParameterValue procedures. Indicates that its a model element
        /// </summary>
        private const string _PMPathModelElement = "MDL";
        /// <summary>
        /// Structure of the node in the sGetPMElementByPath, SetFMParameterValue and
        /// GetFMParameterValue procedures. Indicates that its a configuration
        /// </summary>
        private const string _PMPathConfigurationElement = "CFG";
        /// <summary>
        /// Structure of the node in the sGetPMElementByPath, SetFMParameterValue and
        /// GetFMParameterValue procedures. Indicates that its a parameter
        /// </summary>
        private const string _PMPathParameterElement = "PRM";
        /// <summary>
        /// Structure of the node in the sGetPMElementByPath, SetFMParameterValue and
        /// GetFMParameterValue procedures. Indicates that its an attribute
        /// </summary>
        private const string _PMPathAttributeElement = "ATB";

        /// <summary>
        /// Created once in the constructor; its translation table is filled on first use.
        /// </summary>
        private FunctionPathToPmPathConverter converter;

        #region Attribute status in the functions file
        /// <summary>
        /// attribute id if function Type
        /// </summary>
        private const string _PMFunctionTypeAttributeId = "RENLAVO.FM.Type";
        /// <summary>
        /// access to function type attribute in PM path format
        /// </summary>
        private const string _PMFunctionTypeAttributePmPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionTypeAttributeId;

        /// <summary>
        /// label function id. Used for message logging
        /// </summary>
        private const string _PMFunctionLabelId = "labelId";
        /// <summary>
        /// name function id. Used for message logging
        /// </summary>
        private const string _PMFunctionNameId = "nameId";
        /// <summary>
        /// help function id. Used for message logging
        /// </summary>
        private const string _PMFunctionHelpId = "helpId";
        /// <summary>
        /// has gui function id. Used for message logging
        /// </summary>
        private const string _PMFunctionHasGUIId = "hasGUI";
        /// <summary>
        /// printable function id. Used for message logging
        /// </summary>
        private const string _PMFunctionPrintableId = "printable";
        /// <summary>
        /// resizable function id. Used for message logging
        /// </summary>
        private const string _PMFunctionResizableId = "resizable";

        /// <summary>
        /// icon function id. Used for message logging
        /// </summary>
        private const string _PMFunctionIconId = "Icon";

        /// <summary>
        /// icon path function id
        /// </summary>
        private const string _PMFunctionIconPathId = "path";

        /// <summary>
        /// status function id. Used for message logging
        /// </summary>
        private const string _PMFunctionStatusId = "Status";
        /// <summary>
        /// status checked function id. Used for message logging
        /// </summary>
        private const string _PMFunctionStatusCheckedId = "checked";
        /// <summary>
        /// status enabled function id. Used for message logging
        /// </summary>
        private const string _PMFunctionStatusEnabledId = "enabled";
        /// <summary>
        /// status hidden function id. Used for message logging
        /// </summary>
        private const string _PMFunctionStatusHiddenId = "hidden";
        /// <summary>
        /// status separator function id. Used for message logging
        /// </summary>
        private const string _PMFunctionStatusSeparatorId = "separator";

        /// <summary>
        /// application id group function id. Used for message logging
        /// </summary>
        private const string _PMFunctionApplicationId = "ApplicationId";

        /// <summary>
        /// applicationId function id
        /// </summary>
        private const string _PMFunctionApplicationIdId = "applicationId";
        #endregion

        #endregion
        #endregion
        #endregion

        #region string buffer constants

        /// <summary>
        /// functions list buffer initial size
        /// </summary>
        private const int _FunctionsListStringMinimumCapacity = 512;

        /// <summary>
        /// xml attribute format : attributeName="attributeValue"
        /// </summary>
        private const string _XmlAttributeFormat = " {0}=\"{1}\"";
        #endregion

        #region services constants

        #region GetFunctionsService service

        /// <summary>
        /// return id : GetFunctionsServiceId.
        /// Arguments are the XML function list.
        /// This service will be called only once, by the toolbars xml file.
        /// After that it will never be called.
        /// Return a boolean
        /// </summary>
        private const string _GetFunctionServiceReturnFormat = "<GetServiceIdRet serviceId=\"{0}\"/>";
        #endregion


        #region RequestFunctionExecution service

        /// <summary>
        /// return format of the service RequestFunctionExecution
        /// Return a boolean
        /// </summary>
        private const string _RequestFunctionExecutionReturnFormat = "<InvokeFunctionRequestRet started=\"{0}\"/>";
        #endregion
        #endregion

        #region events constants

        #region FunctionFinished event
        /// <summary>
        /// id of the event FunctionFinished
        /// </summary>
        private const string _FunctionFinishedEventId = "FunctionFinished";

        /// <summary>
        /// argument format of the event FunctionFinished
        /// The dialog box properties
        /// </summary>
        private const string _FunctionFinishedArgs = "<FunctionFinishedArgs functionId=\"{0}\" success=\"{1}\"/>";
        #endregion

        #region FunctionsListChanged event
        /// <summary>
        /// id of the event FunctionsListChanged
        /// </summary>
        private const string _FunctionsListChangedEventId = "FunctionsListChanged";

        /// <summary>
        /// argument format of the event FunctionsListChanged
        /// </summary>
        private const string _FunctionsListChangedArgs = "<FunctionsListChangedArgs/>";
        #endregion
        #endregion

        #region GetFunctionsList specific constants
        /// <summary>
        /// GetFunctionsList root start argument format
        /// without attribute and value for lisibility
        /// ex : <ProvidedFunctions><Functions>...</Functions></ProvidedFunctions>
        /// </summary>
        private const string _GFLRootStartArg = "<ProvidedFunctions{0}>";

        /// <summary>
        /// GetFunctionsList root end argument format
        /// </summary>
        private const string _GFLRootEndArg = "</ProvidedFunctions>";

        /// <summary>
        /// format of the functions root group start with
        /// attributes for lisibility
        /// ex for root group : <Functions label="" name="" help="">...</Functions>
        /// </summary>
        private const string _GFLRootFunctionsGroupStartArg = "<Functions{0}{1}{2}>";
        /// <summary>
        /// format of the functions root group end
        /// </summary>
        private const string _GFLRootFunctionsGroupEndArg = "</Functions>";

        #region DialogBox specific constants
        /// <summary>
        /// Used as the full path of dialog box functions in place of an MDL#...|CFG#... parameter
        /// manager path.
        /// </summary>
        private const string DialogBoxFunctionTag = "AutoGenerateDialogBoxFunction";
        #endregion
        #endregion


        /// <summary>
        /// The block of code corresponding to a function separator in the island menu
        /// </summary>
        private const string _FunctionSeparator = "<Function label=\"\" name=\"\" help=\"\" functionId=\"{separatorId}\"><Status checked=\"false\" enabled=\"false\" hidden=\"false\" separator=\"true\"/></Function>";
        /// <summary>
        /// Button separator id
        /// </summary>
        private const string _SeparatorId = "{separatorId}";


        /// <summary>
        /// For cache File Dialog Box Settings
        /// </summary>
        public PrivateDialogBorderStyleInfo DialogBorderStyleInfo { get; set; }

        #region static definitions for finding the function type attribute and its value
        #region error messages
        /// <summary>
        /// error message : model id not valid
        /// </summary>
        private const string _ErrorMessageModelIdNotValid = " : model id not valid";
        /// <summary>
        /// error message : model not valid
        /// </summary>
        private const string _ErrorMessageModelNotValid = " : model not valid";
        /// <summary>
        /// error message : function type attribute not found
        /// </summary>
        private const string _ErrorMessageCanNotFindFunctionTypeAttribute = " : can not find the function type attribute in the function configuration";
        /// <summary>
        /// error message : bad function type
        /// </summary>
        private const string _ErrorMessageBadFunctionType = " : bad function type in the function configuration";
        /// <summary>
        /// error message : multi root configurations model
        /// </summary>
        private const string _ErrorMessageCanNotManageMultiRootConfigurationsModel = " : can not manage multi root configurations model";
        /// <summary>
        /// error message : multi root functions model
        /// </summary>
        private const string _ErrorMessageCanNotManageMultiRootFunctionsModel = " : can not manage multi root functions model";
        #endregion

        #region definitions
        /// <summary>
        /// Number of function DTM id wich means that there is no id
        /// </summary>
        private const int _FunctionDTMIdInvalid = -1;
        #endregion
        #endregion

        /// <summary>
        /// Indicates that all functions state is disable
        /// Using in mdpc mode only (reason of the disable)
        /// </summary>
        public bool AreAllFunctionsDisable;

        /// <summary>
        /// Xml file with dialog box functions inside
        /// </summary>
        private const string IN_EMBBEDDED_WINDOW_ROOT_NODE = "OpenScreenInEmbbeddedWindowArgs";

        /// <summary>
        /// Xml file with dialog box functions inside
        /// </summary>
        private const string IN_MODAL_DIALOGBOX_ROOT_NODE = "OpenScreenInModalWindowArgs";

        /// <summary>
        /// In ID of the function to launch
        /// </summary>
        private const string IN_FUNCTION_ID = "functionId";

        /// <summary>
        /// Operation Phase
        /// </summary>
        private const string IN_OPERATION_PHASE_ATT = "operationPhase";

        /// <summary>
        /// Xml file with modal dialog box functions and file dialog box functions inside
        /// </summary>
        private const string OUT_MODAL_DIALOG_BOX_ROOT_NODE = "OpenScreenInModalWindowRet";
        /// <summary>
        /// Xml file with embbedded window dialog box functions inside
        /// </summary>
        private const string OUT_EMBBEDDED_WINDOW_ROOT_NODE = "OpenScreenInEmbbeddedWindowRet";

        /// <summary>
        /// Success result attribute
        /// </summary>
        private const string SUCCESS_RESULT_ATT = "success";


        /// <summary>
        /// fonction dialog box identifier
        /// </summary>
        private const string FUNCTION_DIALOG_BOX_IDENTIFIER = "DialogBoxFunction_";
        /// <summary>
        /// Service dialog box identifier
        /// </summary>
        private const string SERVICE_DIALOG_BOX_IDENTIFIER = "DialogBoxService";

        private const string TOOLBAR_PANEL_ID = "DeviceView.ToolBarsPanel";
        private const string KERNEL_MODEL_ID = "SystemFunctions";


        /// <summary>
        /// GFLStandardAttribute reads this flag while building a list and forces enabled to false
        /// when it is set.
        /// </summary>
        private bool isInSuspendedFunctionsMode;

        /// <summary>
        /// true until the functions list has been asked once
        /// </summary>
        private bool firstCallOfGetFunctionsList = true;
        #endregion

        #region invoke delegates

        private delegate MsgBt InvokeDisplayMessageDialogBox(MsgConf settings, List<string> textLinesList);
        #endregion

        #region Initialization

        //======================================================================
        // FunctionsManager constructor
        //======================================================================
        /// <summary>
        /// constructor
        /// </summary>
        public FunctionsManager(IArchitectureElement myPortOwner)
            : base(myPortOwner)
        {
            // Built here so the path conversions are available before Initialize runs.
            converter = new FunctionPathToPmPathConverter();
        }

        //======================================================================
        // InitializationDatas structure
        //======================================================================
        /// <summary>
        /// Initialization data structure
        /// </summary>
        public struct InitializationDatas
        {
            /// <summary>
            /// access to the kernel
            /// </summary>
            public IKernel kernel;

            /// <summary>
            /// Brick ID
            /// </summary>
            public string brickFullId;

            /// <summary>
            /// access to parameter manager
            /// </summary>
            public ParametersManager.Architecture.IParametersManagerPort parametersManager;

            /// <summary>
            /// access to dependencies engine
            /// </summary>
            public DependenciesEngine.IDependenciesEngine dependenciesEngine;

            /// <summary>
            /// access to GUI manager
            /// </summary>
            public GUIManager.Architecture.IGUIManagerPort guiManager;

            /// <summary>
            /// id of the model used by the functions manager
            /// </summary>
            public string functionsManagerDatasModelId;

            /// <summary>
            /// the user profile attribute path
            /// </summary>
            public string userProfileAttributePath;


            /// <summary>
            /// the operation phase attribute path
            /// </summary>
            public string operationPhaseAttributePath;

            /// <summary>
            /// Service manager
            /// </summary>
            public IServicesManager servicesManager;
        }

        //======================================================================
        // Initialize
        //======================================================================
        /// <summary>
        /// Initialize. Add a parameter to the parameter manager
        /// </summary>
        /// <param name="myInitialisationDatas">boot parameter</param>
        public void Initialize(InitializationDatas myInitialisationDatas)
        {
            //save the context
            kernel = myInitialisationDatas.kernel;
            brickFullId = myInitialisationDatas.brickFullId;
            parametersManager = myInitialisationDatas.parametersManager;
            dependenciesEngine = myInitialisationDatas.dependenciesEngine;
            guiManager = myInitialisationDatas.guiManager;
            servicesManager = myInitialisationDatas.servicesManager;
            functionsManagerDatasModelId = myInitialisationDatas.functionsManagerDatasModelId;

            //get user profile attribute
            userProfileAttribute = (ParametersManager.Valorizations.Attributes.IAttribute)parametersManager.GetElement(myInitialisationDatas.userProfileAttributePath);

            //get operation phase attribute
            operationPhaseAttribute = (ParametersManager.Valorizations.Attributes.IAttribute)parametersManager.GetElement(myInitialisationDatas.operationPhaseAttributePath);

            // The handler must exist before the model loop below. InitializeFunctionsModel
            // subscribes it to the state attributes of every configuration it visits. Subscribing
            // while the field is still null adds nothing, so later state changes would never raise
            // FunctionsListChanged for those models.
            attributeValueChangedHandler = new ParametersManager.Valorizations.Attributes.IAttributeValueChangedHandler(NotifyAttributeValueChanged);

            //look for models previously loaded
            IList<ParametersManager.Valorizations.Model.IModel> models = parametersManager.GetModels();
            int count = models.Count;
            for (int i = 0; i < count; i++)
            {
                // Models loaded before this initialization get their function collections built
                // now. The functions manager's own data model is skipped.
                if (!models[i].Id.Equals(functionsManagerDatasModelId))
                {
                    InitializeFunctionsModel(models[i].Id);
                }
            }
        }
        #endregion

        #region ILoadFunctionsManager interface Implementation

        /// <summary>
        /// Loads the definition of the functions files.
        /// Should be called after the functions manager has been initialized
        /// </summary>
        /// <param name="modelId">the id of the model. Can be null if model already loaded</param>
        /// <param name="functionsFilePath">the absolute path of the functions file. Can be null if model already loaded</param>
        /// <param name="dependenciesFilePath">the absolute path of the dependencies file. Can be null if not needed</param>
        /// <returns>the id of the model</returns>
        public string LoadFunctionsModelFile(string modelId, string functionsFilePath, string dependenciesFilePath)
        {
            string result;

            // The same lock is held by GetFunctionsList, so a list is never generated from a
            // half-loaded model.
            lock (lockerFunctionsLoading)
            {
                result = modelId;
                IList<string> fileNameList = new List<string>();

                // With no file path, an empty list is passed and only the collections and
                // dependencies of an already loaded model are handled.
                if (!String.IsNullOrEmpty(functionsFilePath))
                {
                    fileNameList.Add(functionsFilePath);
                }
                //load the model (does nothing if already there)
                parametersManager.LoadModelsFromFiles(fileNameList, null);

                //load dependencies file
                if (dependenciesFilePath != null)
                {
                    // The dependencies file is loaded only when the path is not null; an empty
                    // string is still passed on.
                    dependenciesEngine.LoadDependenciesFile(dependenciesFilePath, true);
                }

                //initialize the functions collections
                InitializeFunctionsModel(modelId);
                //notify functions list change
                NotifyFunctionsListChange();
            }
            return result;
        }

        /// <summary>
        /// Loads the definition of the functions buffers.
        /// Uses the module id
        /// Warning : For backward compatibility only. Use now the LoadFunctionsModelFile overwrite method
        /// Should be called after the functions manager has been initialized
        /// </summary>
        /// <param name="modelId">the id of the model</param>
        /// <param name="functionsModelBuffer">the content of the functions models file. Can be null if model already loaded</param>
        /// <param name="dependenciesBuffer">the content of the dependencies file. Can be null if not needed</param>
        /// <returns>the id of the model</returns>
        public string LoadFunctionsModelBuffer(string modelId, string functionsModelBuffer, string dependenciesBuffer)
        {
            string result;

            lock (lockerFunctionsLoading)
            {
                result = modelId;
                //load the model (does nothing if already there)
                if (!String.IsNullOrEmpty(functionsModelBuffer))
                {
                    parametersManager.LoadModelFromResource(functionsModelBuffer);
                }
                // Unlike the file overload, the dependencies buffer is always passed on, even when
                // null.
                dependenciesEngine.LoadDependencies(dependenciesBuffer, true);

                //initialize the functions collections
                InitializeFunctionsModel(modelId);
                //notify functions list change
                NotifyFunctionsListChange();
            }

            return result;
        }

        /// <summary>
        /// Loads the definition of the functions buffers.
        /// Uses the module name
        /// Should be called after the functions manager has been initialized
        /// </summary>
        /// <param name="modelId">the id of the model</param>
        /// <param name="moduleId">the name of the module</param>
        /// <param name="functionsModelFilePath">path of the functions model file. Can be null if model already loaded</param>
        /// <param name="dependenciesFilePath">path of the dependencies file. Can be null if not needed</param>
        /// <returns>the id of the model</returns>
        public string LoadFunctionsModelBuffer(string modelId, string moduleId, string functionsModelFilePath, string dependenciesFilePath)
        {
            string result;

            lock (lockerFunctionsLoading)
            {
                result = modelId;
                // The model resource is loaded only when a path is given; the dependencies are
                // always passed on.
                if (!String.IsNullOrEmpty(functionsModelFilePath))
                {
                    //load the model (does nothing if already there)
                    parametersManager.LoadModelFromResource(moduleId, functionsModelFilePath);
                }
                //load dependencies file (does nothing if no dependencies)
                dependenciesEngine.LoadDependencies(moduleId, dependenciesFilePath, true);
                //initialize the functions collections
                InitializeFunctionsModel(modelId);
                //notify functions list change
                NotifyFunctionsListChange();
            }

            return result;

        }

        /// <summary>
        /// Unloads  the definition of the functions buffers.
        /// </summary>
        /// <param name="modelId">the id of the model</param>
        public void UnloadFunctionsModel(string modelId)
        {
            // An unknown model id does nothing. Groups exist only in the model map, which is why
            // the function-only collections are cleaned for entries with IsFunction set.
            if (functionsModels.ContainsKey(modelId))
            {
                //unload the functions and its services id of the model
                foreach (FunctionDatas functionDatas in functionsModels[modelId].Values)
                {
                    if (functionDatas.IsFunction)
                    {
                        //remove from the functions collection
                        functionsDTMIds.Remove(functionDatas.DTMId);
                        functionsIds.Remove(functionDatas.FunctionModelId);

                        // Dialog box functions registered to this model are in the same map, so
                        // their service links are removed here too.
                        string serviceId = functionDatas.ServiceId;
                        if (!String.IsNullOrEmpty(serviceId))
                        {
                            functionsServiceIds.Remove(serviceId);
                        }
                    }
                }
                // The model entry is removed only after the loop, because the loop enumerates it;
                // removing it earlier would leave the other collections holding stale functions.
                functionsModels.Remove(modelId);
                // The parameter manager model is unloaded last, once nothing here refers to its
                // functions.
                parametersManager.UnloadModel(modelId);
                //notify functions list change
                NotifyFunctionsListChange();
            }
        }
        #endregion

        #region RENLAVO.FM.Architecture.IFunctionsProvider implementation

        /// <summary>
        /// Set the user profile attribute from its string
        /// </summary>
        /// <param name="userProfile">the user profile name</param>
        public void SetUserProfile(string userProfile)
        {
            // The change is made with this instance as sender.
            userProfileAttribute.ChangeFromString(this, userProfile);
        }

        /// <summary>
        /// Set the operation phase attribute from its string
        /// </summary>
        /// <param name="operationPhase">the operation phase status</param>
        private void SetOperationPhase(string operationPhase)
        {
            // Stored before the list is built or a service starts, so the screens opened
            // afterwards read the current phase.
            operationPhaseAttribute.ChangeFromString(this, operationPhase);
        }

        /// <summary>
        /// Register the service linked to a function
        /// </summary>
        /// <param name="modelId">the model id</param>
        /// <param name="functionModelId">the function model id</param>
        /// <param name="serviceId">the service id</param>
        public void RegisterFunctionService(string modelId, string functionModelId, string serviceId)
        {
            if (SetFunctionService(modelId, functionModelId, serviceId))
            {
                NotifyFunctionsListChange();
            }
        }

        /// <summary>
        /// forget a service
        /// </summary>
        /// <param name="modelId">the model id</param>
        /// <param name="functionModelId">the function model id</param>
        public void UnregisterFunctionService(string modelId, string functionModelId)
        {
            ResetFunctionService(modelId, functionModelId);
            NotifyFunctionsListChange();
        }

        /// <summary>
        /// Register the service linked to a function
        /// </summary>
        /// <param name="modelId">the model id</param>
        /// <param name="functionModelId">the function model id</param>
        /// <param name="serviceId">the service id</param>
        private bool SetFunctionService(string modelId, string functionModelId, string serviceId)
        {
            bool result = false;

            FunctionDatas functionDatas = GetFunctionDatas(modelId, functionModelId);
            if (functionDatas != null)
            {
                //update only once
                if (functionDatas.IsFunction && !functionsServiceIds.ContainsKey(serviceId))
                {
                    //save the service id
                    functionDatas.ServiceId = serviceId;
                    functionsServiceIds.Add(serviceId, functionDatas);
                }

                // Returns true whenever the function exists, even when nothing was updated, so
                // RegisterFunctionService still notifies. It returns false only for an unknown
                // model or function.
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Unregister the service linked to a function
        /// </summary>
        /// <param name="modelId">the model id</param>
        /// <param name="functionModelId">the function model id</param>
        private void ResetFunctionService(string modelId, string functionModelId)
        {
            FunctionDatas functionDatas = GetFunctionDatas(modelId, functionModelId);
            if (functionDatas != null)
            {
                if (functionDatas.IsFunction && !String.IsNullOrEmpty(functionDatas.ServiceId))
                {
                    functionsServiceIds.Remove(functionDatas.ServiceId);
                    // The id is cleared to empty rather than null; every check on it uses
                    // IsNullOrEmpty.
                    functionDatas.ServiceId = string.Empty;
                }
            }
        }

        /// <summary>
        /// Get the service id linked to a function
        /// </summary>
        /// <param name="functionDtmId">the DTM function id</param>
        /// <returns>the result to return by the service</returns>
        public string GetFunctionService(int functionDtmId)
        {
            // The DTM id must be registered; an unknown id makes the indexer throw
            // KeyNotFoundException.
            string serviceId = functionsDTMIds[functionDtmId].ServiceId;

            if (String.IsNullOrEmpty(serviceId))
            {
                serviceId = string.Empty;
            }

            // Example for a function without a service: <GetServiceIdRet serviceId=""/>.
            return string.Format(CultureInfo.InvariantCulture, _GetFunctionServiceReturnFormat, serviceId);
        }

        /// <summary>
        /// Enable the functions notifations
        /// </summary>
        /// <param name="enabled">if true put notifications on else put 
        /// notifications off</param>
        public void EnableNotifications(bool enabled)
        {
            notificationsAreExternallyAllowed = enabled;
            if (notificationsAreExternallyAllowed)
            {
                // Re-enabling sends a change that was recorded while notifications were off.
                NotifyPendingFunctionsListChange();
            }
        }

        /// <summary>
        /// Suspends the management of the functions
        /// </summary>
        public void SuspendAllFunctions()
        {
            //desactivate functions notification while suspended
            EnableNotifications(false);

            // The flag only affects later list builds, where it forces enabled to false. Setting
            // it raises nothing by itself; re-enabling below flushes only a change that was
            // already pending.
            isInSuspendedFunctionsMode = true;

            //activate functions notification. Will wait until restored to really notify
            EnableNotifications(true);
        }

        /// <summary>
        /// Restores the management of the functions
        /// </summary>
        public void RestoreAllFunctions()
        {
            //desactivate functions notification while activated
            EnableNotifications(false);

            isInSuspendedFunctionsMode = false;

            //activate functions notification. Will wait until restored to really notify
            EnableNotifications(true);

            // Sent unconditionally so that the GUI rebuilds the list with the real enabled states
            // again.
            NotifyFunctionsListChange();
        }

        /// <summary>
        /// Prohibit all functions
        /// </summary>
        public void ProhibitAllFunctions()
        {
            // GFLStandardAttribute reads this flag and writes enabled="false" for every function
            // in the next list. The stored attributes are not changed.
            AreAllFunctionsDisable = true;
            NotifyFunctionsListChange();
        }

        /// <summary>
        /// Disable all functions
        /// </summary>
        public void DisableAllFunctions()
        {
            ArrayList functionsNames = new ArrayList();
            foreach (KeyValuePair<string, FunctionsManager.FunctionDatas> function in functionsIds)
            {
                // The keys are copied first because DisableFunctions changes attributes and raises
                // notifications while walking the names.
                functionsNames.Add(function.Key);
            }

            // DisableFunctions resolves each id through GetFunctionByName, so an id present in
            // several models affects only the one found last.
            DisableFunctions(functionsNames.ToArray(typeof(string)) as string[]);
        }
        #endregion

        #region generic functions list management

        #region function : _FormatXmlAttribute

        /// <summary>
        /// format an XML attribute : name="value".
        /// The attribute will not be added if its value is empty nor null
        /// </summary>
        /// <param name="attributeName">the attribute name</param>
        /// <param name="attributeValue">the attribute value</param>
        /// <returns>the attribute in string or string.empty</returns>
        private static string _FormatXmlAttribute(string attributeName, string attributeValue)
        {
            // When not required, the attribute is dropped if its value is null or empty.
            return _FormatXmlAttribute(attributeName, attributeValue, false);
        }

        /// <summary>
        /// format an XML attribute : name="value"
        /// </summary>
        /// <param name="attributeName">the attribute name</param>
        /// <param name="attributeValue">the attribute value</param>
        /// <param name="isRequired">indicates if the attribute is required. 
        /// If required, ever added even if its value is void.
        /// If not required, will no be added if its value is empty nor null</param>
        /// <returns>the attribute in string</returns>
        private static string _FormatXmlAttribute(string attributeName, string attributeValue, bool isRequired)
        {
            string result;

            // Example: ("label", "Cut") gives ` label="Cut"` with its leading space. ("label", "")
            // gives "" unless required, in which case it gives ` label=""`. The value is inserted
            // as given.
            if (!String.IsNullOrEmpty(attributeValue) || isRequired)
            {
                result = string.Format(CultureInfo.InvariantCulture, _XmlAttributeFormat, attributeName, attributeValue);
            }
            else
            {
                result = string.Empty;
            }

            return result;
        }
        #endregion

        #region GFL specific base class implementation

        #region class GFLData
        /// <summary>
        /// GFL data class
        /// </summary>
        private abstract class GFLData
        {
            #region context
            /// <summary>
            /// GFL data context
            /// </summary>
            public abstract class Context
            {
                /// <summary>
                /// Get the DTM id from the function DTM id
                /// </summary>
                /// <param name="functionModelId">the function id</param>
                /// <returns>the id</returns>
                public abstract int GetFunctionDTMId(string functionModelId);
            }
            #endregion

            #region Members

            /// <summary>
            /// The same context is passed to every generator of one model's tree.
            /// </summary>
            private readonly GFLData.Context myContext;

            /// <summary>
            /// access to parameter manager elements
            /// indicates that empty : no datas available during Parse
            /// </summary>
            private ParametersManager.Valorizations.IElement pMElement;

            /// <summary>
            /// xml name of the element
            /// </summary>
            private string xmlName;

            /// <summary>
            /// Definitions to load the element or not
            /// Name of the valid Element : Null if unused
            /// </summary>
            private string validatorPMElementName;
            /// <summary>
            /// Path to the element valid sub attribute to indicate that this element must be managed : Null if unused
            /// </summary>
            private string validatorPMSubElementPath;
            /// <summary>
            /// Value of the valid sub attribute, in combination with validatorPMSubElementPath, to indicate that this element must be managed : Null if unused
            /// </summary>
            private string validatorPMSubElementValue;
            #endregion

            #region Accessors
            /// <summary>
            /// xml name. Property definition.
            /// </summary>
            protected string XmlName
            {
                get
                {
                    return xmlName;
                }
                set
                {
                    xmlName = value;
                }
            }

            /// <summary>
            /// PMElement. Property definition.
            /// </summary>
            public ParametersManager.Valorizations.IElement PMElement
            {
                get
                {
                    return pMElement;
                }
                set
                {
                    pMElement = value;
                }
            }

            /// <summary>
            /// ValidatorPMElementName. Property definition.
            /// </summary>
            public string ValidatorPMElementName
            {
                get
                {
                    return validatorPMElementName;
                }
                set
                {
                    validatorPMElementName = value;
                }
            }
            /// <summary>
            /// ValidatorPMSubElementPath. Property definition.
            /// </summary>
            public string ValidatorPMSubElementPath
            {
                get
                {
                    return validatorPMSubElementPath;
                }
                set
                {
                    validatorPMSubElementPath = value;
                }
            }
            /// <summary>
            /// ValidatorPMSubElementValue. Property definition.
            /// </summary>
            public string ValidatorPMSubElementValue
            {
                get
                {
                    return validatorPMSubElementValue;
                }
                set
                {
                    validatorPMSubElementValue = value;
                }
            }
            /// <summary>
            /// ElementXml. Property definition.
            /// </summary>
            protected StringBuilder ElementXml
            {
                get
                {
                    return elementXml;
                }
                set
                {
                    elementXml = value;
                }
            }
            #endregion

            #region EmptyDatas property

            /// <summary>
            /// Starts empty; only an attribute or child that actually produced text clears it.
            /// </summary>
            private bool isEmpty = true;

            /// <summary>
            /// isEmpty. Property definition.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return isEmpty;
                }
            }

            /// <summary>
            /// SetEmpty
            /// </summary>
            /// <param name="empty">the value</param>
            protected void SetEmpty(bool empty)
            {
                isEmpty = empty;
            }
            #endregion

            #region Element xml

            /// <summary>
            /// One buffer per generator, reused for every configuration that generator handles.
            /// </summary>
            private StringBuilder elementXml = new StringBuilder(_FunctionsListStringMinimumCapacity);
            #endregion

            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLData(GFLData.Context context)
            {
                myContext = context;
            }

            /// <summary>
            /// MyContext. Property definition.
            /// </summary>
            public Context MyContext
            {
                get
                {
                    return myContext;
                }
            }

            #region operations of the class GFLData
            /// <summary>
            /// Clear elementXml
            /// </summary>
            protected void ClearElementXml()
            {
                // Lenght = 0 : very efficient to clear elementXml, no memory realloc.
                elementXml.Length = 0;
            }

            /// <summary>
            /// Fill the element xml with subs elements
            /// </summary>
            /// <returns>the xml of the element after filling it</returns>
            protected abstract string FillElementXml();


            /// <summary>
            /// return true if the PM element is the one to manage
            /// Check the name and the valid sub element propeties
            /// </summary>
            /// <returns>true or false</returns>
            protected virtual bool CanManage()
            {
                bool result = false;

                // Rules: with no element, nothing is managed. A null name validator accepts any
                // id, and a null sub path accepts any element. A sub path whose child is missing
                // rejects the element. A null expected value means presence alone is enough;
                // otherwise the child's text must equal it exactly. For example, the Function
                // generator requires ATB#RENLAVO.FM.Type to equal "Function".
                if (pMElement != null)
                {
                    bool resultName = false;
                    bool resultValide = false;

                    if (validatorPMElementName != null)
                    {
                        resultName = validatorPMElementName.Equals(pMElement.Id);
                    }
                    else
                    {
                        //must be always true, and only the subelement path/value must be checked
                        resultName = true;
                    }

                    if (validatorPMSubElementPath != null)
                    {
                        ParametersManager.Valorizations.IElement subElement = pMElement.GetChild(validatorPMSubElementPath);

                        if (subElement != null)
                        {
                            if (validatorPMSubElementValue != null)
                            {
                                // The child at the validator path must be an attribute, otherwise
                                // the cast throws InvalidCastException.
                                string subElementValue = ((ParametersManager.Valorizations.Attributes.IAttribute)subElement).AsString();
                                resultValide = validatorPMSubElementValue.Equals(subElementValue);
                            }
                            else
                            {
                                resultValide = true;
                            }
                        }
                    }
                    else
                    {
                        resultValide = true;
                    }
                    result = resultName && resultValide;
                }
                return result;
            }
            #endregion
            /// <summary>
            /// Returns the xml of the element
            /// </summary>
            /// <returns>the xml of the element</returns>
            public virtual string GetElementXml()
            {
                string result = null;

                // Generators are reused for every configuration of the same kind. The flag is
                // reset before each run. Without the reset, an element that matches nothing could
                // still report itself as non-empty because of the previous configuration.
                SetEmpty(true);

                if (CanManage())
                {
                    // The buffer still holds the XML of the previous configuration handled by this
                    // same generator, so it is cleared before being filled again.
                    ClearElementXml();

                    FillElementXml();
                    // A null return means this generator does not apply to the element;
                    // GFLSubFunctions relies on that to pick a generator. A non-null return with
                    // IsEmpty still true means the generator applies but had nothing to write.
                    result = ElementXml.ToString();
                }
                return result;
            }

        }
        #endregion

        #region class GFLAttribute

        /// <summary>
        /// GFL Attribute class
        /// </summary>
        private abstract class GFLAttribute : GFLData
        {
            #region static definitions
            /// <summary>
            /// Attribute value xml start
            /// </summary>
            public const string _AttributeValueXmlStart = "=\"";
            /// <summary>
            /// Attribute value xml end
            /// </summary>
            protected const string _AttributeValueXmlEnd = "\"";
            #endregion

            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLAttribute(GFLData.Context context)
                : base(context)
            {
            }
        }
        #endregion

        #region class GFLStandardAttribute
        /// <summary>
        /// GFL Standard Attribute class
        /// </summary>
        private class GFLStandardAttribute : GFLAttribute
        {

            #region Members
            /// <summary>
            /// attribute position in the parameter managers. Can be null if not directly in the element
            /// </summary>
            public readonly string pMPath;

            private FunctionsManager funcManager;
            #endregion

            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="functionsManager">the functionsManager owner</param>
            /// <param name="context">the context</param>
            /// <param name="myXmlName">the xml name off this subelement</param>
            /// <param name="myPMPath">the parameter manager subelement path</param>
            public GFLStandardAttribute(FunctionsManager functionsManager, GFLData.Context context, string myXmlName, string myPMPath)
                : base(context)
            {
                funcManager = functionsManager;
                XmlName = myXmlName;
                pMPath = myPMPath;
                // The attribute's own path doubles as its validator. When the attribute is
                // missing, CanManage fails and the attribute is left out of the tag entirely,
                // rather than written with an empty value.
                ValidatorPMSubElementPath = myPMPath;
            }

            /// <summary>
            /// Fill the element xml with datas
            /// </summary>
            /// <returns>the xml of the element after filling it</returns>
            protected override string FillElementXml()
            {
                ParametersManager.Valorizations.Attributes.IAttribute attribute = (ParametersManager.Valorizations.Attributes.IAttribute)PMElement.GetChild(pMPath);

                //if found, add it to the datas
                if (attribute != null)
                {
                    string value = attribute.AsString();

                    if (attribute is ParametersManager.Valorizations.Attributes.BooleanAttribute)
                    {
                        // Boolean values are lower-cased, so a value read as "True" is written as
                        // enabled="true". This matches the literal "true" and "false" values
                        // written for separators and dialog box entries.
                        value = value.ToLower();

                        // Functions manager is not notified when DisableAllFunctions function is called or
                        // when SuspendAllFunctions is called. So we don't know if a function is disable.
                        //  Force here a getter to be sure to "get" the right state and  notify the 
                        // plugins.
                        if (XmlName == _XmlFunctionStatusEnabledName)
                        {
                            if (funcManager.AreAllFunctionsDisable || funcManager.isInSuspendedFunctionsMode)
                            {
                                // Only the generated text changes. The stored attribute keeps its
                                // value, so clearing both flags and rebuilding the list brings
                                // back the real enabled state.
                                value = "false";
                            }
                        }
                    }
                    // The value passes through SecurityElement.Escape, which turns &, <, >, " and
                    // ' into entities: a label A & B becomes label="A &amp; B". The attribute name
                    // is not escaped and must already be a valid XML name.
                    ElementXml.Append(XmlName + _AttributeValueXmlStart + System.Security.SecurityElement.Escape(value) + _AttributeValueXmlEnd);
                    SetEmpty(false);
                }
                return ElementXml.ToString();
            }
        }
        #endregion

        #region class GFLDTMIdAttribute
        /// <summary>
        /// GFLDTMId Attribute class
        /// </summary>
        private class GFLDTMIdAttribute : GFLAttribute
        {
            #region static definitions
            /// <summary>
            /// xml name
            /// </summary>
            public const string _MyXmlName = _XmlFunctionFunctionIdName;
            #endregion

            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLDTMIdAttribute(GFLData.Context context)
                : base(context)
            {
                XmlName = _MyXmlName;
            }

            /// <summary>
            /// Fill the element xml with datas
            /// </summary>
            /// <returns>the xml of the element after filling it</returns>
            protected override string FillElementXml()
            {
                string functionModelId = PMElement.Id;
                int id = MyContext.GetFunctionDTMId(functionModelId);
                // Example: functionId="4". This attribute sets no validator, so CanManage passes
                // whenever an element is set. Every Function and StandardFunction tag therefore
                // carries a functionId, and the lookup throws if the configuration was never
                // registered.
                ElementXml.Append(XmlName + _AttributeValueXmlStart + id + _AttributeValueXmlEnd);
                SetEmpty(false);

                return ElementXml.ToString();
            }
        }
        #endregion

        #region class GFLElement
        /// <summary>
        /// GFL element class
        /// </summary>
        private class GFLElement : GFLData
        {
            #region Static definitions
            /// <summary>
            /// Element xml end start without the element name
            /// ex : </StatusBar>, force indentation with aretes
            /// </summary>
            public const string _ElementXmlEndStart = "</";

            /// <summary>
            /// Element xml end end
            /// </summary>
            public const string _ElementXmlEndEnd = ">";

            /// <summary>
            /// Element xml start start without the element name and attributes
            /// ex : <StatusBar, force indentation with aretes
            /// </summary>
            public const string _ElementXmlStartStart = "<";
            /// <summary>
            /// Element xml start end
            /// ex : /> for xml, not empty
            /// </summary>
            public const string _ElementXmlStartEnd = "/>";
            #endregion

            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLElement(GFLData.Context context)
                : base(context)
            {
            }

            #region Sub elements management
            #region SubElementProvider, StaticSubElementProvider<subElementType> and DynamicSubElementProvider<subElementType>
            /// <summary>
            /// SubElementProvider
            /// </summary>
            protected abstract class SubElementProvider
            {
                /// <summary>
                /// Get the subelement
                /// </summary>
                /// <returns>the subelement</returns>
                public abstract GFLElement Get();

                /// <summary>
                /// Release the subelement
                /// </summary>
                public abstract void Release();
            }

            /// <summary>
            /// StaticSubElementProvider
            /// One unique element owned directly
            /// </summary>
            protected class StaticSubElementProvider<subElementType> : SubElementProvider
                where subElementType : GFLElement
            {
                /// <summary>
                /// the constructor delegate : make the match between the implementing class,
                /// argument needs and the constructor registration
                /// </summary>
                /// <typeparam name="T1"></typeparam>
                /// <returns></returns>
                public delegate T1 ConstructorDelegate<T1>();

                /// <summary>
                /// the owned sub element
                /// </summary>
                private readonly subElementType subElement;

                /// <summary>
                /// constructor. Use the delegates
                /// </summary>
                /// <param name="constructor">the sub element constructor</param>
                public StaticSubElementProvider(ConstructorDelegate<subElementType> constructor)
                {
                    // Built at once when the provider is created, so a parent constructor builds
                    // its whole non-recursive generator tree immediately.
                    subElement = constructor();
                }

                /// <summary>
                /// Get the object xml
                /// </summary>
                /// <returns>the object xml</returns>
                public override GFLElement Get()
                {
                    return this.subElement;
                }

                /// <summary>
                /// Release the object xml
                /// </summary>
                public override void Release()
                {
                    //DoNothing
                }
            }
            /// <summary>
            /// DynamicSubElementProvider
            /// Creates the subelement the first time someone wants to get it
            /// </summary>
            protected class DynamicSubElementProvider<subElementType> : SubElementProvider
                where subElementType : GFLElement
            {
                /// <summary>
                /// the constructor delegate : make the match between the implementing class,
                /// argument needs and the constructor registration
                /// </summary>
                /// <typeparam name="T1"></typeparam>
                /// <returns></returns>
                public delegate T1 ConstructorDelegate<T1>();

                /// <summary>
                /// the sub element constructor
                /// </summary>
                private ConstructorDelegate<subElementType> constructor;

                /// <summary>
                /// the sub element, created on first use
                /// </summary>
                private subElementType subElement;

                /// <summary>
                /// constructor. Use the delegates
                /// </summary>
                /// <param name="myConstructor">the sub element constructor</param>
                public DynamicSubElementProvider(ConstructorDelegate<subElementType> myConstructor)
                {
                    constructor = myConstructor;
                }

                /// <summary>
                /// Get the object xml
                /// The element is created if not yet done
                /// </summary>
                /// <returns>the object xml</returns>
                public override GFLElement Get()
                {
                    // The generator is built on the first Get and then reused. Every configuration
                    // at this nesting depth shares one instance, so callers must copy its output
                    // string before the next configuration is processed.
                    if (subElement == null)
                    {
                        subElement = constructor();
                    }

                    return this.subElement;
                }

                /// <summary>
                /// Release the object xml
                /// </summary>
                public override void Release()
                {
                    //DoNothing
                }
            }

            #endregion

            private readonly IList<GFLAttribute> attributeDescriptions = new List<GFLAttribute>();
            private readonly IList<SubElementProvider> subElementProviders = new List<SubElementProvider>();
            /// <summary>
            /// add a sub element provider
            /// </summary>
            /// <param name="subElementProvider">the sub element provider</param>
            protected void AddSubElementProvider(SubElementProvider subElementProvider)
            {
                subElementProviders.Add(subElementProvider);
            }

            /// <summary>
            /// get a sub element provider
            /// </summary>
            /// <param name="index">the index to look for</param>
            /// <returns>the sub element provider</returns>
            protected SubElementProvider GetSubElementProvider(int index)
            {
                return this.subElementProviders[index];
            }

            /// <summary>
            /// gets the numbers of subelements
            /// </summary>
            /// <returns>the number of sub elements</returns>
            protected int GetSubElementsCount()
            {
                return subElementProviders.Count;
            }
            #endregion

            /// <summary>
            /// add a sub element datas description
            /// </summary>
            /// <param name="attributeDescription">the sub element datas description</param>
            protected void AddAttributeDescription(GFLAttribute attributeDescription)
            {
                attributeDescriptions.Add(attributeDescription);
            }

            #region IGFLElement Members
            /// <summary>
            /// start the element xml content
            /// </summary>
            protected virtual void StartElementXml()
            {
                StringBuilder attribute = new StringBuilder(_FunctionsListStringMinimumCapacity);
                string subAttribute;

                //loop over the attributes and look for them in parameter manager elements
                int subElementDescriptionCount = attributeDescriptions.Count;
                for (int i = 0; i < subElementDescriptionCount; i++)
                {
                    GFLAttribute subElementDescription = attributeDescriptions[i];
                    // Each attribute description looks up its path inside the same element as its
                    // owner.
                    subElementDescription.PMElement = PMElement;
                    subAttribute = subElementDescription.GetElementXml();

                    if (!subElementDescription.IsEmpty)
                    {
                        attribute.Append(" " + subAttribute);
                        SetEmpty(false);
                    }
                }

                // The start tag always ends with ">", for example <Function label="Cut" name="cut"
                // functionId="4">. Children are appended after it, then EndElementXml closes the
                // tag or rewrites it.
                string startElement = _ElementXmlStartStart + XmlName + attribute + _ElementXmlEndEnd;

                ElementXml.Append(startElement);
            }


            /// <summary>
            /// finish the element xml content
            /// </summary>
            protected virtual void EndElementXml()
            {
                string endElement;

                // IsEmpty was cleared either by an attribute in StartElementXml or by a child in
                // FillElementXml, so the start tag has to be closed.
                if (!IsEmpty)
                {
                    endElement = _ElementXmlEndStart + XmlName + _ElementXmlEndEnd;

                    ElementXml.Append(endElement);
                }
                else
                {
                    //empty : sets back the start xml value without attribute
                    //force an end element xml string
                    string startElement = _ElementXmlStartStart + XmlName + _ElementXmlStartEnd;

                    // Neither an attribute nor a child produced anything, so the start tag written
                    // by StartElementXml is discarded. It is replaced by a self-closing tag, for
                    // example "<Status/>". Parents already skip children whose IsEmpty is true.
                    ElementXml = new StringBuilder(startElement);
                }
            }
            /// <summary>
            /// Fill the element xml with subs elements
            /// </summary>
            /// <returns>the xml of the element after filling it</returns>
            protected override string FillElementXml()
            {
                //start the element xml
                StartElementXml();

                //loop over the subelements and look for them in parameter manager elements
                int subElementProvidersCount = subElementProviders.Count;
                for (int i = 0; i < subElementProvidersCount; i++)
                {
                    SubElementProvider subElementProvider = subElementProviders[i];
                    GFLElement subElementGenerator = subElementProvider.Get();
                    // Children read the same parameter manager element as their parent. Their
                    // paths, such as PRM#Status, are relative to the function configuration
                    // itself, not to a child configuration.
                    subElementGenerator.PMElement = PMElement;

                    string subElementXml = subElementGenerator.GetElementXml();

                    if (!subElementGenerator.IsEmpty)
                    {
                        ElementXml.Append(subElementXml);
                        SetEmpty(false);
                    }

                    subElementProvider.Release();
                }

                //end the element xml
                EndElementXml();

                return ElementXml.ToString();
            }
            #endregion
        }
        #endregion

        #region class GFLFunctionIcon
        /// <summary>
        /// GFL function class
        /// </summary>
        private class GFLFunctionIcon : GFLElement
        {
            #region Static definitions

            /// <summary>
            /// myXmlName
            /// </summary>
            private const string _MyXmlName = "Icon";

            /// <summary>
            /// my element pm path
            /// </summary>
            private const string _MyPMPath = _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionIconId;

            /// <summary>
            /// PathAttributeXmlName
            /// </summary>
            private const string _PathAttributeXmlName = "path";

            /// <summary>
            /// attribute element pm path
            /// </summary>
            private const string _PathAttributePMPath = _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionIconId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionIconPathId;
            #endregion


            private readonly GFLAttribute attributeIconDescription;
            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLFunctionIcon(FunctionsManager funcManager, GFLData.Context context)
                : base(context)
            {
                XmlName = _MyXmlName;
                // The Icon element is written only when the function has a PRM#Icon parameter.
                ValidatorPMSubElementPath = _MyPMPath;

                attributeIconDescription = new GFLStandardAttribute(funcManager, context, _PathAttributeXmlName, _PathAttributePMPath);
            }

            /// <summary>
            /// start the element xml content with the icon path attribute
            /// </summary>
            protected override void StartElementXml()
            {
                StringBuilder attribute = new StringBuilder(_FunctionsListStringMinimumCapacity);
                string subAttribute;

                //loop over the attributes and look for them in parameter manager elements
                attributeIconDescription.PMElement = PMElement;
                subAttribute = attributeIconDescription.GetElementXml();

                if (!attributeIconDescription.IsEmpty)
                {
                    attribute.Append(" " + subAttribute);
                    SetEmpty(false);
                }

                string startElement = _ElementXmlStartStart + XmlName + attribute + _ElementXmlEndEnd;

                //prefix the icon path with the absolute bin path
                startElement = startElement.Replace(_PathAttributeXmlName + GFLAttribute._AttributeValueXmlStart, _PathAttributeXmlName + GFLAttribute._AttributeValueXmlStart + ((FMGFLContext)MyContext).AbsoluteBinPath);

                ElementXml.Append(startElement);
            }
        }
        #endregion

        #region class GFLFunctionStatus
        /// <summary>
        /// GFL function class
        /// </summary>
        private class GFLFunctionStatus : GFLElement
        {
            #region Static definitions

            /// <summary>
            /// myXmlName
            /// </summary>
            private const string _MyXmlName = _XmlFunctionStatusName;

            /// <summary>
            /// my element pm path
            /// </summary>
            private const string _MyPMPath = _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId;

            /// <summary>
            /// attribute checked xml name
            /// </summary>
            private const string _CheckedAttributeXmlName = _XmlFunctionStatusCheckedName;

            /// <summary>
            /// attribute checked element pm path
            /// </summary>
            private const string _CheckedAttributePMPath = _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusCheckedId;


            /// <summary>
            /// attribute enabled xml name
            /// </summary>
            private const string _EnabledAttributeXmlName = _XmlFunctionStatusEnabledName;

            /// <summary>
            /// attribute enabled element pm path
            /// </summary>
            private const string _EnabledAttributePMPath = _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusEnabledId;

            /// <summary>
            /// attribute hidden xml name
            /// </summary>
            private const string _HiddenAttributeXmlName = _XmlFunctionStatusHiddenName;

            /// <summary>
            /// attribute hidden element pm path
            /// </summary>
            private const string _HiddenAttributePMPath = _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusHiddenId;

            /// <summary>
            /// attribute separator xml name
            /// </summary>
            private const string _SeparatorAttributeXmlName = _XmlFunctionStatusSeparatorName;

            /// <summary>
            /// attribute separator element pm path
            /// </summary>
            private const string _SeparatorAttributePMPath = _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionStatusId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionStatusSeparatorId;
            #endregion

            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLFunctionStatus(FunctionsManager funcManager, GFLData.Context context)
                : base(context)
            {
                XmlName = _MyXmlName;
                // The Status element is written only when PRM#Status exists. Its attributes come
                // out in this order: checked, enabled, hidden, separator.
                ValidatorPMSubElementPath = _MyPMPath;
                AddAttributeDescription(new GFLStandardAttribute(funcManager, context, _CheckedAttributeXmlName, _CheckedAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(funcManager, context, _EnabledAttributeXmlName, _EnabledAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(funcManager, context, _HiddenAttributeXmlName, _HiddenAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(funcManager, context, _SeparatorAttributeXmlName, _SeparatorAttributePMPath));
            }
        }
        #endregion

        #region class GFLFunctionApplicationId
        /// <summary>
        /// GFL Function Application Id class
        /// </summary>
        private class GFLFunctionApplicationId : GFLElement
        {
            #region Static definitions

            /// <summary>
            /// The tag name is the same text as the parameter id, "ApplicationId".
            /// </summary>
            private const string _MyXmlName = _PMFunctionApplicationId;

            /// <summary>
            /// my element pm path
            /// </summary>
            private const string _MyPMPath = _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionApplicationId;

            /// <summary>
            /// applicationId attribute path
            /// </summary>
            private const string _ApplicationIdAttributePMPath = _PMPathParameterElement + _PMPathTypeSeparator + _PMFunctionApplicationId + _PMPathNodeSeparator + _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionApplicationIdId;
            #endregion

            private const string _ApplicationIdAttributeXmlName = _PMFunctionApplicationIdId;

            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="functionManager">the functions manager</param>
            /// <param name="context">the context</param>
            public GFLFunctionApplicationId(FunctionsManager functionManager, GFLData.Context context)
                : base(context)
            {
                // Written only when PRM#ApplicationId exists, carrying its applicationId
                // attribute.
                XmlName = _MyXmlName;
                ValidatorPMSubElementPath = _MyPMPath;
                AddAttributeDescription(new GFLStandardAttribute(functionManager, context, _ApplicationIdAttributeXmlName, _ApplicationIdAttributePMPath));
            }
        }
        #endregion

        #region class GFLFunction
        /// <summary>
        /// GFL Function class
        /// </summary>
        private class GFLFunctionUser : GFLElement
        {
            #region Static definitions

            /// <summary>
            /// myXmlName
            /// </summary>
            private const string _MyXmlName = _XmlFunctionTypeUser;
            /// <summary>
            /// my Validator Path : validate the element if equals the value
            /// </summary>
            private const string _MyValidatorPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionTypeAttributeId;

            /// <summary>
            /// my Validator Value : validate the element if equals the attribute
            /// </summary>
            private const string _MyValidatorValue = _FunctionTypeUser;

            /// <summary>
            /// label xml name
            /// </summary>
            private const string _LabelAttributeXmlName = _XmlFunctionLabelName;

            /// <summary>
            /// attribute label element pm path
            /// </summary>
            private const string _LabelAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionLabelId;

            /// <summary>
            /// name xml name
            /// </summary>
            private const string _NameAttributeXmlName = _XmlFunctionNameName;

            /// <summary>
            /// attribute label element pm path
            /// </summary>
            private const string _NameAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionNameId;

            /// <summary>
            /// help xml name
            /// </summary>
            private const string _HelpAttributeXmlName = _XmlFunctionHelpName;

            /// <summary>
            /// attribute help element pm path
            /// </summary>
            private const string _HelpAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionHelpId;

            /// <summary>
            /// hasGUI xml name
            /// </summary>
            private const string _HasGUIAttributeXmlName = _PMFunctionHasGUIId;

            /// <summary>
            /// attribute hasGUI element pm path
            /// </summary>
            private const string _HasGUIAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionHasGUIId;

            /// <summary>
            /// printable xml name
            /// </summary>
            private const string _PrintableAttributeXmlName = _PMFunctionPrintableId;

            /// <summary>
            /// attribute printable element pm path
            /// </summary>
            private const string _PrintableAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionPrintableId;

            /// <summary>
            /// resizable xml name
            /// </summary>
            private const string _ResizableAttributeXmlName = _PMFunctionResizableId;

            /// <summary>
            /// attribute printable element pm path
            /// </summary>
            private const string _ResizableAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionResizableId;

            #endregion


            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLFunctionUser(FunctionsManager funcManager, GFLData.Context context)
                : base(context)
            {
                XmlName = _MyXmlName;
                ValidatorPMSubElementPath = _MyValidatorPath;
                ValidatorPMSubElementValue = _MyValidatorValue;
                // Children come out as Icon then Status, after the attributes label, name, help,
                // hasGUI, printable, resizable and functionId, in that order.
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionIcon>(() => { return new GFLFunctionIcon(funcManager, MyContext); }));
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionStatus>(() => { return new GFLFunctionStatus(funcManager, MyContext); }));
                AddAttributeDescription(new GFLStandardAttribute(funcManager, context, _LabelAttributeXmlName, _LabelAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(funcManager, context, _NameAttributeXmlName, _NameAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(funcManager, context, _HelpAttributeXmlName, _HelpAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(funcManager, context, _HasGUIAttributeXmlName, _HasGUIAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(funcManager, context, _PrintableAttributeXmlName, _PrintableAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(funcManager, context, _ResizableAttributeXmlName, _ResizableAttributePMPath));
                AddAttributeDescription(new GFLDTMIdAttribute(context));
            }
        }
        #endregion

        #region class GFLFunctionStandard
        /// <summary>
        /// GFL StandardFunction class
        /// </summary>
        private class GFLFunctionStandard : GFLElement
        {
            #region Static definitions

            /// <summary>
            /// myXmlName
            /// </summary>
            private const string _MyXmlName = _FunctionTypeStandard;

            /// <summary>
            /// my Validator Path : validate the element if equals the value
            /// </summary>
            private const string _MyValidatorPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionTypeAttributeId;

            /// <summary>
            /// my Validator Path : validate the element if equals the value
            /// </summary>
            private const string _MyValidatorValue = _FunctionTypeStandard;

            /// <summary>
            /// name xml name
            /// </summary>
            private const string _NameAttributeListName = _XmlFunctionNameName;
            /// <summary>
            /// attribute label element pm path
            /// </summary>
            private const string _NameAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionNameId;

            /// <summary>
            /// help xml name
            /// </summary>
            private const string _HelpAttributeListName = _XmlFunctionHelpName;
            /// <summary>
            /// attribute help element pm path
            /// </summary>
            private const string _HelpAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionHelpId;

            /// <summary>
            /// printable xml name
            /// </summary>
            private const string _PrintableAttributeListName = _PMFunctionPrintableId;
            /// <summary>
            /// attribute printable element pm path
            /// </summary>
            private const string _PrintableAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionPrintableId;

            /// <summary>
            /// resizable xml name
            /// </summary>
            private const string _ResizableAttributeListName = _PMFunctionResizableId;
            /// <summary>
            /// attribute printable element pm path
            /// </summary>
            private const string _ResizableAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionResizableId;


            #endregion


            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLFunctionStandard(FunctionsManager functionManager, GFLData.Context context)
                : base(context)
            {
                // A standard function carries no label attribute, and adds an ApplicationId child
                // after Icon and Status.
                XmlName = _MyXmlName;
                ValidatorPMSubElementPath = _MyValidatorPath;
                ValidatorPMSubElementValue = _MyValidatorValue;
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionIcon>(() => { return new GFLFunctionIcon(functionManager, MyContext); }));
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionStatus>(() => { return new GFLFunctionStatus(functionManager, MyContext); }));
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionApplicationId>(() => { return new GFLFunctionApplicationId(functionManager, MyContext); }));
                AddAttributeDescription(new GFLStandardAttribute(functionManager, context, _NameAttributeListName, _NameAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(functionManager, context, _HelpAttributeListName, _HelpAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(functionManager, context, _PrintableAttributeListName, _PrintableAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(functionManager, context, _ResizableAttributeListName, _ResizableAttributePMPath));
                AddAttributeDescription(new GFLDTMIdAttribute(context));
            }
        }
        #endregion

        #region class GFLFunctionStandardGroup
        /// <summary>
        /// GFL StandardFunctionGroup class
        /// </summary>
        private class GFLFunctionStandardGroup : GFLElement
        {
            #region Static definitions

            /// <summary>
            /// myXmlName
            /// </summary>
            private const string _MyXmlName = "StandardsFunction";

            /// <summary>
            /// my Validator Path : validate the element if equals the value
            /// </summary>
            private const string _MyValidatorPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionTypeAttributeId;

            /// <summary>
            /// my Validator Path : validate the element if equals the value
            /// </summary>
            private const string _MyValidatorValue = _FunctionTypeStandardGroup;

            /// <summary>
            /// name xml name
            /// </summary>
            private const string _NameAttributeListName = _XmlFunctionNameName;
            /// <summary>
            /// attribute label element pm path
            /// </summary>
            private const string _NameAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionNameId;

            /// <summary>
            /// help xml name
            /// </summary>
            private const string _HelpAttributeListName = _XmlFunctionHelpName;
            /// <summary>
            /// attribute help element pm path
            /// </summary>
            private const string _HelpAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionHelpId;


            #endregion


            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="functionsManager">the functions manager</param>
            /// <param name="context">the context</param>
            public GFLFunctionStandardGroup(FunctionsManager functionsManager, GFLData.Context context)
                : base(context)
            {
                // The tag written is "StandardsFunction", while the type value matched is
                // "StandardFunctionsGroup".
                XmlName = _MyXmlName;
                ValidatorPMSubElementPath = _MyValidatorPath;
                ValidatorPMSubElementValue = _MyValidatorValue;
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionApplicationId>(() => { return new GFLFunctionApplicationId(functionsManager, MyContext); }));
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionStatus>(() => { return new GFLFunctionStatus(functionsManager, MyContext); }));
                // Inside a standard group, only user functions and user groups are recognised.
                // Standard functions placed there are dropped.
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionStandardGroupSubFunctions>(() => { return new GFLFunctionStandardGroupSubFunctions(functionsManager, context); }));
                AddAttributeDescription(new GFLStandardAttribute(functionsManager, context, _NameAttributeListName, _NameAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(functionsManager, context, _HelpAttributeListName, _HelpAttributePMPath));
            }
        }
        #endregion

        #region class GFLFunctionUserGroup
        /// <summary>
        /// GFL Function Group class
        /// </summary>
        private class GFLFunctionUserGroup : GFLElement
        {
            #region Static definitions

            /// <summary>
            /// myXmlName
            /// </summary>
            private const string _MyXmlName = "Functions";

            /// <summary>
            /// my Validator Path : validate the element if equals the value
            /// </summary>
            private const string _MyValidatorPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionTypeAttributeId;

            /// <summary>
            /// my Validator Path : validate the element if equals the value
            /// </summary>
            private const string _MyValidatorValue = _FunctionTypeUserGroup;


            /// <summary>
            /// label xml name
            /// </summary>
            private const string _LabelAttributeXmlName = _XmlFunctionLabelName;

            /// <summary>
            /// attribute label element pm path
            /// </summary>
            private const string _LabelAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionLabelId;

            /// <summary>
            /// name xml name
            /// </summary>
            private const string _NameAttributeXmlName = _XmlFunctionNameName;
            /// <summary>
            /// attribute label element pm path
            /// </summary>
            private const string _NameAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionNameId;

            /// <summary>
            /// help xml name
            /// </summary>
            private const string _HelpAttributeXmlName = _XmlFunctionHelpName;
            /// <summary>
            /// attribute help element pm path
            /// </summary>
            private const string _HelpAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionHelpId;


            #endregion


            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLFunctionUserGroup(FunctionsManager functionsManager, GFLData.Context context)
                : base(context)
            {
                XmlName = _MyXmlName;
                ValidatorPMSubElementPath = _MyValidatorPath;
                ValidatorPMSubElementValue = _MyValidatorValue;
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionStatus>(() => { return new GFLFunctionStatus(functionsManager, MyContext); }));
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionUserGroupSubFunctions>(() => { return new GFLFunctionUserGroupSubFunctions(functionsManager, MyContext); }));
                AddAttributeDescription(new GFLStandardAttribute(functionsManager, context, _LabelAttributeXmlName, _LabelAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(functionsManager, context, _NameAttributeXmlName, _NameAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(functionsManager, context, _HelpAttributeXmlName, _HelpAttributePMPath));
            }
        }
        #endregion

        #region class GFLFunctionUserRootGroup
        /// <summary>
        /// GFL Function Group class
        /// </summary>
        private class GFLFunctionUserRootGroup : GFLElement
        {
            #region Static definitions

            /// <summary>
            /// myXmlName
            /// </summary>
            private const string _MyXmlName = "Functions";

            /// <summary>
            /// my Validator Path : validate the element if equals the value
            /// </summary>
            private const string _MyValidatorPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionTypeAttributeId;

            /// <summary>
            /// my Validator Path : validate the element if equals the value
            /// </summary>
            private const string _MyValidatorValue = _FunctionTypeUserGroup;


            /// <summary>
            /// label xml name
            /// </summary>
            private const string _LabelAttributeXmlName = _XmlFunctionLabelName;

            /// <summary>
            /// attribute label element pm path
            /// </summary>
            private const string _LabelAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionLabelId;

            /// <summary>
            /// name xml name
            /// </summary>
            private const string _NameAttributeXmlName = _XmlFunctionNameName;
            /// <summary>
            /// attribute label element pm path
            /// </summary>
            private const string _NameAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionNameId;

            /// <summary>
            /// help xml name
            /// </summary>
            private const string _HelpAttributeXmlName = _XmlFunctionHelpName;
            /// <summary>
            /// attribute help element pm path
            /// </summary>
            private const string _HelpAttributePMPath = _PMPathAttributeElement + _PMPathTypeSeparator + _PMFunctionHelpId;


            #endregion


            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLFunctionUserRootGroup(FunctionsManager functionsManager, GFLData.Context context)
                : base(context)
            {
                // Matches only a group of type "FunctionsGroup". Its label, name and help
                // descriptions are registered, but StartElementXml is overridden, so they are
                // never written.
                XmlName = _MyXmlName;
                ValidatorPMSubElementPath = _MyValidatorPath;
                ValidatorPMSubElementValue = _MyValidatorValue;
                AddAttributeDescription(new GFLStandardAttribute(functionsManager, context, _LabelAttributeXmlName, _LabelAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(functionsManager, context, _NameAttributeXmlName, _NameAttributePMPath));
                AddAttributeDescription(new GFLStandardAttribute(functionsManager, context, _HelpAttributeXmlName, _HelpAttributePMPath));
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionUserGroupSubFunctions>(() => { return new GFLFunctionUserGroupSubFunctions(functionsManager, MyContext); }));
            }

            /// <summary>
            /// StartElementXml : do nothing
            /// </summary>
            protected override void StartElementXml()
            {

            }

            /// <summary>
            /// EndElementXml : do nothing
            /// </summary>
            protected override void EndElementXml()
            {

            }

        }
        #endregion

        #region class GFLSubFunctions
        /// <summary>
        /// GFL SubFunctions class
        /// </summary>
        private class GFLSubFunctions : GFLElement
        {
            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLSubFunctions(GFLData.Context context)
                : base(context)
            {
            }

            /// <summary>
            /// StartElementXml : do nothing
            /// </summary>
            protected override void StartElementXml()
            {

            }

            /// <summary>
            /// EndElementXml : do nothing
            /// </summary>
            protected override void EndElementXml()
            {

            }

            /// <summary>
            /// Fill the element xml with subs elements
            /// </summary>
            /// <returns>the xml of the element after filling it</returns>
            protected override string FillElementXml()
            {
                // PMElement must be a configuration here; any other element type makes the cast
                // throw InvalidCastException.
                IList<ParametersManager.Valorizations.Configurations.IConfiguration> subConfigurations =
                    ((ParametersManager.Valorizations.Configurations.IConfiguration)PMElement).GetSubConfigurations();

                // The count is read once, so the loop covers the sub configurations present when
                // it starts.
                int subConfigurationsCount = subConfigurations.Count;

                for (int subConfigurationsindex = 0; subConfigurationsindex < subConfigurationsCount; subConfigurationsindex++)
                {
                    string subFunctionDescriptionXml = null;
                    ParametersManager.Valorizations.Configurations.IConfiguration subConfiguration = subConfigurations[subConfigurationsindex];
                    int descriptionsCount = GetSubElementsCount();
                    GFLElement subFunctionDescription = null;

                    // Providers are tried in the order they were added, and the first one that
                    // returns non-null XML wins. The type values they check are all distinct, so
                    // at most one matches a configuration. A sub configuration whose type
                    // attribute is missing or unknown is dropped, together with everything below
                    // it.
                    for (int descriptionsIndex = 0; descriptionsIndex < descriptionsCount; descriptionsIndex++)
                    {
                        SubElementProvider provider = GetSubElementProvider(descriptionsIndex);
                        subFunctionDescription = provider.Get();
                        subFunctionDescription.PMElement = subConfiguration;
                        subFunctionDescriptionXml = subFunctionDescription.GetElementXml();

                        if (subFunctionDescriptionXml != null)
                        {
                            break;
                        }
                        // Release runs only for providers that did not match. The matching
                        // provider is left as it is because its output is still to be appended.
                        provider.Release();
                    }

                    // A generator that matched but produced nothing adds no text and does not mark
                    // this element as non-empty.
                    if (subFunctionDescriptionXml != null && !subFunctionDescription.IsEmpty)
                    {
                        ElementXml.Append(subFunctionDescriptionXml);
                        SetEmpty(false);
                    }
                }

                return ElementXml.ToString();
            }
        }
        #endregion

        #region class GFLFunctionStandardGroupSubFunctions
        /// <summary>
        /// GFL FunctionStandardGroupSubFunctions class
        /// </summary>
        private class GFLFunctionStandardGroupSubFunctions : GFLSubFunctions
        {
            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLFunctionStandardGroupSubFunctions(FunctionsManager funcMng, GFLData.Context context)
                : base(context)
            {
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionUser>(() => { return new GFLFunctionUser(funcMng, MyContext); }));
                // A user group's sub functions can hold another user group, and that group's sub
                // functions can hold a group again. A static provider would build its generator
                // inside this constructor and so repeat the chain without end. This provider
                // builds the group generator only when a configuration first needs it. That gives
                // one generator per nesting depth, and every group at that depth reuses it.
                AddSubElementProvider(new DynamicSubElementProvider<GFLFunctionUserGroup>(() => { return new GFLFunctionUserGroup(funcMng, MyContext); }));
            }
        }
        #endregion

        #region class GFLFunctionUserGroupSubFunctions
        /// <summary>
        /// GFL FunctionUserGroupSubFunctions class
        /// </summary>
        private class GFLFunctionUserGroupSubFunctions : GFLSubFunctions
        {
            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="context">the context</param>
            public GFLFunctionUserGroupSubFunctions(FunctionsManager functionsManager, GFLData.Context context)
                : base(context)
            {
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionUser>(() => { return new GFLFunctionUser(functionsManager, MyContext); }));
                // The two group providers are lazy for the same reason as in
                // GFLFunctionStandardGroupSubFunctions: each group generator owns a sub-functions
                // generator that can contain groups again. Building it eagerly would repeat that
                // chain in the constructor.
                AddSubElementProvider(new DynamicSubElementProvider<GFLFunctionUserGroup>(() => { return new GFLFunctionUserGroup(functionsManager, MyContext); }));
                AddSubElementProvider(new StaticSubElementProvider<GFLFunctionStandard>(() => { return new GFLFunctionStandard(functionsManager, MyContext); }));
                AddSubElementProvider(new DynamicSubElementProvider<GFLFunctionStandardGroup>(() => { return new GFLFunctionStandardGroup(functionsManager, MyContext); }));
            }
        }
        #endregion

        #region FMGFLContext
        /// <summary>
        /// FMGFL context
        /// </summary>
        private class FMGFLContext : GFLData.Context
        {
            private readonly FunctionsManager functionsManager;
            private readonly string modelId;
            private readonly string absoluteBinPath;

            /// <summary>
            /// constructor
            /// </summary>
            /// <param name="myFunctionsManager">the functions manager</param>
            /// <param name="myModelId">the model id</param>
            /// <param name="kernel">the kernel</param>
            public FMGFLContext(FunctionsManager myFunctionsManager, string myModelId, IKernel kernel)
            {
                // One context serves the root generator and every generator below it for this
                // model.
                functionsManager = myFunctionsManager;
                modelId = myModelId;
                //absolute bin path used as prefix of the icon paths
                absoluteBinPath = kernel.GetFullAbsoluteBinPath(string.Empty);
            }

            /// <summary>
            /// Get the DTM id from the function DTM id
            /// </summary>
            /// <param name="functionModelId">the function id</param>
            /// <returns>the id</returns>
            public override int GetFunctionDTMId(string functionModelId)
            {
                int dtmId = _FunctionDTMIdInvalid;
                FunctionDatas functionDatas = functionsManager.GetFunctionDatas(modelId, functionModelId);

                if (functionDatas != null)
                {
                    dtmId = functionDatas.DTMId;
                }
                else
                {
                    // The list generator recognised this configuration as a function, but the
                    // functions collections never registered it, so there is no id to write. Both
                    // walks descend only through group configurations and require the same root
                    // layout. They stay in step only while those checks match.
                    throw new Exception("RENLAVO.FM.FunctionsManager.GetFunctionDTMId Failed " + functionModelId);
                }

                return dtmId;
            }

            /// <summary>
            /// AbsoluteBinPath. Property definition.
            /// </summary>
            public string AbsoluteBinPath
            {
                get
                {
                    return absoluteBinPath;
                }
            }
        }
        #endregion

        #endregion

        #region GetFunctionsList specific implementation

        /// <summary>
        /// Returns a generated functions list for Power Mill
        /// </summary>
        /// <param name="operationPhase">Represents the state of the UI. Uses to determine if some UI are opened</param>
        /// <returns>the xml list</returns>
        public string GetFunctionsList(string operationPhase)
        {
            // The same lock is held by the model loads and RegisterDialogBoxFunctions, so the list
            // is never built while a model or a dialog box set is half registered.
            lock (lockerFunctionsLoading)
            {
                StringBuilder functionsList = new StringBuilder(_FunctionsListStringMinimumCapacity);

                // Internal notifications stay off while the list is built. A change raised in this
                // window only sets the pending flag. This method does not flush that flag; it is
                // sent by the next NotifyFunctionsListChange or EnableNotifications(true).
                notificationsAreInternallyAllowed = false;

                //save the operation phase
                SetOperationPhase(operationPhase);

                // Adding the list root and its attributes
                string defaultFunctionIdValue = String.Empty;
                // The default id is empty and the attribute is optional, so the root comes out as
                // plain <ProvidedFunctions>.
                string rootStart = string.Format(CultureInfo.InvariantCulture, _GFLRootStartArg, _FormatXmlAttribute(_XmlFunctionsListFunctionDefaultId, defaultFunctionIdValue));

                functionsList.Append(rootStart);


                // Adding the root group
                string labelValueXml = String.Empty;
                string nameValueXml = String.Empty;
                string helpValueXml = String.Empty;
                // All three attributes are required and are always written even though empty:
                // <Functions label="" name="" help="">.
                string rootGroupStart = string.Format(CultureInfo.InvariantCulture, _GFLRootFunctionsGroupStartArg, _FormatXmlAttribute(_XmlFunctionLabelName, labelValueXml, true),
                    _FormatXmlAttribute(_XmlFunctionNameName, nameValueXml, true), _FormatXmlAttribute(_XmlFunctionHelpName, helpValueXml, true));

                functionsList.Append(rootGroupStart);

                //look for the loaded models
                IList<ParametersManager.Valorizations.Model.IModel> models = parametersManager.GetModels();
                int modelsCount;

                //remove the functions manager datas model
                foreach (ParametersManager.Valorizations.Model.IModel model in new List<ParametersManager.Valorizations.Model.IModel>(models))
                {
                    if (model.Id == "RENLAVO.FM.DatasModel")
                    {
                        models.Remove(model);
                        break;
                    }
                }

                modelsCount = models.Count;
                // Every model after the first is preceded by a separator entry. Separator ids
                // count down from int.MaxValue (2147483647, 2147483646, ...), far from the
                // function DTM ids, which count up from 0. Three models produce two separators.
                int separatorId = int.MaxValue;
                for (int i = 0; i < modelsCount; i++)
                {
                    if (i > 0)
                    {
                        //add a separator, ids counting down from int.MaxValue
                        string separator = _FunctionSeparator.Replace(_SeparatorId, separatorId.ToString());
                        functionsList.Append(separator);
                        separatorId--;
                    }

                    ParametersManager.Valorizations.Model.IModel modelAtIndex = models[i];
                    if (!modelAtIndex.Id.Equals(this.functionsManagerDatasModelId))
                    {
                        string subMenuList = GetModelFunctionsList(modelAtIndex.Id);
                        functionsList.Append(subMenuList);
                    }


                }
                // Adding the dialog box functions
                functionsList.Append(GetDialogBoxFunctions());

                // Adding the root group end element
                rootGroupStart = string.Format(CultureInfo.InvariantCulture, _GFLRootFunctionsGroupEndArg);

                functionsList.Append(rootGroupStart);

                // Adding the root end element
                rootStart = string.Format(CultureInfo.InvariantCulture, _GFLRootEndArg);

                functionsList.Append(rootStart);


                // External notifications stay closed until the list has been requested once, and
                // changes made before that only set the pending flag. Opening the gate here does
                // not send that pending notification.
                if (firstCallOfGetFunctionsList)
                {
                    notificationsAreExternallyAllowed = true;

                    firstCallOfGetFunctionsList = false;
                }
                notificationsAreInternallyAllowed = true;
                return functionsList.ToString();
            }
        }

        private string GetModelFunctionsList(string modelId)
        {
            StringBuilder functionsList = new StringBuilder(_FunctionsListStringMinimumCapacity);
            // Look for even configurations = buttons and function of the buttons... looks for strange odd configurations
            IList<ParametersManager.Valorizations.Configurations.IConfiguration> buttonConfigurations =
                parametersManager.GetModel(modelId).GetRootConfigurations();

            // This check must match InitializeFunctionsModel exactly. Otherwise a function written
            // to the list would have no registered DTM id, and GetFunctionDTMId would throw. A
            // model with more than two root configurations contributes nothing to the list.
            if (buttonConfigurations.Count <= _PMFunctionsModelRootConfigurationsCount) //one for functions manager and for island menu buttons = separator
            {
                IList<ParametersManager.Valorizations.Configurations.IConfiguration> rootGroupConfigurations =
                    buttonConfigurations[ConstantValues._FUNCTIONS_CONFIGURATION_INDEX].GetSubConfigurations();

                // The model needs exactly one root group. With none, or with two or more, it adds
                // an empty string.
                if (rootGroupConfigurations.Count == _PMFunctionsModelRootFunctionsCount)
                {
                    //create shared pre-defined specific data
                    //create an unique context for father and all children
                    FMGFLContext context = new FMGFLContext(this, modelId, kernel);
                    GFLFunctionUserRootGroup functionRootGroupGFL = new GFLFunctionUserRootGroup(this, context);
                    ParametersManager.Valorizations.Configurations.IConfiguration rootGroupConfiguration =
                        rootGroupConfigurations[ConstantValues._ListFirstIndex];
                    functionRootGroupGFL.PMElement = rootGroupConfiguration;
                    // The root group must be of type "FunctionsGroup"; otherwise this returns
                    // null, and appending null to a StringBuilder adds nothing. The root's start
                    // and end overrides write nothing, so only its children appear, inside the
                    // shared <Functions> group opened by GetFunctionsList.
                    string rootGroupConfigurationXml = functionRootGroupGFL.GetElementXml();

                    functionsList.Append(rootGroupConfigurationXml);

                }
            }
            return functionsList.ToString();
        }


        private string GetDialogBoxFunctions()
        {

            StringBuilder functionsList = new StringBuilder();
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.Encoding = Encoding.UTF8;
            setting.Indent = true;
            setting.OmitXmlDeclaration = true;
            setting.ConformanceLevel = ConformanceLevel.Fragment;
            // Fragment conformance allows several sibling <Function> elements with no single root
            // element. The writer escapes the attribute values.
            XmlWriter xmlWriter = XmlWriter.Create(functionsList, setting);

            foreach (string dialogBoxName in dialogBoxList)
            {
                xmlWriter.WriteStartElement(_XmlFunctionTypeUser);
                xmlWriter.WriteAttributeString(_XmlFunctionLabelName, guiManager.GetDialogBoxTitle(dialogBoxName));
                xmlWriter.WriteAttributeString(_XmlFunctionNameName, dialogBoxName);
                xmlWriter.WriteAttributeString(_XmlFunctionHelpName, dialogBoxName);
                xmlWriter.WriteAttributeString(_PMFunctionHasGUIId, "true");
                // Every name in dialogBoxList needs a matching "DialogBoxFunction_" + name entry
                // in functionsIds. RegisterDialogBoxFunctions adds both; without the entry, the
                // indexer throws KeyNotFoundException.
                xmlWriter.WriteAttributeString(_XmlFunctionFunctionIdName, functionsIds[FUNCTION_DIALOG_BOX_IDENTIFIER + dialogBoxName].DTMId.ToString());

                //add the enable / disable attributes
                xmlWriter.WriteStartElement(_XmlFunctionStatusName);
                xmlWriter.WriteAttributeString(_XmlFunctionStatusCheckedName, "false");
                // Dialog box entries are always written enabled and hidden. The suspend and
                // prohibit flags do not apply to them, because those flags are only read by
                // GFLStandardAttribute.
                xmlWriter.WriteAttributeString(_XmlFunctionStatusEnabledName, "true");
                xmlWriter.WriteAttributeString(_XmlFunctionStatusHiddenName, "true");
                xmlWriter.WriteAttributeString(_XmlFunctionStatusSeparatorName, "false");
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();

            }

            // The writer buffers its output, so it is flushed before the StringBuilder is read;
            // without this the returned text could be cut short.
            xmlWriter.Flush();

            return functionsList.ToString();
        }
        #endregion

        #endregion

        #region IManageGeneratedFunctionExecution interface implementation

        #region RequestFunctionExecution implementation

        /// <summary>
        /// Requests a function execution of a function
        /// </summary>
        /// <param name="functionDtmId">the DTM id of the function</param>
        /// <param name="operationPhase">the operation phase</param>
        /// <returns>the service result as supporting a STATUS</returns>
        public string RequestFunctionExecution(int functionDtmId, string operationPhase)
        {
            bool started = false;

            if (functionsDTMIds.ContainsKey(functionDtmId))
            {
                // Internal notifications are blocked while the service starts. Any list change it
                // causes is kept pending instead of being sent in the middle of the request.
                notificationsAreInternallyAllowed = false;

                FunctionDatas functionDatas = functionsDTMIds[functionDtmId];
                if (!String.IsNullOrEmpty(functionDatas.ServiceId))
                {
                    SetOperationPhase(operationPhase);
                    ServiceResult serviceResult;

                    // This instance is passed as the launcher, so an asynchronous service reports
                    // its end through NotifyAsynchronousServiceExecutionFinished, which sends
                    // FunctionFinished.
                    started = servicesManager.Start(functionDatas.ServiceId, this, out serviceResult);

                    // FunctionFinished is sent here only when Start reports Success synchronously.
                    if (serviceResult == ServiceResult.Success)
                    {
                        NotifyFunctionEnd(functionDatas, true);
                    }
                }


                notificationsAreInternallyAllowed = true;
            }

            // Example reply: <InvokeFunctionRequestRet started="true"/>. An unknown DTM id, or a
            // function with no service, gives started="false".
            return string.Format(_RequestFunctionExecutionReturnFormat, started.ToString().ToLower());
        }
        #endregion

        #endregion

        #region RENLAVO.FM.Architecture.IManageFunctionStatus interface implementation

        /// <summary>
        /// Changes a function state
        /// </summary>
        /// <param name="modelId">the model id</param>
        /// <param name="functionModelId">the function model id</param>
        /// <param name="attributePath">the attribute path. 
        /// It respects the the basis given in _PMFunctionModifiableStates plus it can be preceded 
        /// by optional element in the form element.element.attribute path</param>
        /// <param name="newState">the new function state</param>
        public void ChangeFunctionState(string modelId, string functionModelId, string attributePath, string newState)
        {
            FunctionDatas functionDatas = GetFunctionDatas(modelId, functionModelId);
            ChangeFunctionAttributeValue(functionDatas, attributePath, newState);
        }

        /// <summary>
        /// Gets the state of a function
        /// </summary>
        /// <param name="modelId">the model id</param>
        /// <param name="functionModelId">the function model id</param>
        /// <param name="attributePath">the attribute path containing the stated to be changed. 
        /// It respects the the basis given in _PMFunctionModifiableStates plus it can be preceded 
        /// by optional element in the form element.element.attribute path</param>
        public object GetFunctionState(string modelId, string functionModelId, string attributePath)
        {
            FunctionDatas functionDatas = GetFunctionDatas(modelId, functionModelId);
            return GetFunctionAttributeValue(functionDatas, attributePath);
        }

        /// <summary>
        /// Changes a function attribute value
        /// </summary>
        /// <param name="functionDatas">the function datas</param>
        /// <param name="attributePath">the attribute path. 
        /// It respects the the basis given in _PMFunctionModifiableStates plus it can be preceded 
        /// by optional element in the form element.element.attribute path</param>
        /// <param name="newState">the new function state</param>
        private void ChangeFunctionAttributeValue(FunctionDatas functionDatas, string attributePath, string newState)
        {
            // Only the exact keys of the converter table are accepted, such as "Status.enabled" or
            // "Icon.path". Any other path converts to empty and the call does nothing.
            string attributePmPath = _ConvertFunctionPathToPMPath(attributePath);

            if(!string.IsNullOrEmpty(attributePmPath))
            {
                // Example: "Status.enabled" on a function stored at "MDL#Tools|CFG#Cut" gives
                // "MDL#Tools|CFG#Cut|PRM#Status|ATB#enabled". Once the path converts,
                // functionDatas must not be null. ChangeFunctionState passes the lookup result
                // through unchecked. An unknown attribute path returns before functionDatas is
                // touched.
                string attributeFullPMPath = functionDatas.PMFullPath + _PMPathNodeSeparator + attributePmPath;

                ParametersManager.Valorizations.Attributes.IAttribute pMAttribute = (ParametersManager.Valorizations.Attributes.IAttribute)parametersManager.GetElement(attributeFullPMPath);
                if (pMAttribute != null)
                {
                    // The change is made with this instance as sender. The ValueChanged
                    // subscription added by SetStateChangedNotifications then calls
                    // NotifyFunctionsListChange, which is how EnableFunctions, HideFunctions and
                    // ShowFunctions reach the GUI without notifying themselves.
                    pMAttribute.ChangeFromString(this, newState);
                }
            }
        }

        /// <summary>
        /// Get the function attribute value
        /// </summary>
        /// <param name="functionDatas">the function datas</param>
        /// <param name="attributePath">the attribute path. 
        /// It respects the the basis given in _PMFunctionModifiableStates plus it can be preceded 
        /// by optional element in the form element.element.attribute path</param>
        private object GetFunctionAttributeValue(FunctionDatas functionDatas, string attributePath)
        {
            object attributeValue = null;

            string attributePmPath = _ConvertFunctionPathToPMPath(attributePath);

            // Returns null when the path is unknown or when the parameter manager has no such
            // attribute.
            if (!string.IsNullOrEmpty(attributePmPath))
            {
                string attributeFullPMPath = functionDatas.PMFullPath + _PMPathNodeSeparator + attributePmPath;

                ParametersManager.Valorizations.Attributes.IAttribute pMAttribute = (ParametersManager.Valorizations.Attributes.IAttribute)parametersManager.GetElement(attributeFullPMPath);
                if (pMAttribute != null)
                {
                    attributeValue = pMAttribute.AsObject();
                }
            }

            return attributeValue;
        }

        /// <summary>
        /// Notify a function execution end
        /// </summary>
        /// <param name="functionDatas">data about the functions</param>
        /// <param name="result">the result of the function execution</param>
        private void NotifyFunctionEnd(FunctionDatas functionDatas, bool result)
        {
            string functionFinished = string.Format(
                CultureInfo.InvariantCulture,
                _FunctionFinishedArgs,
                functionDatas.DTMId,
                result.ToString().ToLower(CultureInfo.InvariantCulture));

            servicesManager.NotifyEvent(_FunctionFinishedEventId, functionFinished);
        }

        /// <summary>
        /// Notify a change in the functions list
        /// </summary>
        public void NotifyFunctionsListChange()
        {
            // Both gates must be open. Otherwise the change is only recorded, and
            // EnableNotifications(true) or the next call sends it.
            if (notificationsAreExternallyAllowed && notificationsAreInternallyAllowed)
            {
                string functionsListChanged = string.Format(CultureInfo.InvariantCulture, _FunctionsListChangedArgs);

                servicesManager.NotifyEvent(_FunctionsListChangedEventId, functionsListChanged);
                isNotifyFunctionsListChangeWaiting = false;
            }
            else
            {
                isNotifyFunctionsListChangeWaiting = true;
            }
        }

        /// <summary>
        /// Notify a pending change in the functions list
        /// </summary>
        private void NotifyPendingFunctionsListChange()
        {
            // Sends only a change that is already recorded as pending, so opening the gates when
            // nothing changed raises no event.
            if (notificationsAreExternallyAllowed && notificationsAreInternallyAllowed
               && isNotifyFunctionsListChangeWaiting)
            {
                string functionsListChanged = string.Format(CultureInfo.InvariantCulture, _FunctionsListChangedArgs);

                servicesManager.NotifyEvent(_FunctionsListChangedEventId, functionsListChanged);
                isNotifyFunctionsListChangeWaiting = false;
            }
        }


        #endregion

        #region IAsyncronousServiceLauncher Members

        /// <summary>
        /// Called at the end of an asynchronous service execution. If the service is linked
        /// to a function, the function end is notified.
        /// </summary>
        /// <param name="serviceId">The service id</param>
        /// <param name="owner">the service owner</param>
        /// <param name="result">The service results</param>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, params object[] result)
        {
            if (functionsServiceIds.ContainsKey(serviceId))
            {
                // Services not linked to a function are ignored.
                FunctionDatas functionDatas = functionsServiceIds[serviceId];
                NotifyFunctionEnd(functionDatas, true);
            }
        }
        #endregion

        #region PM XML specific methods
        private void SetStateChangedNotifications(ParametersManager.Valorizations.Configurations.IConfiguration configuration)
        {
            int pmPathArrayCount = pMfunctionModifiableStates.Length;
            for (int i = 0; i < pmPathArrayCount; i++)
            {
                // Paths are relative to the configuration, and any path the configuration lacks is
                // skipped. Groups subscribe as well, so a change to a group's own Status also
                // raises a list change.
                ParametersManager.Valorizations.Attributes.IAttribute attribute = (ParametersManager.Valorizations.Attributes.IAttribute)configuration.GetChild(pMfunctionModifiableStates[i]);

                if (attribute != null)
                {
                    attribute.ValueChanged += attributeValueChangedHandler;
                }
            }
        }
        #endregion

        #region notification interface

        #region IAttributeValueChangedHandler
        private ParametersManager.Valorizations.Attributes.IAttributeValueChangedHandler attributeValueChangedHandler;
        /// <summary>
        /// notify the functions manager of an attribute state value
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="attribute">the attribute which value changed</param>
        private void NotifyAttributeValueChanged(object sender, ParametersManager.Valorizations.Attributes.IAttribute attribute)
        {
            NotifyFunctionsListChange();
        }
        #endregion
        #endregion

        #region function definitions in the functions model file management
        /// <summary>
        /// get a new function DTM id
        /// </summary>
        /// <returns>the id</returns>
        private int GetNewFunctionDTMid()
        {
            // The ++ comes after the read, so ids run 0, 1, 2, ... Shown code only ever increments
            // this field, so an id is never handed out twice, even after a model is unloaded.
            return currentNewFunctionDTMid++;
        }

        /// <summary>
        /// Create the functions datas from configuration = generate list of data
        /// </summary>
        /// <param name="functionsModelDatas">the function datas of the model</param>
        /// <param name="modelId">the id of the functions model</param>
        /// <param name="configuration">the current configuration</param>
        private void CreateFunctionsDatasFromConfiguration(FunctionsManager.FunctionsModelDatas functionsModelDatas, string modelId, ParametersManager.Valorizations.Configurations.IConfiguration configuration)
        {
            IList<ParametersManager.Valorizations.Configurations.IConfiguration> subConfigurations = configuration.GetSubConfigurations();

            int subConfigurationsCount = subConfigurations.Count;
            //is a function
            ParametersManager.Valorizations.Attributes.IAttribute functionTypeAttribute =
                configuration.GetAttribute(_PMFunctionTypeAttributeId);
            bool isFunction = false;

            if (functionTypeAttribute != null)
            {
                // The predicate instance is shared. Its value is set just before each Array.Exists
                // call, and the recursive calls below only run after that check has finished.
                findStringPredicate.valueToFind = functionTypeAttribute.AsString();
                // Only "StandardFunction" and "Function" count as functions. Group types, and
                // configurations without the type attribute, are treated as folders and walked
                // into.
                isFunction = Array.Exists(functionTypes, findStringPredicate.Matches);
            }
            string functionModelId = configuration.Id;
            // Example: model "Tools" and configuration "Cut" give "MDL#Tools|CFG#Cut".
            string pmFullPath =
                _PMPathModelElement + _PMPathTypeSeparator + modelId +
                        _PMPathNodeSeparator + _PMPathConfigurationElement + _PMPathTypeSeparator + functionModelId;
            int dtmId;

            //create the DTM id for function only
            if (isFunction)
            {
                // Only functions get a DTM id. Folders keep -1 and are never put in
                // functionsDTMIds.
                dtmId = GetNewFunctionDTMid();
            }
            else
            {
                dtmId = _FunctionDTMIdInvalid;
            }

            //memorize the function
            FunctionDatas functionDatas = new FunctionDatas(functionModelId, modelId,
                                                            isFunction, pmFullPath, dtmId);
            // A configuration id used twice within one model makes Add throw ArgumentException.
            functionsModelDatas.Add(functionDatas.FunctionModelId, functionDatas);

            if (isFunction)
            {
                functionsDTMIds.Add(functionDatas.DTMId, functionDatas);
                // functionsIds is keyed by configuration id alone, across all models. A function
                // id that already exists in another loaded model makes this Add throw
                // ArgumentException.
                functionsIds.Add(functionDatas.FunctionModelId, functionDatas);

                if (functionDatas.FunctionModelId.Contains(FUNCTION_DIALOG_BOX_IDENTIFIER))
                {
                    // Example: "DialogBoxFunction_Settings" is registered with the service id
                    // "Settings". Contains matches the marker anywhere, and Replace removes every
                    // occurrence of it. This registration also raises a list change notification.
                    RegisterFunctionService(modelId, functionDatas.FunctionModelId, functionDatas.FunctionModelId.Replace(FUNCTION_DIALOG_BOX_IDENTIFIER, ""));
                }
            }
            else
            {
                //loads only folders here
                for (int subConfigurationsindex = 0; subConfigurationsindex < subConfigurationsCount; subConfigurationsindex++)
                {
                    ParametersManager.Valorizations.Configurations.IConfiguration subConfiguration = subConfigurations[subConfigurationsindex];
                    CreateFunctionsDatasFromConfiguration(functionsModelDatas, modelId, subConfiguration);
                }
            }

            //add the functions the state attributes notification
            SetStateChangedNotifications(configuration);
        }


        /// <summary>
        /// Initialize the functions model : functions management structures and 
        /// dependencies and functions atributes notifications
        /// </summary>
        /// <param name="modelId">the model id</param>
        private void InitializeFunctionsModel(string modelId)
        {
            ParametersManager.Valorizations.Model.IModel model = parametersManager.GetModel(modelId);
            // An unknown model, or a model that is already initialized, is ignored. Repeated loads
            // therefore add no duplicate entries or subscriptions.
            if (model != null && !functionsModels.ContainsKey(modelId))
            {
                //get functions buttons configurations
                IList<ParametersManager.Valorizations.Configurations.IConfiguration> buttonConfigurations = model.GetRootConfigurations();
                // Same layout rule as GetModelFunctionsList: at most two root configurations and
                // exactly one root group. A model that does not fit registers no functions.
                if (buttonConfigurations.Count <= _PMFunctionsModelRootConfigurationsCount)
                {
                    IList<ParametersManager.Valorizations.Configurations.IConfiguration> rootGroupConfigurations =
                        buttonConfigurations[ConstantValues._FUNCTIONS_CONFIGURATION_INDEX].GetSubConfigurations();

                    if (rootGroupConfigurations.Count == _PMFunctionsModelRootFunctionsCount)
                    {
                        ParametersManager.Valorizations.Configurations.IConfiguration rootGroupConfiguration =
                            rootGroupConfigurations[ConstantValues._ListFirstIndex];

                        FunctionsModelDatas functionsModelDatas = new FunctionsModelDatas();
                        // The model entry goes in before the recursive walk starts.
                        // CreateFunctionsDatasFromConfiguration calls RegisterFunctionService for
                        // dialog box configurations, and that call looks the function up through
                        // GetFunctionDatas. GetFunctionDatas finds nothing unless functionsModels
                        // already holds this model and the function is already in its map. If this
                        // line moved after the walk, those services would stay unregistered and
                        // nothing would report it.
                        functionsModels.Add(modelId, functionsModelDatas);
                        CreateFunctionsDatasFromConfiguration(functionsModelDatas, modelId, rootGroupConfiguration);

                    }
                }
            }
        }

        /// <summary>
        /// Get the functions datas
        /// </summary>
        /// <param name="modelId">the model id</param>
        /// <param name="functionModelId">the function model id</param>
        /// <returns>the function datas</returns>
        private FunctionsManager.FunctionDatas GetFunctionDatas(string modelId, string functionModelId)
        {
            FunctionsManager.FunctionDatas result = null;

            // Returns null when either the model or the function id is unknown.
            if (functionsModels.ContainsKey(modelId))
            {
                FunctionsManager.FunctionsModelDatas functionModelDatas = functionsModels[modelId];
                if (functionModelDatas.ContainsKey(functionModelId))
                {
                    result = functionModelDatas[functionModelId];
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Definition of DoRelease abstract method in FunctionalPort base class
        /// </summary>
        protected override void DoRelease()
        {
        }

        /// <summary>
        /// Definition of SetBrickStateMethod abstract method in BrickPort base class
        /// Called by the bootstrapper, when a brick state has changed, to notify
        /// the brick own port code
        /// </summary>
        /// <param name="isStarted">indicates if the brick move to started state 
        /// or stopped state is true if the new brick state is started, false if stopped</param>
        public void SetBrickState(bool isStarted)
        {
            //The functions manager don't need any specifc start/stop operations after being
            //initialize: nothing is done here
        }

        #region iBrickCodePath implementation
        /// <summary>
        /// Converts a function path to a Power Mill path
        /// </summary>
        /// <param name="attributePath">the functions path</param>
        /// <returns>the parameter manager path, or string.Empty if the path is unknown</returns>
        private string _ConvertFunctionPathToPMPath(string attributePath)
        {
            return converter.GetPmPathFromFmPath(attributePath);
        }

        #endregion

        #region Display messagebox dialogbox methods the PS3 way

        /// <summary>
        /// Display a message box dialog from its settings.
        /// </summary>
        /// <param name="settings">the settings</param>
        /// <param name="textLinesList">a max of 6 Strings for 6 lines in the text box</param>
        /// <returns>the message box button useds to exit the dialog box</returns>
        public MsgBt DisplayMessageDialogBox(MsgConf settings, List<string> textLinesList)
        {
            // The message box is round-tripped through the external service: the settings are
            // encoded, sent, and the button reply is decoded.
            string encodedParameters = EncodeMessageDialogBoxToPS3Format(settings, textLinesList);
            string result = servicesManager.ExecuteExternalService("OpenScreenMessageInModalWindow", encodedParameters);
            return DecodeMessageDialogBoxToPS3Format(result);
        }

        /// <summary>
        /// Register dialog box functions
        /// </summary>
        /// <param name="modelId">the model id</param>
        /// <param name="uiOwner">The UI owner</param>
        public void RegisterDialogBoxFunctions(string modelId, OwnerUI uiOwner)
        {
            lock (lockerFunctionsLoading)
            {
                List<string> dialogBoxList = guiManager.GetDialogBoxList(uiOwner);
                foreach (string dialogBoxName in dialogBoxList)
                {
                    //initialize the functions collections
                    FunctionsModelDatas datas = functionsModels[modelId];
                    // Dialog box functions get DialogBoxFunctionTag as their full path instead of
                    // an MDL#...|CFG#... path, and are created directly as functions with a fresh
                    // DTM id.
                    FunctionDatas functionDatas = new FunctionDatas(FUNCTION_DIALOG_BOX_IDENTIFIER + dialogBoxName, modelId, true, DialogBoxFunctionTag, GetNewFunctionDTMid());
                    // Registering the same dialog box name twice makes Add throw
                    // ArgumentException.
                    datas.Add(functionDatas.FunctionModelId, functionDatas);
                    functionsIds.Add(functionDatas.FunctionModelId, functionDatas);
                    functionsDTMIds.Add(functionDatas.DTMId, functionDatas);
                    // "this." is required: the local list returned by the GUI manager hides the
                    // field of the same name.
                    this.dialogBoxList.Add(dialogBoxName);
                    // Overwritten on every pass. The value depends only on the owner, for example
                    // "OwnerXFunctions" for owner id "OwnerX".
                    dialogBoxModelId = uiOwner.UIOwnerId + "Functions";
                    //initialize the service
                    RegisterFunctionService(modelId, FUNCTION_DIALOG_BOX_IDENTIFIER + dialogBoxName, dialogBoxName);
                }
            }
        }

        /// <summary>
        /// Unregister dialog box functions
        /// </summary>
        /// <param name="modelId">the model id</param>
        /// <param name="uiOwner">The UI owner</param>
        public void UnregisterDialogBoxFunctions(string modelId, OwnerUI uiOwner)
        {
            List<string> dialogBoxList = guiManager.GetDialogBoxList(uiOwner);
            foreach (string dialogBoxName in dialogBoxList)
            {
                servicesManager.UnregisterGraphicalService(dialogBoxName);
                // The service link must be removed while the function is still in the model map,
                // because ResetFunctionService finds it through GetFunctionDatas; the entries are
                // dropped only afterwards.
                UnregisterFunctionService(modelId, FUNCTION_DIALOG_BOX_IDENTIFIER + dialogBoxName);
                //forget the function, as the registration added it
                FunctionDatas functionDatas = GetFunctionDatas(modelId, FUNCTION_DIALOG_BOX_IDENTIFIER + dialogBoxName);
                if (functionDatas != null)
                {
                    functionsModels[modelId].Remove(functionDatas.FunctionModelId);
                    functionsIds.Remove(functionDatas.FunctionModelId);
                    functionsDTMIds.Remove(functionDatas.DTMId);
                }
                // The field, not the local list, is updated, so the dialog box stops appearing in
                // generated function lists.
                this.dialogBoxList.Remove(dialogBoxName);
            }
        }

        /// <summary>
        /// Display a dialogbox
        /// </summary>
        /// <param name="panelId">the panel id</param>
        /// <param name="userData">user's datas placed in the panel's user Data Property</param>
        /// <returns>the user datas set in the result property of the GUIPanel controller</returns>
        public object[] DisplayComplexDialogBox(string panelId, params object[] userData)
        {
            object[] result = null;
            string panelKey = FUNCTION_DIALOG_BOX_IDENTIFIER + panelId;

            if (guiManager.IsDialogBox(panelId) && functionsIds.ContainsKey(panelKey))
            {
                // DialogBorderStyleInfo must be assigned before this is called; a null value
                // throws NullReferenceException. The border style is set before the window opens.
                DialogBorderStyleInfo.DisplayBorderStyle(true);

                // Set the user datas of the panel
                guiManager.SetUserDataToDialogBox(panelId, userData);

                FunctionDatas functionDatas = functionsIds[panelKey];
                string encodedParameters = EncodeOpenModalDialogBoxToPS3Format(functionDatas.DTMId);
                string resultCode = servicesManager.ExecuteExternalService("OpenScreenInModalWindow", encodedParameters);

                // An empty reply from the external service throws instead of being read as a
                // refusal.
                if (String.IsNullOrEmpty(resultCode))
                {
                    throw new Exception("DisplayComplexDialogBox failed : " + panelId);
                }

                // If dialog box has been validated, the result is catched from the property
                if (DecodeOpenModalDialogBoxToPS3Format(resultCode))
                {
                    result = guiManager.GetDialogBoxResult(panelId);
                }
            }

            return result;
        }

        /// <summary>
        /// Display a dialogbox
        /// </summary>
        /// <param name="panelId">the panel id</param>
        /// <param name="userData">user's datas placed in the panel's user Data Property</param>
        /// <returns>the user datas set in the result property of the GUIPanel controller</returns>
        public object[] DisplayComplexDialogBoxNoBorder(string panelId, params object[] userData)
        {
            object[] result = null;
            string panelKey = FUNCTION_DIALOG_BOX_IDENTIFIER + panelId;

            if (guiManager.IsDialogBox(panelId) && functionsIds.ContainsKey(panelKey))
            {
                // Same flow as DisplayComplexDialogBox, except that the border is hidden before
                // opening.
                DialogBorderStyleInfo.DisplayBorderStyle(false);

                // Set the user datas of the panel
                guiManager.SetUserDataToDialogBox(panelId, userData);

                FunctionDatas functionDatas = functionsIds[panelKey];
                string encodedParameters = EncodeOpenModalDialogBoxToPS3Format(functionDatas.DTMId);
                string resultCode = servicesManager.ExecuteExternalService("OpenScreenInModalWindow", encodedParameters);

                if (String.IsNullOrEmpty(resultCode))
                {
                    throw new Exception("DisplayComplexDialogBox failed : " + panelId);
                }

                // If dialog box has been validated, the result is catched from the property
                if (DecodeOpenModalDialogBoxToPS3Format(resultCode))
                {
                    result = guiManager.GetDialogBoxResult(panelId);
                }
            }

            return result;
        }

        /// <summary>
        /// Display a dialog safety box
        /// </summary>
        /// <param name="safetyParams">Safety message parameter</param>
        /// <returns>the user datas set in the result property of the GUIPanel controller</returns>
        [Obsolete("Use the method object[] DisplaySafetyPopup(object showBorder, SafetyParams safetyParams)")]
        public object[] DisplaySafetyPopup(SafetyParams safetyParams)
        {
            // The safety popups always use the borderless path. Every argument given to the
            // overloads below, showBorder included, is passed on as panel user data.
            return DisplayComplexDialogBoxNoBorder("SafetyPopup.GenericSafetyDialogBox", safetyParams);
        }

        /// <summary>
        /// Display a dialog safety box
        /// </summary>
        /// <param name="safetyMessagesSafetyParameter">Safety message parameter</param>
        /// <returns>the user datas set in the result property of the GUIPanel controller</returns>
        [Obsolete("Use the method object[] DisplaySafetyPopupParameter(object showBorder, SafetyParams safetyParams, object ePopupButtonType)")]
        public object[] DisplaySafetyPopupParameter(object safetyMessagesSafetyParameter, object ePopupButtonType)
        {
            return DisplayComplexDialogBoxNoBorder("SafetyPopup.GenericSafetyDialogBox", safetyMessagesSafetyParameter ,ePopupButtonType);
        }

        /// <summary>
        /// Display a dialog safety box
        /// </summary>
        /// <param name="showBorder">boolean value to show the border</param>
        /// <param name="safetyParams">Safety message parameter</param>
        /// <returns>the user datas set in the result property of the GUIPanel controller</returns>
        public object[] DisplaySafetyPopup(object showBorder, SafetyParams safetyParams)
        {
            // showBorder does not pick the border here: it becomes the first user datum and the
            // border is hidden.
            return DisplayComplexDialogBoxNoBorder("SafetyPopup.GenericSafetyDialogBox", showBorder, safetyParams);
        }

        /// <summary>
        /// Display a dialog safety box
        /// </summary>
        /// <param name="showBorder">boolean value to show the border</param>
        /// <param name="safetyMessagesSafetyParameter">Safety message parameter</param> 
        /// <returns>the user datas set in the result property of the GUIPanel controller</returns>
        public object[] DisplaySafetyPopupParameter(object showBorder, object safetyMessagesSafetyParameter, object ePopupButtonType)
        {
            return DisplayComplexDialogBoxNoBorder("SafetyPopup.GenericSafetyDialogBox", showBorder, safetyMessagesSafetyParameter, ePopupButtonType);
        }

        /// <summary>
        /// Display a file selection dialogbox
        /// </summary>
        /// <param name="fileDialogSettings">The user file selection box settings for the open dialog</param>
        /// <returns>the user datas set in the result property of the GUIPanel controller</returns>
        public object[] DisplayFileDialogBox(GUILibraryInterfaces.DialogBox.FileDialogSettings fileDialogSettings)
        {
            // Uses the bordered path, with the settings object as the only user datum. If
            // FileDialogId is not a registered dialog box, this returns null.
            return DisplayComplexDialogBox(fileDialogSettings.FileDialogId, fileDialogSettings);
        }
        #endregion

        #region Display dialogbox methods the PS3 way
        #region OpenScreenInModalWindow protocol
        /// <summary>
        /// Protocol OpenScreenInModalWindow : encode the incoming parameters to ps3 format
        /// </summary>
        /// <param name="functionId">the function id</param>
        /// <returns>the xml structured parameters</returns>
        private string EncodeOpenModalDialogBoxToPS3Format(int functionId)
        {
            #region Structure
            /*
            <OpenScreenInModalWindowArgs functionId="9" operationPhase="[none|preProcessingPhase|postProcessingPhase|NA]" />
            */
            #endregion

            // Create XML document
            XmlDocument doc = new XmlDocument();

            // OpenScreenInModalWindowArgs
            XmlElement windowScreen = doc.CreateElement(IN_MODAL_DIALOGBOX_ROOT_NODE);
            windowScreen.SetAttribute(IN_FUNCTION_ID, functionId.ToString());
            string attributeValue = operationPhaseAttribute.AsString();
            // An empty operation phase is sent as "notSupported". The embedded window variant
            // sends the value unchanged.
            if (attributeValue == string.Empty)
            {
                attributeValue = "notSupported";
            }
            windowScreen.SetAttribute(IN_OPERATION_PHASE_ATT, attributeValue);
            doc.AppendChild(windowScreen);

            // Example: <OpenScreenInModalWindowArgs functionId="9" operationPhase="none" />.
            return doc.InnerXml;
        }

        /// <summary>
        /// Decode the xml string incoming from the ps3 protocol
        /// </summary>
        /// <param name="encodedResult">the PS3 result</param>
        /// <returns>the decoded result</returns>
        private bool DecodeOpenModalDialogBoxToPS3Format(string encodedResult)
        {
            #region Structure
            /*
                <OpenScreenInModalWindowRet success="[false|true]"/>   
            */
            #endregion

            XmlReader reader = Reading.CreateXmlReader(encodedResult, true, true, true);

            // goes to the OpenScreenInModalWindowRet node
            reader.ReadToFollowing(OUT_MODAL_DIALOG_BOX_ROOT_NODE);

            // bool.Parse accepts "true" or "false" in any case. A missing node or attribute leaves
            // GetAttribute returning null, which throws ArgumentNullException, and any other text
            // throws FormatException.
            return bool.Parse(reader.GetAttribute(SUCCESS_RESULT_ATT));
        }
        #endregion

        #region OpenScreenMessageInModalWindow protocol
        /// <summary>
        /// Protocol OpenScreenMessageInModalWindow : encode the incoming parameters to PS3 format
        /// </summary>
        /// <param name="settings">the message box settings</param>
        /// <param name="textLinesList">the text lines</param>
        /// <returns>the xml structured parameters</returns>
        private string EncodeMessageDialogBoxToPS3Format(MsgConf settings, List<string> textLinesList)
        {
            #region Structure
            /*
            <OpenScreenMessageInModalWindowArgs iconType="[eIcon_None|eIcon_Question|eIcon_Information|eIcon_Exclamation|eIcon_Plain]" 
                                                buttonsList="[eMsgButtons_Ok|eMsgButtons_Cancel|eMsgButtons_Yes|eMsgButtons_No|eMsgButtons_YesNo|eMsgButtons_OkCancel|eMsgButtons_YesNoCancel]"
                                                defaultButton="[0|1|2]"
                                                title="the box title"
                                                >
                    <TextLine value="string"></TextLine>
                    <TextLine value="string"></TextLine>
                    <TextLine value="string"></TextLine>
                    ...
            </OpenScreenMessageInModalWindowArgs>
            */
            #endregion

            // Create XML document
            XmlDocument doc = new XmlDocument();

            // OpenScreenMessageInModalWindowArgs
            XmlElement openScreenMessageInModalWindowArgsXml = doc.CreateElement("OpenScreenMessageInModalWindowArgs");
            openScreenMessageInModalWindowArgsXml.SetAttribute("iconType", settings.iconType.ToString());
            openScreenMessageInModalWindowArgsXml.SetAttribute("buttonsList", settings.buttonsList.ToString());
            openScreenMessageInModalWindowArgsXml.SetAttribute("defaultButton", settings.defaultResultButton.ToString());
            openScreenMessageInModalWindowArgsXml.SetAttribute("title", settings.title);

            // Text lines
            if (textLinesList == null || textLinesList.Count == 0)
            {
                // The box always receives at least one TextLine element, even when no lines are
                // given.
                textLinesList = new List<string> { "" };
            }

            foreach (string textLine in textLinesList)
            {
                XmlNode textLineXml = doc.CreateElement("TextLine");
                XmlAttribute textLineValueXml = doc.CreateAttribute("value");
                textLineValueXml.Value = textLine;
                textLineXml.Attributes.Append(textLineValueXml);
                openScreenMessageInModalWindowArgsXml.AppendChild(textLineXml);
            }

            doc.AppendChild(openScreenMessageInModalWindowArgsXml);

            return doc.InnerXml;
        }

        /// <summary>
        /// Decode the incoming result from ps3 format.
        /// </summary>
        /// <param name="encodedResult">the PS3 result</param>
        /// <returns>the decoded result</returns>
        private MsgBt DecodeMessageDialogBoxToPS3Format(string encodedResult)
        {
            #region Structure
            /*
                <OpenScreenMessageInModalWindowRet result="[eMsgButton_Ok|eMsgButton_Cancel|eMsgButton_Yes|eMsgButton_No|eMsgButton_Retry|eMsgButton_Abort|eMsgButton_Ignore|eMsgButton_NoButton]" 
                                                   status="[eOpenScreenWindowStatus_Cancel|eOpenScreenWindowStatus_Success]" 
                                                    />   
            */
            #endregion
            XmlReader reader = Reading.CreateXmlReader(encodedResult, true, true, true);

            // goes to the OpenScreenMessageInModalWindowRet node
            reader.ReadToFollowing("OpenScreenMessageInModalWindowRet");

            //getting the return value. As no eMsgButton_NoButton, rename it in eMsgButton_Ok
            string result = reader.GetAttribute("result");
            MsgBt messageBoxDialogResult;

            // NoButton, in any letter case, maps to MsgBt.Ok.
            if ("nobutton".Equals(result, StringComparison.InvariantCultureIgnoreCase))
            {
                messageBoxDialogResult = MsgBt.Ok;
            }
            else
            {
                // Replace is case-sensitive and removes only a lowercase "button". Enum.Parse is
                // also case-sensitive, and a name MsgBt does not define throws ArgumentException.
                result = result.Replace("button", "");
                messageBoxDialogResult = (MsgBt)Enum.Parse(typeof(MsgBt), result);
            }

            return messageBoxDialogResult;
        }
        #endregion
        #endregion

        #region Services management
        /// <summary>
        /// Execute a function service for an id
        /// </summary>
        /// <param name="functionId">the function id</param>
        /// <param name="asynchronousServiceLauncher">the IAsynchronousServiceLauncher which launched the service</param>
        /// <returns>the result</returns>
        public bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher asynchronousServiceLauncher)
        {
            bool result = false;
            if (functionsIds.ContainsKey(functionId))
            {
                FunctionDatas functionDatas = functionsIds[functionId];

                // The graphical registration is checked first, so a service registered both ways
                // opens as an embedded window.
                if (servicesManager.GraphicalServiceRegistered(functionDatas.ServiceId))
                {
                    string encodedParameters = EncodeOpenEmbeddedWindowToPS3Format(functionDatas.DTMId);
                    string resultCode = servicesManager.ExecuteExternalService("OpenScreenInEmbbeddedWindow", encodedParameters);
                    result = DecodeOpenEmbeddedWindowToPS3Format(resultCode);
                }
                else if (servicesManager.AsynchronousServiceRegistered(functionDatas.ServiceId))
                {
                    result = servicesManager.Start(functionDatas.ServiceId, asynchronousServiceLauncher);
                }
                else
                {
                    // A known function whose service is neither graphical nor asynchronous throws,
                    // with its id in the message. An unknown function id returns false without
                    // throwing.
                    throw new Exception("Function Unknown : %1".Replace("%1", functionId));
                }
            }

            return result;
        }

        /// <summary>
        /// Execute the function asynchroneous service in the pss format
        /// </summary>
        /// <param name="functionId">the function id</param>
        /// <param name="asynchronousServiceLauncher">the IAsynchronousServiceLauncher which launched the service</param>
        /// <param name="serviceResult">the service result</param>
        /// <returns></returns>
        public bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher asynchronousServiceLauncher, out ServiceResult serviceResult)
        {
            bool result = false;
            // Success stays the default unless the asynchronous path sets it; the embedded window
            // path never changes it.
            serviceResult = ServiceResult.Success;
            if (functionsIds.ContainsKey(functionId))
            {
                FunctionDatas functionDatas = functionsIds[functionId];

                if (servicesManager.GraphicalServiceRegistered(functionDatas.ServiceId))
                {
                    string encodedParameters = EncodeOpenEmbeddedWindowToPS3Format(functionDatas.DTMId);
                    string resultCode = servicesManager.ExecuteExternalService("OpenScreenInEmbbeddedWindow", encodedParameters);
                    result = DecodeOpenEmbeddedWindowToPS3Format(resultCode);
                }
                else if (servicesManager.AsynchronousServiceRegistered(functionDatas.ServiceId))
                {
                    result = servicesManager.Start(functionDatas.ServiceId, asynchronousServiceLauncher, out serviceResult);
                }
                else
                {
                    throw new Exception("Function Unknown : %1".Replace("%1", functionId));
                }
            }

            return result;
        }

        /// <summary>
        /// Encode the embedded window opening parameters in the ps3 format
        /// </summary>
        /// <param name="functionId">the function DTM id</param>
        /// <returns>the xml structured parameters</returns>
        private string EncodeOpenEmbeddedWindowToPS3Format(int functionId)
        {
            #region Structure
            /*
            <OpenScreenInEmbbeddedWindowArgs functionId="9" operationPhase="[none|preProcessingPhase|postProcessingPhase|NA]" />
            */
            #endregion

            // Create XML document
            XmlDocument doc = new XmlDocument();

            // OpenScreenInEmbbeddedWindowArgs
            XmlElement windowScreen = doc.CreateElement(IN_EMBBEDDED_WINDOW_ROOT_NODE);
            windowScreen.SetAttribute(IN_FUNCTION_ID, functionId.ToString());
            // The operation phase is sent as is, so an empty phase arrives as operationPhase="".
            windowScreen.SetAttribute(IN_OPERATION_PHASE_ATT, operationPhaseAttribute.AsString());
            doc.AppendChild(windowScreen);

            return windowScreen.OwnerDocument.InnerXml;
        }

        /// <summary>
        /// Decode the ps3 format and returns the result
        /// </summary>
        /// <param name="encodedResult">the PS3 result</param>
        /// <returns>the decoded result</returns>
        private bool DecodeOpenEmbeddedWindowToPS3Format(string encodedResult)
        {
            #region Structure
            /*
                <OpenScreenInEmbbeddedWindowRet success="[false|true]"/>                                                      
            */
            #endregion

            XmlReader reader = Reading.CreateXmlReader(encodedResult, true, true, true);

            // goes to the OpenScreenInEmbbeddedWindowRet node
            reader.ReadToFollowing(OUT_EMBBEDDED_WINDOW_ROOT_NODE);

            return bool.Parse(reader.GetAttribute(SUCCESS_RESULT_ATT));
        }

        #endregion

        private FunctionDatas GetFunctionByName(string name)
        {
            FunctionDatas result = null;
            foreach (var i in functionsModels)
            {
                // The loop has no break, so when several models hold the same id, the last one
                // visited in dictionary order wins.
                if (i.Value.ContainsKey(name)) { result = i.Value[name]; }
            }
            return result;
        }
        public void DisableFunctions(string[] functionsNames)
        {
            foreach (string func in functionsNames)
            {
                FunctionDatas datas = GetFunctionByName(func);
                if (datas != null)
                    ChangeFunctionAttributeValue(datas, "Status.enabled", "false");                    
            }

            // Each attribute change has already notified through its subscription; this sends one
            // more list change after the whole batch.
            NotifyFunctionsListChange();
        }

        public void EnableFunctions(string[] functionsNames)
        {
            foreach (string func in functionsNames)
            {
                FunctionDatas datas = GetFunctionByName(func);
                if (datas != null)
                    ChangeFunctionAttributeValue(datas, "Status.enabled", "true");                    
            }
        }

        public void HideFunctions(string[] functionsNames)
        {
            foreach (string func in functionsNames)
            {
                FunctionDatas datas = GetFunctionByName(func);
                if (datas != null)
                    ChangeFunctionAttributeValue(datas, "Status.hidden", "true");
            }
        }

        public void ShowFunctions(string[] functionsNames)
        {
            foreach (string func in functionsNames)
            {
                FunctionDatas datas = GetFunctionByName(func);
                if (datas != null)
                    ChangeFunctionAttributeValue(datas, "Status.hidden", "false");
            }
        }

    }
}
