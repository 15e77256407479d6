using System;

/// <summary>
/// Integer kept in memory xor-ed with a random key, so memory scanners do not find it.
/// </summary>
[Serializable]
public struct ProtectedValue
{
	private static readonly Random Keys = new Random();

	private int key;
	private int masked;

	public static implicit operator ProtectedValue(int _value)
	{
		int key = Keys.Next();
		return new ProtectedValue { key = key, masked = _value ^ key };
	}

	public static implicit operator int(ProtectedValue _value)
	{
		return _value.masked ^ _value.key;
	}

	public override string ToString()
	{
		return ((int)this).ToString();
	}
}
