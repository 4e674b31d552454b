// Stand-in for inspectorButtonPro's [ProButton]: marks a method shown as a button in the editor's inspector.
using System;

namespace com.cyborgAssets.inspectorButtonPro
{
	[AttributeUsage(AttributeTargets.Method)]
	public class ProButtonAttribute : Attribute { }
}
