/*
 * Covers functions models and the XML functions list built from them: loading a second model from
 * files, from string buffers or from resources of the test assembly, each with its dependencies,
 * then unloading it; the list's root group and the separators between models; reading and changing
 * function states by dotted path; enabling, disabling, hiding, showing, suspending and prohibiting
 * functions; FunctionsListChanged notifications held until allowed; and the user profile acting
 * through dependency rules. Each test boots its own Example host and reads the list through the
 * Booting helpers, which parse GetFunctionsList output and find functions by name.
 */
#region Class's using
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
//
using RENLAVO.FM.Architecture;
using RENLAVO.FM.Example;
using Xunit;
#endregion

namespace RENLAVO.FM.Tests
{
    /// <summary>
    /// Functions models, the functions list, states, notifications and the user profile
    /// </summary>
    public class FunctionsListTests
    {
        #region Class 's constants
        const string _FunctionsListChanged = "FunctionsListChanged";
        /// <summary>
        /// Relative to the data directory and resolved through the kernel's GetFullAbsoluteDataPath
        /// before reading.
        /// </summary>
        const string _SecondModelPath = @"data\Second.functions.xml";
        const string _SecondDependenciesPath = @"data\Second.dependencies.xml";
        #endregion

        [Fact]
        public void FunctionsModelLoadsFromFileBufferAndResourceWithItsDependenciesAndUnloads()
        {
            Host host = Booting.Example();
            IFunctionsProvider functionsProvider = host.brick.functionsProvider;
            // a model loaded before the brick may be loaded once more
            functionsProvider.LoadFunctionsModelFile("Example", null, null);
            Assert.NotNull(Booting.Function(host, "open"));
            // Three ways to load the same Second model; each is followed by an unload, so every
            // way starts again from Example alone.
            Action[] loadings =
            {
                () => functionsProvider.LoadFunctionsModelFile("Second", host.kernel.GetFullAbsoluteDataPath(null, _SecondModelPath), host.kernel.GetFullAbsoluteDataPath(null, _SecondDependenciesPath)),
                () => functionsProvider.LoadFunctionsModelBuffer("Second", File.ReadAllText(host.kernel.GetFullAbsoluteDataPath(null, _SecondModelPath)), File.ReadAllText(host.kernel.GetFullAbsoluteDataPath(null, _SecondDependenciesPath))),
                () => functionsProvider.LoadFunctionsModelBuffer("Second", "RENLAVO.FM.Tests", "data/Second.functions.xml", "data/Second.dependencies.xml")
            };

            foreach (Action loading in loadings)
            {
                loading();
                // the rule of the model's dependencies hides Measure but for experts
                Assert.Equal("true", Booting.State(host, "measure", "hidden"));
                // its dialog box function is bound to its service, once more after each unloading
                int settingsId = (int)Booting.Function(host, "settings").Attribute("functionId");
                // The settings id is read from the list each round, and the binding must hold
                // after each reload.
                Assert.Equal("<GetServiceIdRet serviceId=\"Settings\"/>", functionsProvider.GetFunctionService(settingsId));

                functionsProvider.UnloadFunctionsModel("Second");
                // Unloading Second removes only its functions; Example's remain.
                Assert.Null(Booting.Function(host, "measure"));
                Assert.NotNull(Booting.Function(host, "open"));
            }
        }

        [Fact]
        public void FunctionsListHoldsEachModelBetweenSeparatorsAndSavesTheOperationPhase()
        {
            Host host = Booting.Example();
            IFunctionsProvider functionsProvider = host.brick.functionsProvider;
            // Loaded from resources with no dependencies, passed as null.
            functionsProvider.LoadFunctionsModelBuffer("Second", "RENLAVO.FM.Tests", "data/Second.functions.xml", null);
            // Third holds only an empty group; the expected list below shows it adds neither a
            // function nor a separator.
            functionsProvider.LoadFunctionsModelBuffer("Third", "<Model id=\"Third\"><Configuration id=\"Buttons\"><Configuration id=\"ThirdFunctions\"><Attribute id=\"RENLAVO.FM.Type\" value=\"FunctionsGroup\"/></Configuration></Configuration></Model>", null);

            XElement functionsList = XElement.Parse(functionsProvider.GetFunctionsList("postProcessingPhase"));

            XElement rootGroup = functionsList.Element("Functions");
            // The root group itself has empty label, name and help.
            Assert.Equal(new[] { "", "", "" }, new[] { "label", "name", "help" }.Select(name => (string)rootGroup.Attribute(name)));
            // Example's functions, a separator, Second's functions, a separator; the reports entry
            // is Second's, as its report child shows.
            Assert.Equal(new[] { "open", "calibrate", "tools", "print", "", "measure", "reports", "settings", "" }, rootGroup.Elements().Select(element => (string)element.Attribute("name")));
            XElement[] separators = rootGroup.Elements().Where(element => (string)element.Attribute("name") == "").ToArray();
            // Separator ids count down from int.MaxValue: the first is int.MaxValue, the second
            // int.MaxValue - 1, far from model ids counted up from 0.
            Assert.Equal(new[] { int.MaxValue.ToString(), (int.MaxValue - 1).ToString() }, separators.Select(separator => (string)separator.Attribute("functionId")));
            Assert.Equal("true", (string)separators[0].Element("Status").Attribute("separator"));

            XElement measure = rootGroup.Elements().Single(element => (string)element.Attribute("name") == "measure");
            Assert.Equal(new[] { "true", "false", "true" }, new[] { "hasGUI", "printable", "resizable" }.Select(name => (string)measure.Attribute(name)));
            // Standard functions are listed under their own element names with an ApplicationId
            // child.
            XElement reports = rootGroup.Element("StandardsFunction");
            Assert.Equal("Reporter", (string)reports.Element("ApplicationId").Attribute("applicationId"));
            Assert.Equal("report", (string)reports.Element("Function").Attribute("name"));
            Assert.Equal("Print", (string)rootGroup.Element("StandardFunction").Element("ApplicationId").Attribute("applicationId"));

            // The phase passed to GetFunctionsList is stored in the use context.
            Assert.Equal("postProcessingPhase", Booting.UseContext(host, "operationPhase").AsString());
        }

        [Fact]
        public void FunctionStateChangesAndReadsBackButForUnknownPaths()
        {
            Host host = Booting.Example();
            IFunctionsProvider functionsProvider = host.brick.functionsProvider;

            // A state path names an attribute, or an element and its attribute separated by a dot,
            // as Status.checked.
            functionsProvider.ChangeFunctionState("Example", "Diagnose", "Status.checked", "true");
            functionsProvider.ChangeFunctionState("Example", "Open", "labelId", "Ouvrir");
            functionsProvider.ChangeFunctionState("Example", "Open", "Icon.path", "icons/ouvrir.png");
            functionsProvider.ChangeFunctionState("Example", "Open", "Status.unknown", "true");

            // Status states read back as bool, while labelId reads back as the string set.
            Assert.Equal(true, functionsProvider.GetFunctionState("Example", "Diagnose", "Status.checked"));
            Assert.Equal("true", Booting.State(host, "diagnose", "checked"));
            Assert.Equal("Ouvrir", functionsProvider.GetFunctionState("Example", "Open", "labelId"));
            XElement open = Booting.Function(host, "open");
            Assert.Equal("Ouvrir", (string)open.Attribute("label"));
            // The changed icon path is resolved against the bin directory like the model's.
            Assert.Equal(host.kernel.GetFullAbsoluteBinPath("icons/ouvrir.png"), (string)open.Element("Icon").Attribute("path"));
            // An unknown status name reads back null.
            Assert.Null(functionsProvider.GetFunctionState("Example", "Open", "Status.unknown"));
        }

        [Fact]
        public void FunctionsAreEnabledDisabledHiddenAndShownByName()
        {
            Host host = Booting.Example();
            IFunctionsProvider functionsProvider = host.brick.functionsProvider;

            // Unknown names are skipped and the known ones are still changed.
            functionsProvider.DisableFunctions(new[] { "Open", "Unknown" });
            functionsProvider.HideFunctions(new[] { "Diagnose", "Unknown" });
            Assert.Equal("false", Booting.State(host, "open", "enabled"));
            Assert.Equal("true", Booting.State(host, "diagnose", "hidden"));

            functionsProvider.EnableFunctions(new[] { "Open", "Unknown" });
            functionsProvider.ShowFunctions(new[] { "Diagnose", "Unknown" });
            Assert.Equal("true", Booting.State(host, "open", "enabled"));
            Assert.Equal("false", Booting.State(host, "diagnose", "hidden"));

            functionsProvider.DisableAllFunctions();
            Assert.Equal(false, functionsProvider.GetFunctionState("Example", "Open", "Status.enabled"));
            // After DisableAllFunctions both functions read enabled as bool false.
            Assert.Equal(false, functionsProvider.GetFunctionState("Example", "Diagnose", "Status.enabled"));
        }

        [Fact]
        public void SuspendedOrProhibitedFunctionsReadDisabledWithoutLosingTheirStates()
        {
            Host host = Booting.Example();

            host.brick.SuspendAllFunctions();
            // While suspended, every Status in the list reads enabled false.
            Assert.All(Booting.FunctionsList(host).Descendants("Status"), status => Assert.Equal("false", (string)status.Attribute("enabled")));

            host.brick.RestoreAllFunctions();
            Assert.Equal("true", Booting.State(host, "open", "enabled"));
            // Restoring brings back the earlier states: Open enabled, Calibrate still disabled by
            // its rule.
            Assert.Equal("false", Booting.State(host, "calibrate", "enabled"));

            host.brick.functionsProvider.ProhibitAllFunctions();
            Assert.All(Booting.FunctionsList(host).Descendants("Status"), status => Assert.Equal("false", (string)status.Attribute("enabled")));
            // Prohibition shows every function disabled in the list, yet the stored state of Open
            // still reads true.
            Assert.Equal(true, host.brick.functionsProvider.GetFunctionState("Example", "Open", "Status.enabled"));
        }

        [Fact]
        public void FunctionsListChangesAreHeldUntilNotificationsAreAllowed()
        {
            Host host = Booting.Example();
            IFunctionsProvider functionsProvider = host.brick.functionsProvider;

            // held until the list has been asked once
            functionsProvider.ChangeFunctionState("Example", "Open", "Status.checked", "true");
            // No event yet, since the list has not been asked.
            Assert.Equal(0, Booting.Events(host, _FunctionsListChanged));
            Booting.FunctionsList(host);
            functionsProvider.ChangeFunctionState("Example", "Open", "Status.checked", "false");
            Assert.Equal(1, Booting.Events(host, _FunctionsListChanged));
            // Once the list has been asked, a change raises one FunctionsListChanged with empty
            // arguments.
            Assert.Equal("<FunctionsListChangedArgs/>", host.servicesManager.events.Last().Value);

            functionsProvider.EnableNotifications(false);
            functionsProvider.ChangeFunctionState("Example", "Open", "Status.checked", "true");
            functionsProvider.ChangeFunctionState("Example", "Open", "Status.hidden", "true");
            Assert.Equal(1, Booting.Events(host, _FunctionsListChanged));
            functionsProvider.EnableNotifications(true);
            // Two changes made while notifications are off give a single event when they are
            // turned back on.
            Assert.Equal(2, Booting.Events(host, _FunctionsListChanged));

            host.kernel.Stop(host.brick);
            functionsProvider.ChangeFunctionState("Example", "Open", "Status.hidden", "false");
            Assert.Equal(2, Booting.Events(host, _FunctionsListChanged));
            host.kernel.Start(host.brick);
            // A change made while the brick is stopped is held and sent as one event on start.
            Assert.Equal(3, Booting.Events(host, _FunctionsListChanged));
        }

        [Fact]
        public void UserProfileDrivesTheFunctionsThroughTheRules()
        {
            Host host = Booting.Example();
            Booting.FunctionsList(host);

            host.brick.functionsProvider.SetUserProfile("Expert");
            Assert.Equal("Expert", Booting.UseContext(host, "userProfile").AsString());
            Assert.Equal(1, Booting.Events(host, _FunctionsListChanged));
            // Setting the profile writes it to the use context, raises one list event, and the
            // rule enables Calibrate for Expert.
            Assert.Equal("true", Booting.State(host, "calibrate", "enabled"));

            host.brick.functionsProvider.SetUserProfile("Operator");
            // Operator makes the rule disable Calibrate again.
            Assert.Equal("false", Booting.State(host, "calibrate", "enabled"));
        }
    }
}
