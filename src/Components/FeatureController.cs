/*
 * Declares an empty public class in the module's Components namespace.
 */
using DotNetNuke.Entities.Modules;

namespace DotNetNuke.Modules.RalnoRen.Components
{
	public class FeatureController
    { 
	}
}
