/*
 * Packs an entity's local ID and its default flag into one ushort, and reads them back out. Every
 * packed value is built from zero by GetValue, while the other static helpers read, set or compare
 * one field of a packed value. AsText and AsBinary format a packed value for logs.
 */
using Mimenia.SDK;
using UnityEngine;

public struct EntityID
{
    public ushort ID;
    public bool IsDefault;

    public const ushort Max = ushort.MaxValue;

    public EntityID(ushort _id, bool _isDefault)
    {
        ID = _id;
        IsDefault = _isDefault;
    }

    public EntityID(ushort _value)
    {
        ID = _ID.Get(_value);
        IsDefault = (_IsDefault.Get(_value) != 0);
    }

    /// <summary>
    /// The default flag and the ID are two separate fields of one ushort, and every read, write and
    /// comparison goes through these two layouts.
    /// </summary>
    static PackedLayoutPosition_USHORT _IsDefault = new PackedLayoutPosition_USHORT(1, 0);
    static PackedLayoutPosition_USHORT _ID = new PackedLayoutPosition_USHORT(15, 1);

    public static ushort SetID(ushort _value, ushort _id)
    {
        return _ID.Set(_value, _id);
    }

    public static ushort SetDefault(ushort _value, bool _isDefault)
    {
        return _IsDefault.Set(_value, _isDefault);
    }

    public static ushort GetID(ushort _value)
    {
        return _ID.Get(_value);
    }

    public static bool GetDefault(ushort _value)
    {
        return _IsDefault.Get(_value) > 0;
    }

    public ushort GetValue()
    {
        return GetValue(ID, IsDefault);
    }

    /// <summary>
    /// Starting from zero means the packed value carries nothing beyond the two fields.
    /// </summary>
    public static ushort GetValue(ushort _id, bool _isDefault)
    {
        ushort val = 0;
        val = _ID.Set(val, _id);
        val = _IsDefault.Set(val, _isDefault);
        return val;
    }

    public static bool IsSameID(ushort _value1, ushort _value2)
    {
        return _ID.Compare(_value1, _value2);
    }

    public static bool IsSameDefault(ushort _value1, ushort _value2)
    {
        return _IsDefault.Compare(_value1, _value2);
    }

    public override string ToString()
    {
        return AsText(GetValue());
    }

    public static string AsBinary(ushort _value)
    {
        string val = string.Empty;

        // Builds the bit string from the lowest bit up. For example, 6 gives "110" and 0 gives
        // "0", because the loop always runs at least once.
        do
        {
            val = (_value & 1) + val;
            _value >>= 1;
        } while (_value > 0);

        return val;
    }

    public static string AsText(ushort _value)
    {
        return
            $"Packed ID: {_value}. ID: {GetID(_value)}. IsDefault: {(GetDefault(_value) ? "true" : "false")}";
    }
}
