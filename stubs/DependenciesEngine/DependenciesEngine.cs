// Replacement of the DependenciesEngine brick (outside code that no registry serves): a small working rules engine.
// A rule <Dependency source="PATH" equals="VALUE" target="PATH" then="VALUE" else="VALUE"/> finds its source and
// target attributes through the registered attribute providers and sets the target, at once and whenever the source
// changes, until one of its providers is unregistered.
#region Class's using
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
//
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
#endregion

namespace DependenciesEngine
{
    /// <summary>
    /// The dependencies engine port
    /// </summary>
    public interface IDependenciesEngine : IFunctionalPort
    {
        void LoadDependenciesFile(string dependenciesFilePath, bool applyAtOnce);

        void LoadDependencies(string dependenciesBuffer, bool applyAtOnce);

        void LoadDependencies(string moduleId, string dependenciesResourcePath, bool applyAtOnce);

        void RegisterAttributeProvider(IParametersManagerPort attributeProvider);

        void UnregisterAttributeProvider(IParametersManagerPort attributeProvider);
    }

    /// <summary>
    /// The rules engine
    /// </summary>
    public class RulesEngine : IDependenciesEngine
    {
        #region Rule class
        /// <summary>
        /// A rule between two attributes
        /// </summary>
        private class Rule
        {
            public IAttribute source;
            public IAttribute target;
            public IParametersManagerPort sourceProvider;
            public IParametersManagerPort targetProvider;
            public string equals;
            public string then;
            public string otherwise;

            /// <summary>
            /// Sets the target from the source's value
            /// </summary>
            public void Apply(object sender, IAttribute attribute)
            {
                target.ChangeFromString(this, string.Equals(source.AsString(), equals, StringComparison.OrdinalIgnoreCase) ? then : otherwise);
            }
        }
        #endregion

        private readonly List<IParametersManagerPort> attributeProviders = new List<IParametersManagerPort>();
        private readonly List<Rule> rules = new List<Rule>();

        #region IDependenciesEngine implementation
        public void LoadDependenciesFile(string dependenciesFilePath, bool applyAtOnce)
        {
            LoadDependencies(File.ReadAllText(dependenciesFilePath), applyAtOnce);
        }

        public void LoadDependencies(string dependenciesBuffer, bool applyAtOnce)
        {
            if (dependenciesBuffer == null)
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(dependenciesBuffer);
            foreach (XmlElement dependency in document.DocumentElement.GetElementsByTagName("Dependency"))
            {
                Rule rule = new Rule
                {
                    equals = dependency.GetAttribute("equals"),
                    then = dependency.GetAttribute("then"),
                    otherwise = dependency.GetAttribute("else")
                };
                rule.sourceProvider = FindProvider(dependency.GetAttribute("source"), out rule.source);
                rule.targetProvider = FindProvider(dependency.GetAttribute("target"), out rule.target);
                if (rule.source != null && rule.target != null)
                {
                    rules.Add(rule);
                    rule.source.ValueChanged += rule.Apply;
                    if (applyAtOnce)
                    {
                        rule.Apply(this, rule.source);
                    }
                }
            }
        }

        public void LoadDependencies(string moduleId, string dependenciesResourcePath, bool applyAtOnce)
        {
            if (dependenciesResourcePath != null)
            {
                LoadDependencies(ModuleResource.Read(moduleId, dependenciesResourcePath), applyAtOnce);
            }
        }

        public void RegisterAttributeProvider(IParametersManagerPort attributeProvider)
        {
            attributeProviders.Add(attributeProvider);
        }

        public void UnregisterAttributeProvider(IParametersManagerPort attributeProvider)
        {
            attributeProviders.Remove(attributeProvider);
            foreach (Rule rule in rules.Where(rule => rule.sourceProvider == attributeProvider || rule.targetProvider == attributeProvider).ToList())
            {
                rule.source.ValueChanged -= rule.Apply;
                rules.Remove(rule);
            }
        }
        #endregion

        /// <summary>
        /// Finds an attribute through the registered providers
        /// </summary>
        /// <param name="path">the attribute path</param>
        /// <param name="attribute">the attribute found, or null</param>
        /// <returns>the provider holding it, or null</returns>
        private IParametersManagerPort FindProvider(string path, out IAttribute attribute)
        {
            foreach (IParametersManagerPort attributeProvider in attributeProviders)
            {
                attribute = attributeProvider.GetElement(path) as IAttribute;
                if (attribute != null)
                {
                    return attributeProvider;
                }
            }
            attribute = null;
            return null;
        }
    }
}
