#region Class's using
using System;
using System.Collections.Generic;
using System.Xml;
//
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Architecture.ElementsProvider;
using ArchitectureLayer.Services;
//
using DependenciesEngine;
//
using GUIManager.Architecture;
using GUILibraryInterfaces.DialogBox;
//
using ParametersManager.Architecture;
#endregion

#region Class's NameSpace

namespace RENLAVO.FM.Architecture
{

    #region Class's signature
    /// <summary>
    /// brick class for : FunctionsManager
    /// <para>Class's functions : manage rules between behaviors</para>
    /// </summary>
    #endregion
    public class FunctionsManagerBrick : Brick
    {
        #region Class 's constants

        /// <summary>
        /// Path of the XML schema used to validate the context
        /// </summary>
        const string _ContextXmlValidationSchemaName = @".\data\Schemas\DtmFmk\DeviceDomain\FunctionsManager\DD.FM.context.xsd";

        /// <summary>
        /// These two names are joined into the XPath used by OnLoadContext. Both are looked up
        /// under the context element itself, not under FunctionsManagerDatas.
        /// </summary>
        const string _DependenciesFilesPathsXmlNodesName = @"DependenciesEngineFilesPaths";
        const string _DependenciesFilesPathXmlNodeName = @"DependenciesEngineFilesPath";
        
        /// <summary>
        /// OnLoadContext reads this element and its children without null checks, so a context
        /// without them throws instead of reporting an invalid context.
        /// </summary>
        const string _FMDatasXmlNodeName = @"FunctionsManagerDatas";
        const string _FMDatasModelDatasXmlNodeName = @"DatasModelDatas";
        const string _FMDatasModelIdXmlAttributeName = @"modelId";

        /// <summary>
        /// Both attributes of this element are read unconditionally, so a context must carry both
        /// of them.
        /// </summary>
        const string _FMUseContextDatasXmlNodeName = @"UseContext";
        const string _FMUserProfileAttributePathDatasXmlAttributeName = @"userProfilePath";
        const string _FMOperationPhaseAttributePathDatasXmlAttributeName = @"operationPhasePath";
        //------------------------------
        const string _FunctionsManagerPortName = @"FunctionsProvider";

        /// <summary>
        /// This text is appended to FullId. For a brick "FM1", the reported message reads "FM1 : FM
        /// context not valid".
        /// </summary>
        const string _ErrorMessageBrickContextNotValid = @" : FM context not valid";
        #endregion

        #region Class's members
        /// <summary>
        /// OnLoadContext fills this list and the first Start reads it. Entries are only appended,
        /// so loading the context twice would list each file twice.
        /// </summary>
        private readonly List<string> dependenciesEngineFilesPaths = new List<string>();

        /// <summary>
        /// This flag is set by the first Start and never reset, so a Stop then Start cycle does not
        /// reload the dependency files.
        /// </summary>
        private bool dependenciesAreLoaded;
        #endregion

        #region Class 's properties
        /// <summary>
        /// Properties wich represent the functions provider functional port.
        /// </summary>
        [ProvidedPort(_FunctionsManagerPortName)]
        public IFunctionsProvider functionsProvider;
        //-------------------------------------------
        /// <summary>
        /// Properties wich represent the parameters manager functional port.
        /// </summary>
        const string _ParametersManagerPortName = @"ParametersManager";
        /// <summary>
        /// Initializing copies this port without a null check and hands it to the dependencies
        /// engine.
        /// </summary>
        [ConsumedPort(_ParametersManagerPortName, InitializationRequired.Compulsory)]
        public IParametersManagerPort parametersManager;
        //--------------------------------------------
        const string _DependenciesEnginePortName = @"DependenciesEngine";
        /// <summary>
        /// Initializing registers the parameters manager as an attribute provider on this engine,
        /// and PortReleasing unregisters it.
        /// </summary>
        [ConsumedPort(_DependenciesEnginePortName, InitializationRequired.Compulsory)]
        public DependenciesEngine.IDependenciesEngine dependenciesEngine;
        //--------------------------------------------
        /// <summary>
        /// Properties wich represent the GUI manager functional port.
        /// </summary>
        const string _GUIManagerPortName = @"GUIManagerPort";
        [ConsumedPort(_GUIManagerPortName, InitializationRequired.Compulsory)]
        public IGUIManagerPort guiManager;
        #endregion

        #region Class's attributes
        /// <summary>
        /// This field is created in Loading and cleared in Releasing. Start, Stop and every
        /// forwarding method dereference it, so they only work between those two steps.
        /// </summary>
        RENLAVO.FM.FunctionsManager.FunctionsManager functionsManager;
        /// <summary>
        /// This data is filled in two steps. OnLoadContext sets the model id and the two attribute
        /// paths, then Initializing adds the references and passes the whole to Initialize. The
        /// context must therefore be loaded before Initializing runs.
        /// </summary>
        RENLAVO.FM.FunctionsManager.FunctionsManager.InitializationDatas fMInitializationDatas;

        /// <summary>
        /// The attribute marks this field as information the brick provides. Its value is created
        /// in Loading.
        /// </summary>
        [ProvidedInformation]
        private RENLAVO.FM.Information.PrivateDialogBorderStyleInfo privateDialogBorderStyleInfo;
        #endregion

        #region Class's constructors
        #endregion

        #region Class 's methods
        /// <summary>
        /// Called by the kernel to load any internal (private) data.
        /// <para>No function's call to any brick is allowed when this method is called.</para>
        /// <para>The initialization step cannot be done by the module in the loading step.</para>
        /// <param name="architectureElementConfiguration">Architecture element configuration datas as defined in the configuration files : model and customization</param>
        /// </summary>
        protected override void Loading(System.Xml.XmlDocument architectureElementConfiguration)
        {
            // Create the model
            functionsManager = new FunctionsManager.FunctionsManager(this);
            // The model itself is the provided port, so consumers of FunctionsProvider reach the
            // same instance that the forwarding methods below use.
            functionsProvider = functionsManager;

            // Create private information that's can be provided by the brick
            privateDialogBorderStyleInfo = new Information.PrivateDialogBorderStyleInfo(this);

            // Set private information
            functionsManager.DialogBorderStyleInfo = privateDialogBorderStyleInfo;
        }

        /// <summary>
        /// Called by the kernel to initialize the brick by another brick.
        /// </summary>
        protected override void Initializing()
        {
            // The context fields set earlier by OnLoadContext are kept; only the references known
            // at this point are added.
            this.fMInitializationDatas.kernel = kernel;
            this.fMInitializationDatas.brickFullId = FullId;
            this.fMInitializationDatas.parametersManager = parametersManager;
            this.fMInitializationDatas.dependenciesEngine = dependenciesEngine;
            this.fMInitializationDatas.guiManager = guiManager;
            this.fMInitializationDatas.servicesManager = kernel.ServicesManager;
            functionsManager.Initialize(this.fMInitializationDatas);
            // This registration is undone in PortReleasing.
            this.dependenciesEngine.RegisterAttributeProvider(this.parametersManager);
        }

        /// <summary>
        /// Called by the kernel to load brick's datas.
        /// </summary>
        protected override void LoadingData(System.Xml.XmlElement dataElement)
        {
        }

        /// <summary>
        /// Called by the kernel to release the brick.
        /// </summary>
        protected override void Releasing()
        {
            // Once both fields are cleared, Start, Stop or any forwarding method would throw
            // NullReferenceException.
            this.functionsProvider = null;
            functionsManager = null;
        }

        /// <summary>
        /// Call by the kernel to save brick's datas.
        /// </summary>
        protected override void Saving(System.Xml.XmlElement savedDataElement)
        {
        }


        /// <summary>
        /// Called by the kernel when a needed port is released.
        /// </summary>
        protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort)
        {
            // The port id is ignored. Whichever consumed port is released, the parameters manager
            // is unregistered, but only while both references are still set.
            if (this.dependenciesEngine != null && this.parametersManager != null)
            {
                this.dependenciesEngine.UnregisterAttributeProvider(this.parametersManager);
            }
        }

        /// <summary>
        /// Called by the kernel when informations have been added or removed to the observed domain.
        /// </summary>
        protected override void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations)
        {
        }

        /// <summary>
        /// Called by the kernel when a remote domain has been added.
        /// </summary>
        protected override void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList)
        {
        }

        /// <summary>
        /// Called by the kernel when a remote domain has been removed.
        /// </summary>
        protected override void RemoteDomainRemoved(string removedRemoteDomainId)
        {
        }
        //------------------------------------------------------------------------

        /// <summary>
        /// Called by the kernel before the attribute provider are removed.
        /// </summary>
		public override void BeforeRelease(){}

        /// <summary>
        /// Called by the kernel when the solution is running.
        /// <para>Should be used to arm behaviors or to create threads...</para>
        /// </summary>
        public override void Start()
        {
            // Dependency files load only on the first Start, after the context and Initializing
            // have supplied the paths and the engine. Later starts only re-enable notifications.
            if (!this.dependenciesAreLoaded)
            {
                LoadDependenciesFiles();
                // The flag is set even when some files were absent, because LoadDependenciesFile
                // skips them without any error.
                this.dependenciesAreLoaded = true;
            }

            functionsManager.EnableNotifications(true);
        }
		
        /// <summary>
        /// Called by the kernel when the solution is stopped.
        /// <para>Should be used to unarmed behaviors or to stop threads...</para>
        /// </summary>
        public override void Stop()
        {
            // Only notifications are turned off; the dependency files already loaded stay in the
            // engine.
            functionsManager.EnableNotifications(false);
        }
        //------------------------------------------------------------------------

        #region Context methods
        /// <summary>
        /// Called to load the context.
        /// </summary>
        /// <param name="elementContext">Element context</param>
        protected override void OnLoadContext(System.Xml.XmlElement elementContext)
        {
            // A null context leaves the context fields of the initialization data unset and the
            // path list empty, and no error is reported.
            if (elementContext != null)
            {                
                bool mustProcess = true;

                // Vérify context using schema
                if (kernel.FilesManager.DataFolderZipped == false)
                {
                    // The context is copied into its own document so that it is validated as a
                    // document root. When the data folder is zipped, this check is skipped and the
                    // context is processed as is.
                    XmlDocument xmlDocument = new XmlDocument
                    {
                        InnerXml = elementContext.OuterXml
                    };
                    // A null target namespace makes the schema set take the namespace declared in
                    // the schema itself.
                    xmlDocument.Schemas.Add(null, kernel.GetFullAbsoluteDataPath(null, _ContextXmlValidationSchemaName));
                    XmlValidationState xmlValidationState = new XmlValidationState();
                    // Because a handler is given, Validate reports problems through it instead of
                    // throwing. Any warning or error makes IsValid false.
                    xmlDocument.Validate(xmlValidationState.ValidationEventHandler);
                    mustProcess = xmlValidationState.IsValid;
                }

                if (mustProcess)
                {
                    // Datas
                    XmlNode root = elementContext.SelectSingleNode(_FMDatasXmlNodeName);

                    // Datas Model Datas
                    XmlNode functionsManagerDatas = root.SelectSingleNode(_FMDatasModelDatasXmlNodeName);
                    // A missing DatasModelDatas element or modelId attribute throws
                    // NullReferenceException here rather than raising the critical error below.
                    this.fMInitializationDatas.functionsManagerDatasModelId =
                        functionsManagerDatas.Attributes[_FMDatasModelIdXmlAttributeName].Value;

                    // Use context
                    XmlNode useContextDatas = root.SelectSingleNode(_FMUseContextDatasXmlNodeName);
                    // The same applies to UseContext and its two attributes.
                    this.fMInitializationDatas.userProfileAttributePath =
                        useContextDatas.Attributes[_FMUserProfileAttributePathDatasXmlAttributeName].Value;
                    this.fMInitializationDatas.operationPhaseAttributePath =
                        useContextDatas.Attributes[_FMOperationPhaseAttributePathDatasXmlAttributeName].Value;

                    // Dependencies engine files paths
                    XmlNodeList dependenciesEngineFilesPathsNodesList = elementContext.SelectNodes(_DependenciesFilesPathsXmlNodesName + ConstantValues._XPathElementSeparator + _DependenciesFilesPathXmlNodeName);
                    for (int loop = 0, loopMax = dependenciesEngineFilesPathsNodesList.Count; loop < loopMax; loop++)
                    {
                        // The path is read with InnerXml, so escaped characters keep their entity
                        // text: a path written as a&amp;b yields "a&amp;b".
                        string filesPath = kernel.GetFullAbsoluteDataPath(this, dependenciesEngineFilesPathsNodesList[loop].InnerXml);
                        dependenciesEngineFilesPaths.Add(filesPath);
                    }
                }
                else
                {
                    // The error is reported as critical, but the method still returns normally.
                    // The initialization data keeps its defaults and no dependency file paths are
                    // recorded.
                    kernel.ServicesManager.NotifyError(ErrorLevel.CriticalError, FullId + _ErrorMessageBrickContextNotValid);
                }
            }
        }
        /// <summary>
        /// This class collects the outcome of one Validate call. The result is valid until the
        /// handler receives any validation event.
        /// </summary>
        private class XmlValidationState
        {
            /// <summary>
            /// This is false until the handler is first read, so IsValid read before that reports
            /// invalid.
            /// </summary>
            private bool isValid;

            internal System.Xml.Schema.ValidationEventHandler ValidationEventHandler
            {
                get
                {
                    // Reading the handler resets the state, so take the handler just before
                    // Validate and read IsValid only after Validate has returned.
                    isValid = true;
                    return (new System.Xml.Schema.ValidationEventHandler(InternalValidationEventHandler));
                }
            }

            internal bool IsValid
            {
                get { return isValid; }
            }

            private void InternalValidationEventHandler(Object sender, System.Xml.Schema.ValidationEventArgs eventArguments)
            {
                isValid = false;
            }
        }
        #endregion Context methods

        /// <summary>
        /// Called by the kernel when a consumed port has been initialized.
        /// </summary>
        protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort)
        {
        }
        #endregion

        #region functions methods

        /// <summary>
        /// Files are loaded in context order, and paths that do not exist are skipped without an
        /// error.
        /// </summary>
        private void LoadDependenciesFiles()
        {
            for (int loop = 0, loopLength = this.dependenciesEngineFilesPaths.Count; loop < loopLength; loop++)
            {
                LoadDependenciesFile(this.dependenciesEngineFilesPaths[loop]);
            }
        }

        private void LoadDependenciesFile(string filePath)
        {
            bool fileExists;
            // A zipped data folder is checked through the files manager, while a plain one is
            // checked directly on disk.
            if (this.kernel.FilesManager.DataFolderZipped)
            {
                fileExists = kernel.FilesManager.IsFileExist(filePath);
            }
            else
            {
                fileExists = System.IO.File.Exists(filePath);
            }
            if (!fileExists)
            {
                return;
            }
            this.dependenciesEngine.LoadDependenciesFile(filePath, true);
        }

        /// <summary>
        /// Display a pop-up dialog box.
        /// <param name="panelId">Manager panel</param>
        /// <param name="userData">User's datas</param>
        /// </summary>
        public object[] DisplayComplexDialogBox(string panelId, params object[] userData)
        {
            return functionsManager.DisplayComplexDialogBox(panelId, userData);
        }

        public object[] DisplayComplexDialogBoxNoBorder(string panelId, params object[] userData)
        {
            return functionsManager.DisplayComplexDialogBoxNoBorder(panelId, userData);
        }

        public MsgBt DisplayMessageDialogBox(MsgConf settings, List<string> textLinesList)
        {
            return functionsManager.DisplayMessageDialogBox(settings, textLinesList);
        }

        public object[] DisplaySafetyPopup(SafetyParams safetyParams)
        {
            // The panel receives a single user data item: the safety parameters.
            return DisplayComplexDialogBoxNoBorder("SafetyPopup.GenericSafetyDialogBox", new object[] { safetyParams });
        }

        public object[] DisplaySafetyPopupParameter(object safetyMessagesSafetyParameter, object ePopupButtonType)
        {
            // The panel receives two user data items, in this order: the message parameter, then
            // the button type.
            return DisplayComplexDialogBoxNoBorder("SafetyPopup.GenericSafetyDialogBox", new object[] { safetyMessagesSafetyParameter, ePopupButtonType });
        }

        public object[] DisplayFileDialogBox(FileDialogSettings fileDialogSettings)
        {
            // The settings name the dialog to show and are also its single user data item.
            return DisplayComplexDialogBox(fileDialogSettings.FileDialogId, new object[] { fileDialogSettings });
        }

        public void SuspendAllFunctions()
        {
            functionsManager.SuspendAllFunctions();
        }

        public void RestoreAllFunctions()
        {
            functionsManager.RestoreAllFunctions();
        }

        public bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher asynchronousServiceLauncher)
        {
            return functionsManager.ExecuteFunctionId(functionId, asynchronousServiceLauncher);
        }
        #endregion
    }
}
#endregion
