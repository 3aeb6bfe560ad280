using System.Collections.Generic;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Represents a collection of <see cref="DeployableComponent"/>.
    /// </summary>
    public class DeployableComponentCollection : List<DeployableComponent>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeployableComponentCollection"/> class.
        /// </summary>
        public DeployableComponentCollection()
        {
        }
    }
}
