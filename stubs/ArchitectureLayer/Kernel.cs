// Stand-in for the ArchitectureLayer host framework (Bootstrapping.Bricks namespace): the kernel that loads,
// starts, stops and releases a brick. Its root folder is the program's bin folder; its data folder is plain.
#region Class's using
using System;
using System.IO;
using System.Reflection;
using System.Xml;
//
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Informations;
using ArchitectureLayer.Services;
#endregion

namespace ArchitectureLayer.Bootstrapping.Bricks
{
    /// <summary>
    /// The kernel
    /// </summary>
    public class Kernel : IKernel
    {
        private const BindingFlags _BrickFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly string rootFolder = AppContext.BaseDirectory;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="servicesManager">the host's services manager</param>
        public Kernel(IServicesManager servicesManager)
        {
            ServicesManager = servicesManager;
        }

        #region IKernel implementation
        public FilesManager FilesManager { get; } = new FilesManager();

        public IServicesManager ServicesManager { get; }

        public string GetFullAbsoluteDataPath(IArchitectureElement element, string path)
        {
            return Path.GetFullPath(Path.Combine(rootFolder, path.Replace('\\', '/')));
        }

        public string GetFullAbsoluteBinPath(string path)
        {
            return Path.TrimEndingDirectorySeparator(rootFolder) + Path.DirectorySeparatorChar + path;
        }
        #endregion

        #region Brick lifecycle
        /// <summary>
        /// Loads a brick with its context, then initializes it
        /// </summary>
        /// <param name="brick">the brick, its consumed ports already set</param>
        /// <param name="fullId">the brick's full identifier</param>
        /// <param name="context">the brick's context element</param>
        public void Load(Brick brick, string fullId, XmlElement context)
        {
            brick.kernel = this;
            brick.FullId = fullId;
            brick.Loading(null);
            brick.OnLoadContext(context);
            brick.Initializing();
        }

        /// <summary>
        /// Starts a brick
        /// </summary>
        public void Start(Brick brick)
        {
            brick.Start();
        }

        /// <summary>
        /// Stops a brick
        /// </summary>
        public void Stop(Brick brick)
        {
            brick.Stop();
        }

        /// <summary>
        /// Releases a brick : its consumed ports, then itself
        /// </summary>
        public void Release(Brick brick)
        {
            foreach (FieldInfo field in brick.GetType().GetFields(_BrickFields))
            {
                ConsumedPortAttribute consumedPort = field.GetCustomAttribute<ConsumedPortAttribute>();
                if (consumedPort != null)
                {
                    brick.PortReleasing(consumedPort.PortId, field.GetValue(brick) as IFunctionalPort);
                }
            }
            brick.BeforeRelease();
            brick.Releasing();
        }

        /// <summary>
        /// Finds an information that a brick provides
        /// </summary>
        /// <param name="brick">the brick</param>
        /// <param name="informationId">the information identifier</param>
        /// <returns>the information, or null</returns>
        public Information GetProvidedInformation(Brick brick, string informationId)
        {
            foreach (FieldInfo field in brick.GetType().GetFields(_BrickFields))
            {
                Information information = field.GetValue(brick) as Information;
                if (information != null && field.IsDefined(typeof(ProvidedInformationAttribute)) && information.Id == informationId)
                {
                    return information;
                }
            }
            return null;
        }
        #endregion
    }
}
