// Stand-in for the ArchitectureLayer host framework (Informations namespace): an information that a brick
// provides and whose current value the host can read. Not a real informations broker.
#region Class's using
using ArchitectureLayer.Architecture;
#endregion

namespace ArchitectureLayer.Informations
{
    /// <summary>
    /// Who may see an information
    /// </summary>
    public enum InformationVisibility
    {
        Private
    }

    /// <summary>
    /// An information provided by a brick
    /// </summary>
    public class Information
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="informationId">the information identifier</param>
        /// <param name="informationOwner">the brick providing it</param>
        /// <param name="visibility">its visibility</param>
        public Information(string informationId, IArchitectureElement informationOwner, InformationVisibility visibility)
        {
            Id = informationId;
        }

        /// <summary>
        /// The information identifier
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// The current value
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Changes the current value
        /// </summary>
        /// <param name="value">the new value</param>
        protected void NotifyInformationChanged(string value)
        {
            Value = value;
        }
    }
}
