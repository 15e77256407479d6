/*
 * Holds a two-part version number read from a "major.minor" string and orders versions by major,
 * then minor. CompareTo does the ordering, and all six comparison operators go through Compare,
 * which also ranks null below any version and treats two nulls as equal.
 */
using System;

/// <summary>
/// Version "major.minor" of the game, comparable; Current is the version of this build.
/// </summary>
[Serializable]
public class GameVersion : IComparable<GameVersion>
{
	public int Major;
	public int Minor;

	public static GameVersion Current
	{
		get { return new GameVersion(CurrentBundle.version); }
	}

	public GameVersion(int _major, int _minor)
	{
		Major = _major;
		Minor = _minor;
	}

	public GameVersion(string _version)
	{
		// Null reads as empty, and Split yields at least one part, so parts[0] exists. A part that
		// fails to parse stays 0: "1.2.3" gives 1.2 and "x" gives 0.0.
		var parts = (_version ?? string.Empty).Split('.');
		int.TryParse(parts[0], out Major);
		if (parts.Length > 1)
			int.TryParse(parts[1], out Minor);
	}

	public int CompareTo(GameVersion _other)
	{
		if ((object)_other == null)
			return 1;
		// Major decides first: 2.0 is above 1.9.
		return Major != _other.Major ? Major.CompareTo(_other.Major) : Minor.CompareTo(_other.Minor);
	}

	private static int Compare(GameVersion _a, GameVersion _b)
	{
		if ((object)_a == null)
			return (object)_b == null ? 0 : -1;
		return _a.CompareTo(_b);
	}

	public static bool operator <(GameVersion _a, GameVersion _b) { return Compare(_a, _b) < 0; }
	public static bool operator >(GameVersion _a, GameVersion _b) { return Compare(_a, _b) > 0; }
	public static bool operator <=(GameVersion _a, GameVersion _b) { return Compare(_a, _b) <= 0; }
	public static bool operator >=(GameVersion _a, GameVersion _b) { return Compare(_a, _b) >= 0; }
	public static bool operator ==(GameVersion _a, GameVersion _b) { return Compare(_a, _b) == 0; }
	public static bool operator !=(GameVersion _a, GameVersion _b) { return Compare(_a, _b) != 0; }

	public override bool Equals(object _obj)
	{
		return _obj is GameVersion && this == (GameVersion)_obj;
	}

	public override int GetHashCode()
	{
		// Equal versions hash alike, as Equals needs.
		return Major * 1000 + Minor;
	}

	public override string ToString()
	{
		return Major + "." + Minor;
	}
}
