// Stand-in for the ArchitectureLayer host framework (Architecture namespaces): the brick, port and kernel
// contracts that the brick uses. No registry serves the framework; this plain stand-in only lets the brick run.
#region Class's using
using System.Collections.Generic;
using System.IO;
using System.Xml;
//
using ArchitectureLayer.Services;
#endregion

namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// An element of the architecture (a brick)
    /// </summary>
    public interface IArchitectureElement
    {
    }

    /// <summary>
    /// A port that a brick provides or consumes
    /// </summary>
    public interface IFunctionalPort
    {
    }

    /// <summary>
    /// The kernel as the bricks see it
    /// </summary>
    public interface IKernel
    {
        /// <summary>
        /// The files manager of the data folder
        /// </summary>
        FilesManager FilesManager { get; }

        /// <summary>
        /// The services manager
        /// </summary>
        IServicesManager ServicesManager { get; }

        /// <summary>
        /// Resolves a relative data path under the kernel's root folder
        /// </summary>
        /// <param name="element">the asking element</param>
        /// <param name="path">the relative path, with \ or / separators</param>
        /// <returns>the absolute path</returns>
        string GetFullAbsoluteDataPath(IArchitectureElement element, string path);

        /// <summary>
        /// Gets the bin folder, with a trailing separator, followed by the path
        /// </summary>
        /// <param name="path">the path relative to the bin folder</param>
        /// <returns>the absolute path</returns>
        string GetFullAbsoluteBinPath(string path);
    }

    /// <summary>
    /// Files manager of the data folder : a plain folder here
    /// </summary>
    public class FilesManager
    {
        /// <summary>
        /// The data folder is never zipped here
        /// </summary>
        public bool DataFolderZipped
        {
            get { return false; }
        }

        /// <summary>
        /// Tells whether a file exists
        /// </summary>
        /// <param name="path">the file path</param>
        /// <returns>true if it exists</returns>
        public bool IsFileExist(string path)
        {
            return File.Exists(path);
        }
    }

    /// <summary>
    /// Base class of the ports a brick provides
    /// </summary>
    public abstract class FunctionalPort : IFunctionalPort
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portOwner">the brick owning the port</param>
        protected FunctionalPort(IArchitectureElement portOwner)
        {
        }

        /// <summary>
        /// Releases the port
        /// </summary>
        protected abstract void DoRelease();
    }

    /// <summary>
    /// Base class of the bricks : the lifecycle that the kernel drives
    /// </summary>
    public abstract class Brick : IArchitectureElement
    {
        /// <summary>
        /// The kernel that loaded the brick
        /// </summary>
        protected internal IKernel kernel;

        /// <summary>
        /// Full identifier of the brick
        /// </summary>
        public string FullId { get; internal set; }

        #region Lifecycle
        protected internal virtual void Loading(XmlDocument architectureElementConfiguration)
        {
        }

        protected internal virtual void OnLoadContext(XmlElement elementContext)
        {
        }

        protected internal virtual void Initializing()
        {
        }

        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        protected internal virtual void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort)
        {
        }

        public virtual void BeforeRelease()
        {
        }

        protected internal virtual void Releasing()
        {
        }
        #endregion

        #region Never called by this kernel
        protected internal virtual void LoadingData(XmlElement dataElement)
        {
        }

        protected internal virtual void Saving(XmlElement savedDataElement)
        {
        }

        protected internal virtual void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort)
        {
        }

        protected internal virtual void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations)
        {
        }

        protected internal virtual void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList)
        {
        }

        protected internal virtual void RemoteDomainRemoved(string removedRemoteDomainId)
        {
        }
        #endregion
    }
}

namespace ArchitectureLayer.Architecture.ElementsProvider
{
    /// <summary>
    /// An element whose members can be reached by the host
    /// </summary>
    public interface IAccessible
    {
    }
}

namespace ArchitectureLayer.Architecture.Attributes
{
    /// <summary>
    /// Whether a consumed port must be set before the brick initializes
    /// </summary>
    public enum InitializationRequired
    {
        Compulsory
    }

    /// <summary>
    /// Marks the field of a provided port
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class ProvidedPortAttribute : System.Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portId">the port identifier</param>
        public ProvidedPortAttribute(string portId)
        {
        }
    }

    /// <summary>
    /// Marks the field of a consumed port
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class ConsumedPortAttribute : System.Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portId">the port identifier</param>
        /// <param name="initializationRequired">whether the port is compulsory</param>
        public ConsumedPortAttribute(string portId, InitializationRequired initializationRequired)
        {
            PortId = portId;
        }

        /// <summary>
        /// The port identifier
        /// </summary>
        public string PortId { get; }
    }

    /// <summary>
    /// Marks the field of an information the brick provides
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class ProvidedInformationAttribute : System.Attribute
    {
    }
}
