/*
 * Loads images from one resource set embedded in the executing assembly. The set is located at
 * construction by a fragment of its manifest name, and GetImage then reads named objects from it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Telvonex.OptimizerCommon.Util
{
    [Localizable(false)]
    internal class OptimizerCommonResource
    {
        private readonly ResourceManager resourceManager;

        public OptimizerCommonResource(string relativeResourceName)
        {
            // Any manifest name containing the fragment counts as a match, so the fragment must
            // hit exactly one name. Zero or several matches throw, and the message lists every
            // available name.
            var matchingResources = Assembly.GetExecutingAssembly().GetManifestResourceNames()
                .Where(r => r.Contains(relativeResourceName));
            if (matchingResources.Count() != 1)
            {
                throw new System.Exception("Cannot find (exact) resource using \"" + relativeResourceName +
                                           "\" from available resources:\n" + string.Join("\n", Assembly.GetExecutingAssembly().GetManifestResourceNames()));
            }

            // ResourceManager expects the base name without the .resources suffix.
            var resourceName = matchingResources.First().Replace(".resources", string.Empty);

            this.resourceManager = new ResourceManager(resourceName, typeof(OptimizerCommonResource).Assembly);
        }

        public Image GetImage(string name)
        {
            // A missing name gives null, while a stored object that is not an Image makes the cast
            // throw.
            return (Image)this.resourceManager.GetObject(name);
        }
    }
}
