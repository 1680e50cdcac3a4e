/*
 * Attribute and flag enums for annotating code. Flag members combine bitwise, and some composite
 * members are built from others.
 */
namespace Belroza.Model.Annotations
{
	/// <summary>
	/// Marks a parameter or member whose value may be null.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.All)]
	public sealed class CanBeNullAttribute : System.Attribute
	{
	}

	public enum AssertionConditionType
	{
		IS_TRUE = 0,
		IS_FALSE = 1,
		IS_NULL = 2,
		IS_NOT_NULL = 3
	}

	[System.Flags]
	public enum CollectionAccessType
	{
		None = 0,
		Read = 1,
		ModifyExistingContent = 2,
		/// <summary>
		/// Equals 6, so it includes the ModifyExistingContent bit.
		/// </summary>
		UpdatedContent = ModifyExistingContent | 4
	}

	[System.Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Equals 7. C# allows a member to refer to members declared after it.
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		Access = 1,
		Assign = 2,
		InstantiatedWithFixedConstructorSignature = 4,
		InstantiatedNoFixedConstructorSignature = 8
	}

	[System.Flags]
	public enum ImplicitUseTargetFlags
	{
		Default = Itself,
		Itself = 1,
		Members = 2,
		/// <summary>
		/// Equals 3.
		/// </summary>
		WithMembers = Itself | Members
	}
}
