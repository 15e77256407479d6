/*
 * A parameter dictionary whose Add returns the dictionary itself, so calls can be chained.
 */
using System.Collections.Generic;

namespace Mimenia.SDK.Networking;

public class MessageArgs : Dictionary<StoreParamName, string>
{
	public new MessageArgs Add(StoreParamName key, string value)
	{
		base.Add(key, value);
		return this;
	}
}
