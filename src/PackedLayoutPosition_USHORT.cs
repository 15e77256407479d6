/// <summary>
/// A bit field of a ushort: the given number of bits from the given position.
/// </summary>
public struct PackedLayoutPosition_USHORT
{
	private readonly int position;
	private readonly int mask;

	public PackedLayoutPosition_USHORT(int _bits, int _position)
	{
		position = _position;
		mask = (1 << _bits) - 1;
	}

	public ushort Get(ushort _value)
	{
		return (ushort) ((_value >> position) & mask);
	}

	public ushort Set(ushort _value, ushort _field)
	{
		return (ushort) ((_value & ~(mask << position)) | ((_field & mask) << position));
	}

	public ushort Set(ushort _value, bool _flag)
	{
		return Set(_value, (ushort) (_flag ? 1 : 0));
	}

	public bool Compare(ushort _value1, ushort _value2)
	{
		return Get(_value1) == Get(_value2);
	}
}
