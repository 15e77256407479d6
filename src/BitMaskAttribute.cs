/*
 * Inspector attribute carrying the type whose values a bit-mask field displays.
 */
using UnityEngine;
using System;

public class BitMaskAttribute : PropertyAttribute
{
    public System.Type propType;
    public BitMaskAttribute(System.Type aType)
    {
        propType = aType;
    }
}
