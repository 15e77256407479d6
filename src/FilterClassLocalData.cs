/*
 * Local filter record that stores one serialized type choice.
 */
using System;

public class FilterClassLocalData : FilterLocalData
{
  public TypeSerialized Type;
}
