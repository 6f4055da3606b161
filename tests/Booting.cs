#region Class's using
using System.Linq;
using System.Xml.Linq;
//
using ParametersManager.Valorizations.Attributes;
using RENLAVO.FM.Example;
#endregion

namespace RENLAVO.FM.Tests
{
    /// <summary>
    /// Boots the brick the way the example does, and reads what it answers
    /// </summary>
    internal static class Booting
    {
        /// <summary>
        /// Boots the brick with the example's context and functions model
        /// </summary>
        public static Host Example()
        {
            return new Host(@"data\Example.context.xml", @"data\Example.functions.xml");
        }

        /// <summary>
        /// Gets the functions list as XML
        /// </summary>
        public static XElement FunctionsList(Host host)
        {
            // Parse throws if the provider answers with text that is not a single XML element.
            return XElement.Parse(host.brick.functionsProvider.GetFunctionsList("none"));
        }

        /// <summary>
        /// Gets a function of the functions list by its name
        /// </summary>
        public static XElement Function(Host host, string name)
        {
            // Descendants searches every depth, so nested functions such as those under tools are
            // found. A missing name gives null, which the tests assert on.
            return FunctionsList(host).Descendants().FirstOrDefault(element => (string)element.Attribute("name") == name);
        }

        /// <summary>
        /// Gets a state of a function of the functions list
        /// </summary>
        public static string State(Host host, string name, string state)
        {
            // Throws if the function or its Status element is missing. Gives null if only the
            // state attribute is missing.
            return (string)Function(host, name).Element("Status").Attribute(state);
        }

        /// <summary>
        /// Gets an attribute of the use context in the FM datas model
        /// </summary>
        public static IAttribute UseContext(Host host, string attributeId)
        {
            // A path that finds nothing gives null. An element that is not an attribute makes the
            // cast throw.
            return (IAttribute)host.parametersManager.GetElement("MDL#RENLAVO.FM.DatasModel|CFG#UseContext|ATB#" + attributeId);
        }

        /// <summary>
        /// Counts the events of an id that the services manager got
        /// </summary>
        public static int Events(Host host, string eventId)
        {
            // Every notification is counted, repeats included.
            return host.servicesManager.events.Count(notifiedEvent => notifiedEvent.Key == eventId);
        }
    }
}
