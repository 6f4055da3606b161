/*
 * Checks that a brick booted from the example context and functions model lists that model's
 * functions, with ids, labels, absolute icon paths and the statuses set by the context's
 * dependency rules, and that once stopped and released it has no functions provider and its rules
 * no longer react to the user profile. A second test expects exactly one critical error when the
 * context is invalid.
 */
#region Class's using
using System.Collections.Generic;
using System.Xml.Linq;
//
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.FM.Example;
using Xunit;
#endregion

namespace RENLAVO.FM.Tests
{
    /// <summary>
    /// Boot : the brick loads its context, starts, stops and is released
    /// </summary>
    public class BootTests
    {
        [Fact]
        public void BootedBrickListsTheModelFunctionsAndStopsItsRulesOnceReleased()
        {
            Host host = Booting.Example();

            XElement open = Booting.Function(host, "open");
            Assert.Equal("Open", (string)open.Attribute("label"));
            Assert.Equal("0", (string)open.Attribute("functionId"));
            // The icon path in the list is expected to be absolute, resolved by the kernel against
            // the bin directory.
            Assert.Equal(host.kernel.GetFullAbsoluteBinPath("icons/open.png"), (string)open.Element("Icon").Attribute("path"));
            Assert.Equal("true", (string)open.Element("Status").Attribute("enabled"));
            Assert.Equal("diagnose", (string)Booting.Function(host, "tools").Element("Function").Attribute("name"));
            // the context's dependencies file : Calibrate is for experts only
            Assert.Equal("false", Booting.State(host, "calibrate", "enabled"));

            host.kernel.Stop(host.brick);
            host.kernel.Release(host.brick);
            // From here on the Booting helpers that go through functionsProvider cannot be used.
            Assert.Null(host.brick.functionsProvider);
            Booting.UseContext(host, "userProfile").ChangeFromString(this, "Expert");
            // Expert would enable Calibrate while the brick runs, so a false value shows the
            // dependency rule no longer acts after release.
            Assert.Equal(false, ((IAttribute)host.parametersManager.GetElement("MDL#Example|CFG#Calibrate|PRM#Status|ATB#enabled")).AsObject());
        }

        [Fact]
        public void InvalidContextIsReportedAsCriticalError()
        {
            Host host = new Host(@"data\Invalid.context.xml", @"data\Example.functions.xml");

            // Assert.Single also fails if any other error was reported.
            Assert.Equal(new KeyValuePair<ErrorLevel, string>(ErrorLevel.CriticalError, "RENLAVO.FM.FunctionsManagerBrick : FM context not valid"), Assert.Single(host.servicesManager.errors));
        }
    }
}
