/*
 * Exercises dialog box functions: the boxes a GUI manager declares for one UI owner become hidden
 * functions bound to their services, and the display calls open them through modal window
 * services. The test registers those services as lambdas that record their arguments and return
 * whatever reply a captured local holds, so one service can answer with success, failure and an
 * empty reply in turn. After each call the brick's provided PrivateDialogBorderStyle information
 * is read to check the border chosen for that kind of box.
 */
#region Class's using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
//
using GUILibraryInterfaces.DialogBox;
using GUIManager.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.FM.Example;
using Xunit;
#endregion

namespace RENLAVO.FM.Tests
{
    /// <summary>
    /// Dialog box functions, dialog, safety, file and message boxes
    /// </summary>
    public class DialogBoxTests
    {
        #region Class 's constants
        const string _SettingsDialogBox = "Settings.Dialog";
        const string _SafetyDialogBox = "SafetyPopup.GenericSafetyDialogBox";
        const string _ModalWindowService = "OpenScreenInModalWindow";
        /// <summary>
        /// Reply the modal window stubs give for a successful opening.
        /// </summary>
        const string _ModalWindowSuccess = "<OpenScreenInModalWindowRet success=\"true\"/>";
        #endregion

        /// <summary>
        /// Boots the brick with dialog box functions of the host's dialog boxes
        /// </summary>
        private static Host BootWithDialogBoxes(params string[] dialogBoxesNames)
        {
            Host host = Booting.Example();
            OwnerUI uiOwner = new OwnerUI("DeviceView");
            // Boxes are declared before RegisterDialogBoxFunctions so that the registration finds
            // them; each title is the box name plus " title".
            foreach (string dialogBoxName in dialogBoxesNames)
            {
                host.guiManager.DeclareDialogBox(uiOwner, dialogBoxName, dialogBoxName + " title");
            }
            host.brick.functionsProvider.RegisterDialogBoxFunctions("Example", uiOwner);
            return host;
        }

        [Fact]
        public void DialogBoxFunctionsAreListedHiddenAndBoundToTheirServiceUntilUnregistered()
        {
            Host host = Booting.Example();
            IFunctionsProvider functionsProvider = host.brick.functionsProvider;
            OwnerUI uiOwner = new OwnerUI("DeviceView");
            host.guiManager.DeclareDialogBox(uiOwner, _SettingsDialogBox, "Settings");
            // A box of another owner, which must not become a function, as checked after
            // registering.
            host.guiManager.DeclareDialogBox(new OwnerUI("Other"), "Other.Dialog", "Other");
            // Registered so the test can check that unregistering the functions also unregisters
            // this service.
            host.servicesManager.RegisterGraphicalService(_SettingsDialogBox);

            functionsProvider.RegisterDialogBoxFunctions("Example", uiOwner);
            XElement dialogBoxFunction = Booting.Function(host, _SettingsDialogBox);
            // The label comes from the declared title, help from the box name, and hasGUI is set.
            Assert.Equal(new[] { "Settings", _SettingsDialogBox, "true" }, new[] { "label", "help", "hasGUI" }.Select(name => (string)dialogBoxFunction.Attribute(name)));
            Assert.Equal("true", (string)dialogBoxFunction.Element("Status").Attribute("hidden"));
            // The id is read from the list, not fixed in the test, and used to ask the bound
            // service.
            int functionId = (int)dialogBoxFunction.Attribute("functionId");
            Assert.Equal("<GetServiceIdRet serviceId=\"Settings.Dialog\"/>", functionsProvider.GetFunctionService(functionId));
            Assert.Null(Booting.Function(host, "Other.Dialog"));

            functionsProvider.UnregisterDialogBoxFunctions("Example", uiOwner);
            Assert.Null(Booting.Function(host, _SettingsDialogBox));
            Assert.False(host.servicesManager.GraphicalServiceRegistered(_SettingsDialogBox));

            // Registering again after unregistering must bring the function back.
            functionsProvider.RegisterDialogBoxFunctions("Example", uiOwner);
            Assert.NotNull(Booting.Function(host, _SettingsDialogBox));
        }

        [Fact]
        public void ComplexDialogBoxOpensInAModalWindowWithItsBorderStyle()
        {
            Host host = BootWithDialogBoxes(_SettingsDialogBox);
            IFunctionsProvider functionsProvider = host.brick.functionsProvider;
            // Read once; its Value is checked after each display call.
            ArchitectureLayer.Informations.Information borderStyle = host.kernel.GetProvidedInformation(host.brick, "PrivateDialogBorderStyle");
            string reply = _ModalWindowSuccess;
            string screenArguments = null;
            // The stub keeps the arguments it got and answers with the current value of reply.
            host.servicesManager.RegisterExternalService(_ModalWindowService, arguments =>
            {
                screenArguments = arguments;
                return reply;
            });

            // The call returns its own arguments, selects no border, and since no list had been
            // asked yet the phase sent is notSupported.
            Assert.Equal(new object[] { 1, "a" }, functionsProvider.DisplayComplexDialogBoxNoBorder(_SettingsDialogBox, 1, "a"));
            Assert.Equal("false", borderStyle.Value);
            Assert.Equal("<OpenScreenInModalWindowArgs functionId=\"4\" operationPhase=\"notSupported\" />", screenArguments);

            // Asking the list stores the phase none, which the next opening sends instead of
            // notSupported.
            Booting.FunctionsList(host);
            reply = "<OpenScreenInModalWindowRet success=\"false\"/>";
            // A false success makes the call return null, yet the box's result stays readable from
            // the GUI manager as { 2 }.
            Assert.Null(host.brick.DisplayComplexDialogBox(_SettingsDialogBox, 2));
            Assert.Equal("true", borderStyle.Value);
            Assert.Equal("<OpenScreenInModalWindowArgs functionId=\"4\" operationPhase=\"none\" />", screenArguments);
            Assert.Equal(new object[] { 2 }, host.guiManager.GetDialogBoxResult(_SettingsDialogBox));

            // An undeclared box gives null rather than an exception.
            Assert.Null(functionsProvider.DisplayComplexDialogBox("Unknown.Dialog"));
            reply = "";
            // An empty reply makes the call throw an Exception naming the box.
            Assert.Equal("DisplayComplexDialogBox failed : Settings.Dialog", Assert.Throws<Exception>(() => functionsProvider.DisplayComplexDialogBox(_SettingsDialogBox)).Message);
        }

        [Fact]
        public void SafetyPopupsOpenBorderlessAndFileDialogBoxBordered()
        {
            Host host = BootWithDialogBoxes(_SafetyDialogBox, "FileDialog.Open");
            IFunctionsProvider functionsProvider = host.brick.functionsProvider;
            ArchitectureLayer.Informations.Information borderStyle = host.kernel.GetProvidedInformation(host.brick, "PrivateDialogBorderStyle");
            // This stub always reports success, so every result here depends only on the arguments
            // passed.
            host.servicesManager.RegisterExternalService(_ModalWindowService, arguments => _ModalWindowSuccess);
            SafetyParams safetyParams = new SafetyParams(SafetyParams.eSafetyType.Warning, "Warning", SafetyParams.ePopupButtonType.Ok, "hazard", "avoidance", "consequence", "action");
            FileDialogSettings fileDialogSettings = new FileDialogSettings { FileDialogId = "FileDialog.Open" };
            // Held as object and passed as such, so the same value appears in the expected arrays.
            object buttonType = SafetyParams.ePopupButtonType.Ok_Cancel;

#pragma warning disable CS0618
            // The obsolete overloads, whose CS0618 warnings are suppressed around them, still
            // return their arguments in order.
            Assert.Equal(new object[] { safetyParams }, functionsProvider.DisplaySafetyPopup(safetyParams));
            Assert.Equal(new object[] { "hazard", buttonType }, functionsProvider.DisplaySafetyPopupParameter("hazard", buttonType));
#pragma warning restore CS0618
            // Overloads with a leading bool return it as the first element.
            Assert.Equal(new object[] { true, safetyParams }, functionsProvider.DisplaySafetyPopup(true, safetyParams));
            Assert.Equal(new object[] { true, "hazard", buttonType }, functionsProvider.DisplaySafetyPopupParameter(true, "hazard", buttonType));
            Assert.Equal(new object[] { safetyParams }, host.brick.DisplaySafetyPopup(safetyParams));
            Assert.Equal(new object[] { "hazard", buttonType }, host.brick.DisplaySafetyPopupParameter("hazard", buttonType));
            // Safety popups leave the border style at false, whichever overload opened them.
            Assert.Equal("false", borderStyle.Value);

            Assert.Equal(new object[] { fileDialogSettings }, functionsProvider.DisplayFileDialogBox(fileDialogSettings));
            // The file dialog box switches the border style to true.
            Assert.Equal("true", borderStyle.Value);
            Assert.Equal(new object[] { fileDialogSettings }, host.brick.DisplayFileDialogBox(fileDialogSettings));
        }

        [Fact]
        public void MessageDialogBoxOpensInAModalWindowAndGivesTheButton()
        {
            Host host = Booting.Example();
            string reply = "<OpenScreenMessageInModalWindowRet result=\"Yes\"/>";
            string screenArguments = null;
            host.servicesManager.RegisterExternalService("OpenScreenMessageInModalWindow", arguments =>
            {
                screenArguments = arguments;
                return reply;
            });
            MsgConf settings = new MsgConf(MsgIco.Question, MsgStyle.YesNo, MsgBt.No, "Save?");

            // The arguments carry icon, buttons, default button and title from MsgConf, and one
            // TextLine element per text line in list order; the Yes reply becomes MsgBt.Yes.
            Assert.Equal(MsgBt.Yes, host.brick.functionsProvider.DisplayMessageDialogBox(settings, new List<string> { "Save the", "changes?" }));
            Assert.Equal("<OpenScreenMessageInModalWindowArgs iconType=\"Question\" buttonsList=\"YesNo\" defaultButton=\"No\" title=\"Save?\"><TextLine value=\"Save the\" /><TextLine value=\"changes?\" /></OpenScreenMessageInModalWindowArgs>", screenArguments);

            reply = "<OpenScreenMessageInModalWindowRet result=\"nobutton\"/>";
            // A nobutton reply is read as MsgBt.Ok.
            Assert.Equal(MsgBt.Ok, host.brick.DisplayMessageDialogBox(settings, null));
            // A null text list still sends one TextLine, with an empty value.
            Assert.Single(XElement.Parse(screenArguments).Elements("TextLine"), textLine => (string)textLine.Attribute("value") == "");
        }
    }
}
