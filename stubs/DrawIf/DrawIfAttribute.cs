// Stand-in for Photon Fusion's [DrawIf] inspector attribute: shows a member read-only (or hides it) unless another member compares as given.
using System;

namespace Fusion
{
	public enum CompareOperator { Equal }

	public enum DrawIfMode { ReadOnly }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class DrawIfAttribute : Attribute
	{
		public string ConditionMember { get; }
		public bool CompareToValue { get; }
		public CompareOperator Compare { get; }
		public DrawIfMode Mode { get; }

		public DrawIfAttribute(string conditionMember, bool compareToValue, CompareOperator compare = CompareOperator.Equal, DrawIfMode mode = DrawIfMode.ReadOnly)
		{
			ConditionMember = conditionMember;
			CompareToValue = compareToValue;
			Compare = compare;
			Mode = mode;
		}
	}
}
