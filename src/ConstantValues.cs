/*
 * Shared constants for the FunctionsManager code, mostly zero start indexes and separators used
 * when building XPath expressions.
 */
namespace RENLAVO.FM
{
    /// <summary>
    /// Constant values class for FunctionsManager
    /// </summary>
    internal static class ConstantValues
    {
        #region Array & list values
        public const int _XmlNodesListFirstIndex = 0;
        public const int _ListFirstIndex = 0;
        public const int _ArrayFirstIndex = 0;
        public const int _StringFirstIndex = 0;
        #endregion Array & list values

        #region Character constants
        /// <summary>
        /// The brick joins two node names with this, giving the relative XPath
        /// DependenciesEngineFilesPaths/DependenciesEngineFilesPath.
        /// </summary>
        public const string _XPathElementSeparator = @"/";
        public const string _Space = @" ";
        #endregion Character constants

        #region Parameters managers path
        public const int _FUNCTIONS_CONFIGURATION_INDEX = 0;
        #endregion Parameters manager path
    }
}
