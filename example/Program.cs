#region Class's using
using System;
using System.Collections.Generic;
using System.Xml;
//
using ArchitectureLayer.Bootstrapping.Bricks;
using ArchitectureLayer.Services;
//
using DependenciesEngine;
using GUIManager.Architecture;
using ParametersManager.Architecture;
//
using RENLAVO.FM.Architecture;
#endregion

namespace RENLAVO.FM.Example
{
    /// <summary>
    /// Plays the host's part : creates the stand-in kernel, services manager and GUI manager, the parameters
    /// manager and the dependencies engine, sets the brick's consumed ports, loads, initializes and starts it.
    /// </summary>
    public class Host
    {
        #region Class 's constants
        const string _BrickFullId = @"RENLAVO.FM.FunctionsManagerBrick";
        const string _DatasModelFilePath = @"data\RENLAVO.FM.DatasModel.xml";
        #endregion

        #region Class's members
        public readonly ServicesManager servicesManager = new ServicesManager();
        public readonly GUIManagerPort guiManager = new GUIManagerPort();
        public readonly ParametersManagerPort parametersManager = new ParametersManagerPort();
        public readonly RulesEngine dependenciesEngine = new RulesEngine();
        public readonly FunctionsManagerBrick brick = new FunctionsManagerBrick();
        public readonly Kernel kernel;
        #endregion

        /// <summary>
        /// Boots the brick
        /// </summary>
        /// <param name="contextFilePath">the brick's context file, under the data folder</param>
        /// <param name="functionsModelsFilesPaths">the functions models loaded before the brick, under the data folder</param>
        public Host(string contextFilePath, params string[] functionsModelsFilesPaths)
        {
            kernel = new Kernel(servicesManager);

            List<string> modelsFilesPaths = new List<string> { kernel.GetFullAbsoluteDataPath(null, _DatasModelFilePath) };
            foreach (string functionsModelFilePath in functionsModelsFilesPaths)
            {
                modelsFilesPaths.Add(kernel.GetFullAbsoluteDataPath(null, functionsModelFilePath));
            }
            parametersManager.LoadModelsFromFiles(modelsFilesPaths, null);

            brick.parametersManager = parametersManager;
            brick.dependenciesEngine = dependenciesEngine;
            brick.guiManager = guiManager;

            XmlDocument context = new XmlDocument();
            context.Load(kernel.GetFullAbsoluteDataPath(null, contextFilePath));
            kernel.Load(brick, _BrickFullId, context.DocumentElement);
            kernel.Start(brick);
        }
    }

    /// <summary>
    /// The example : boots the brick with the example's context and functions model, prints the functions list
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Host host = new Host(@"data\Example.context.xml", @"data\Example.functions.xml");
            Console.WriteLine(host.brick.functionsProvider.GetFunctionsList("none"));
            host.kernel.Stop(host.brick);
            host.kernel.Release(host.brick);
        }
    }
}
