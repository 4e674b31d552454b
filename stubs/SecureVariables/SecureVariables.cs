// Stand-in for the SecureVariables value types: each holds a value of its plain type and converts to and from it.
using System;
using UnityEngine;

namespace SecureVariables
{
	[Serializable]
	public struct SecureInt
	{
		[SerializeField] int value;

		public static implicit operator int(SecureInt s) => s.value;

		public static implicit operator SecureInt(int v) => new SecureInt { value = v };

		public override string ToString() => value.ToString();
	}

	[Serializable]
	public struct SecureFloat
	{
		[SerializeField] float value;

		public static implicit operator float(SecureFloat s) => s.value;

		public static implicit operator SecureFloat(float v) => new SecureFloat { value = v };

		public override string ToString() => value.ToString();
	}

	[Serializable]
	public struct SecureBool
	{
		[SerializeField] bool value;

		public static implicit operator bool(SecureBool s) => s.value;

		public static implicit operator SecureBool(bool v) => new SecureBool { value = v };

		public override string ToString() => value.ToString();
	}

	[Serializable]
	public struct SecureString
	{
		[SerializeField] string value;

		public static implicit operator string(SecureString s) => s.value;

		public static implicit operator SecureString(string v) => new SecureString { value = v };

		public override string ToString() => value;
	}
}
