using System;
using System.Collections.Generic;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// A sequence of specialized Product Version Info objects.
    /// </summary>
    public class ProductVersionInfoSequence : LinkedList<ProductVersionInfo>
    {
        public ProductVersionInfoSequence()
        {
        }

        public ProductVersionInfoSequence(IEnumerable<ProductVersionInfo> collection)
            : base(collection)
        {
        }
    }
}
