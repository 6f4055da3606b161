// Replacement of the ParametersManager brick (outside code that no registry serves): a small working parameters
// manager. It loads models (configurations, parameters, attributes) from XML files, buffers and module resources,
// finds their elements by path (MDL#model|CFG#configuration|PRM#parameter|ATB#attribute) and raises an
// attribute's ValueChanged when its value changes.
#region Class's using
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
//
using ArchitectureLayer.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
#endregion

namespace ParametersManager.Architecture
{
    /// <summary>
    /// The parameters manager port
    /// </summary>
    public interface IParametersManagerPort : IFunctionalPort
    {
        IElement GetElement(string path);

        IList<IModel> GetModels();

        IModel GetModel(string modelId);

        void LoadModelsFromFiles(IList<string> modelsFilesPaths, IList<string> customizationsFilesPaths);

        void LoadModelFromResource(string xmlBuffer);

        void LoadModelFromResource(string moduleId, string resourcePath);

        void UnloadModel(string modelId);
    }

    /// <summary>
    /// The parameters manager : the loaded models are the children of its root element
    /// </summary>
    public class ParametersManagerPort : IParametersManagerPort
    {
        private readonly Element root = new Element(null, null, null);

        #region IParametersManagerPort implementation
        public IElement GetElement(string path)
        {
            return path == null ? null : root.GetChild(path);
        }

        public IList<IModel> GetModels()
        {
            return root.Children.OfType<IModel>().ToList();
        }

        public IModel GetModel(string modelId)
        {
            return GetModels().FirstOrDefault(model => model.Id == modelId);
        }

        public void LoadModelsFromFiles(IList<string> modelsFilesPaths, IList<string> customizationsFilesPaths)
        {
            foreach (string modelFilePath in modelsFilesPaths)
            {
                LoadModelFromResource(File.ReadAllText(modelFilePath));
            }
        }

        public void LoadModelFromResource(string xmlBuffer)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xmlBuffer);
            string modelId = document.DocumentElement.GetAttribute("id");
            if (GetModel(modelId) == null)
            {
                Build(document.DocumentElement, new ModelElement(modelId, root));
            }
        }

        public void LoadModelFromResource(string moduleId, string resourcePath)
        {
            LoadModelFromResource(ModuleResource.Read(moduleId, resourcePath));
        }

        public void UnloadModel(string modelId)
        {
            root.Children.RemoveAll(model => model.Id == modelId);
        }
        #endregion

        /// <summary>
        /// Creates the elements that an XML element holds
        /// </summary>
        /// <param name="xml">the XML element</param>
        /// <param name="parent">the element created for it</param>
        private static void Build(XmlElement xml, Element parent)
        {
            foreach (XmlElement childXml in xml.ChildNodes.OfType<XmlElement>())
            {
                string id = childXml.GetAttribute("id");
                string value = childXml.GetAttribute("value");
                Element child;
                switch (childXml.Name)
                {
                    case "Configuration":
                        child = new Configuration(id, parent);
                        break;
                    case "Parameter":
                        child = new Element("PRM", id, parent);
                        break;
                    case "Attribute":
                        child = childXml.GetAttribute("type") == "Boolean" ? new BooleanAttribute(id, parent, value) : new StringAttribute(id, parent, value);
                        break;
                    default:
                        continue;
                }
                Build(childXml, child);
            }
        }
    }

    /// <summary>
    /// Reads the embedded resources of the loaded modules (assemblies)
    /// </summary>
    internal static class ModuleResource
    {
        /// <summary>
        /// Reads a resource of a module
        /// </summary>
        /// <param name="moduleId">the assembly name</param>
        /// <param name="resourcePath">the resource path in the module, with / or \ separators</param>
        /// <returns>the resource text</returns>
        public static string Read(string moduleId, string resourcePath)
        {
            string resourceName = moduleId + "." + resourcePath.Replace('/', '.').Replace('\\', '.');
            Stream stream = AppDomain.CurrentDomain.GetAssemblies().First(assembly => assembly.GetName().Name == moduleId).GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                throw new FileNotFoundException("No resource " + resourceName + " in module " + moduleId);
            }
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

namespace ParametersManager.Valorizations
{
    /// <summary>
    /// An element of a model
    /// </summary>
    public interface IElement
    {
        string Id { get; }

        IElement Parent { get; }

        IElement GetChild(string relativePath);
    }

    /// <summary>
    /// An element : model (MDL), configuration (CFG), parameter (PRM) or attribute (ATB)
    /// </summary>
    public class Element : IElement
    {
        private const char _PathNodeSeparator = '|';
        private const char _PathTypeSeparator = '#';
        private const string _ConfigurationKind = "CFG";

        private readonly Element parent;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="kind">the kind of element, as written in the paths</param>
        /// <param name="id">the element identifier</param>
        /// <param name="parent">the parent element, null for none</param>
        public Element(string kind, string id, Element parent)
        {
            Kind = kind;
            Id = id;
            this.parent = parent;
            parent?.Children.Add(this);
        }

        /// <summary>
        /// Kind of element
        /// </summary>
        public string Kind { get; }

        /// <summary>
        /// The children, in load order
        /// </summary>
        public List<Element> Children { get; } = new List<Element>();

        public string Id { get; }

        public IElement Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// Finds an element by a path relative to this one : a CFG step finds the configuration
        /// anywhere below, any other step names a direct child
        /// </summary>
        /// <param name="relativePath">the path</param>
        /// <returns>the element, or null</returns>
        public IElement GetChild(string relativePath)
        {
            Element element = this;
            foreach (string step in relativePath.Split(_PathNodeSeparator))
            {
                string[] kindAndId = step.Split(new[] { _PathTypeSeparator }, 2);
                if (element == null || kindAndId.Length != 2)
                {
                    return null;
                }
                element = kindAndId[0] == _ConfigurationKind ? element.FindBelow(kindAndId[0], kindAndId[1])
                    : element.Children.FirstOrDefault(child => child.Kind == kindAndId[0] && child.Id == kindAndId[1]);
            }
            return element;
        }

        private Element FindBelow(string kind, string id)
        {
            foreach (Element child in Children)
            {
                Element found = child.Kind == kind && child.Id == id ? child : child.FindBelow(kind, id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}

namespace ParametersManager.Valorizations.Model
{
    /// <summary>
    /// A model
    /// </summary>
    public interface IModel : IElement
    {
        IList<IConfiguration> GetRootConfigurations();
    }

    /// <summary>
    /// A model
    /// </summary>
    public class ModelElement : Element, IModel
    {
        public ModelElement(string id, Element parent) : base("MDL", id, parent)
        {
        }

        public IList<IConfiguration> GetRootConfigurations()
        {
            return Children.OfType<IConfiguration>().ToList();
        }
    }
}

namespace ParametersManager.Valorizations.Configurations
{
    /// <summary>
    /// A configuration
    /// </summary>
    public interface IConfiguration : IElement
    {
        IList<IConfiguration> GetSubConfigurations();

        IAttribute GetAttribute(string attributeId);
    }

    /// <summary>
    /// A configuration
    /// </summary>
    public class Configuration : Element, IConfiguration
    {
        public Configuration(string id, Element parent) : base("CFG", id, parent)
        {
        }

        public IList<IConfiguration> GetSubConfigurations()
        {
            return Children.OfType<IConfiguration>().ToList();
        }

        public IAttribute GetAttribute(string attributeId)
        {
            return Children.OfType<IAttribute>().FirstOrDefault(attribute => attribute.Id == attributeId);
        }
    }
}

namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// Called when an attribute value has changed
    /// </summary>
    /// <param name="sender">who changed it</param>
    /// <param name="attribute">the attribute</param>
    public delegate void IAttributeValueChangedHandler(object sender, IAttribute attribute);

    /// <summary>
    /// An attribute
    /// </summary>
    public interface IAttribute : IElement
    {
        event IAttributeValueChangedHandler ValueChanged;

        string AsString();

        object AsObject();

        void ChangeFromString(object sender, string value);
    }

    /// <summary>
    /// An attribute holding a string
    /// </summary>
    public class StringAttribute : Element, IAttribute
    {
        private object value;

        public StringAttribute(string id, Element parent, string value) : base("ATB", id, parent)
        {
            this.value = Parse(value);
        }

        public event IAttributeValueChangedHandler ValueChanged;

        /// <summary>
        /// Reads a value from its string
        /// </summary>
        /// <param name="text">the string</param>
        /// <returns>the value</returns>
        protected virtual object Parse(string text)
        {
            return text;
        }

        public string AsString()
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public object AsObject()
        {
            return value;
        }

        public void ChangeFromString(object sender, string value)
        {
            object newValue = Parse(value);
            if (!Equals(newValue, this.value))
            {
                this.value = newValue;
                ValueChanged?.Invoke(sender, this);
            }
        }
    }

    /// <summary>
    /// An attribute holding a bool
    /// </summary>
    public class BooleanAttribute : StringAttribute
    {
        public BooleanAttribute(string id, Element parent, string value) : base(id, parent, value)
        {
        }

        protected override object Parse(string text)
        {
            return bool.Parse(text);
        }
    }
}
